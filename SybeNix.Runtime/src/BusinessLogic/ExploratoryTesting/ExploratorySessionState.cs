/*
 * States of an exploratory session, with Planned as the zero default.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting
{
    public enum ExploratorySessionState
    {
        Planned,
        Running,
        Paused,
        Completed
    }
}
