/*
 * Control for one bug-tracker-aware result item, with an automatic-add option.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
    public interface ISinglePlannedTestCaseResultItemControl
    {
        bool WantAutomaticallyAddToBugTracker { get; set; }
        void Initialize(IBugTrackerAware ptcri);
    }
}
