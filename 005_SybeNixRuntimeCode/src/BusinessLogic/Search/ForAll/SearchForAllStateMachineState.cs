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
        Finished
    }
}
