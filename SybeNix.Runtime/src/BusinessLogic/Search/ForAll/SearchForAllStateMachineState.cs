namespace SybeNix.Runtime.Code.BusinessLogic.Search.ForAll
{
    /// <summary>
    /// Initial is 0 and the default state. Canceling precedes Cancelled.
    /// </summary>
    public enum SearchForAllStateMachineState
    {
        Initial,
        Running,
        Canceling,
        Cancelled,
        Finished,

        // The names the desktop's search form and list controls give these states (each uses one set;
        // the one it starts in is 0). The states that only the test-unit list has get their own numbers.
        Idle = Initial,
        Startable = Initial,
        NotFilling = Initial,
        Searching = Running,
        Working = Running,
        Started = Running,
        Filling = Running,
        Cancelling = Canceling,
        Stopping = Canceling,
        Canceled = Cancelled,
        Stopped = Cancelled,
        FillingCancelled = Cancelled,
        Completed = Finished,
        Ready = Finished,
        FillingDone = Finished,
        RestorableAfterWork = 5,
        RestorableAfterFilterClearing = 6,
        NotResumable = 7,
        FillingError = 8
    }
}
