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
        Finished
    }
}
