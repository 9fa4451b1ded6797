/*
 * Kinds of exploratory-testing log entries: notes, questions and findings, then lifecycle events.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting
{
    public enum ExploratoryEntryKind
    {
        Note,
        Question,
        Finding,
        Created,
        Edited,
        Started,
        Paused,
        Resumed,
        Completed
    }
}
