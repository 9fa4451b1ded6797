using System;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns
{
    /// <summary>
    /// Records the start of a test run.
    /// </summary>
    internal static class WebTestRunStart
    {
        /// <summary>
        /// Marks a run as started at the given time. Pending runs move to running
        /// with DateStarted recorded; already-running runs are left unchanged;
        /// finished runs are left unchanged.
        /// </summary>
        internal static void Record(TestRun run, DateTime started)
        {
            // Finished runs keep both their state and their start time.
            if (run.State == TestRunState.Finished)
            {
                return;
            }

            // A start time already recorded is kept, so calling this again never moves DateStarted
            // later.
            if (run.State == TestRunState.Pending && run.DateStarted == DateTime.MinValue)
            {
                run.DateStarted = started;
            }

            // Runs that are already running are only reassigned the same state here.
            run.State = TestRunState.Running;
        }

        /// <summary>
        /// The point in time used to sort runs chronologically: the recorded start
        /// time when there is one or when the run is still pending, otherwise the
        /// creation time.
        /// </summary>
        internal static DateTime SortDate(TestRun run)
        {
            // A pending run with no start time returns DateTime.MinValue here, so it sorts before
            // every run that has a date.
            if (run.DateStarted == DateTime.MinValue && run.State != TestRunState.Pending)
            {
                return run.DateCreated;
            }

            return run.DateStarted;
        }
    }
}
