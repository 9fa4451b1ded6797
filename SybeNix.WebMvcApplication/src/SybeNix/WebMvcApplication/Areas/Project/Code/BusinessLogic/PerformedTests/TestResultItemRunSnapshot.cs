/*
 * Holds a run's state, start date and last performed planned variant so they can be written back.
 * Create copies the three values from a run, and Restore reapplies them and stores the run only
 * when a value differs.
 */
using System;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

// Snapshot of a test run's state fields that can be written back to the run.
internal sealed record TestResultItemRunSnapshot(
  TestRunState State, DateTime DateStarted,
  PlannedTestCaseVariant? LastPerformedPlannedTestCaseVariant)
{
    public static TestResultItemRunSnapshot Create(TestRun run) =>
      new(run.State, run.DateStarted, run.LastPerformedPlannedTestCaseVariant);

    public void Restore(TestRun run)
    {
        // Variants are compared by ID rather than by reference, so a reloaded copy of the same
        // variant counts as unchanged and causes no store.
        if (run.State == State && run.DateStarted == DateStarted &&
          run.LastPerformedPlannedTestCaseVariant?.ID ==
          LastPerformedPlannedTestCaseVariant?.ID)
            return;
        run.State = State;
        run.DateStarted = DateStarted;
        run.LastPerformedPlannedTestCaseVariant = LastPerformedPlannedTestCaseVariant;
        run.Store();
    }
}
