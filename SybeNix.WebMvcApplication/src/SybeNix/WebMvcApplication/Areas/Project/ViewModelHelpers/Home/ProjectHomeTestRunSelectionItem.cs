/*
 * Immutable record holding a test run's id, state, continue flag and last modification time.
 */
#nullable enable
using System;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Home;

public sealed record ProjectHomeTestRunSelectionItem(
    int Id,
    TestRunState State,
    bool CanContinue,
    DateTime DateModified);
