/*
 * Control that shows several bug-tracker items for one bug-tracker-aware object.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
    public interface IMultipleBugTrackerItemControl
    {
        BugTrackerItemCollection Items { get; set; }
        void Initialize(IBugTrackerAware bugTrackerAware);
    }
}
