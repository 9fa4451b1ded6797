/*
 * Moves between exploratory session states: start, pause, resume and complete.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting
{
    public enum ExploratoryTransition
    {
        Start,
        Pause,
        Resume,
        Complete
    }
}
