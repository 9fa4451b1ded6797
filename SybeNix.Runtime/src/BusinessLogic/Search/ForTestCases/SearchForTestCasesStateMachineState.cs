namespace SybeNix.Runtime.Code.BusinessLogic.Search.ForTestCases
{
    /// <summary>
    /// Has the same members and numbers as SearchForAllStateMachineState.
    /// </summary>
    public enum SearchForTestCasesStateMachineState
    {
        Initial,
        Running,
        Canceling,
        Cancelled,
        Finished,

        // The names the desktop's test-case search form gives these states.
        Request = Initial,
        Searching = Running,
        StopRequested = Canceling,
        Stopped = Cancelled,
        Done = Finished
    }
}
