using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
    /// <summary>
    /// Identifies a concrete test-run lifecycle target by its stable id and hierarchical path.
    /// </summary>
    /// <param name="Id">Gets the stable test-run id.</param>
    /// <param name="Title">Gets the leaf title of the targeted test run.</param>
    /// <param name="Path">Gets the hierarchical title path ending with the targeted test-run title.</param>
    public sealed record TestRunLifecycleTarget(int Id, string Title, string Path);

    /// <summary>
    /// Exposes one supported main-page action mode for cloning a concrete test run.
    /// </summary>
    /// <param name="Value">Gets the exact command-line value expected by the current test-run creation clone mode.</param>
    public sealed record TestRunLifecycleCloneMode(string Value);

    /// <summary>
    /// Captures the main-page lifecycle facts and capabilities for one concrete existing test run.
    /// </summary>
    /// <param name="TestRunId">Gets the targeted test-run id.</param>
    /// <param name="Title">Gets the targeted test-run title.</param>
    /// <param name="Path">Gets the hierarchical targeted test-run title path.</param>
    /// <param name="TestPlanTitle">Gets the containing test-plan title.</param>
    /// <param name="Environment">Gets the current targeted test-run environment.</param>
    /// <param name="Environments">Gets the explicit environment values allowed for the current test plan.</param>
    /// <param name="State">Gets the normalized execution state.</param>
    /// <param name="DateStarted">Gets the optional execution start timestamp.</param>
    /// <param name="DateFinished">Gets the optional execution finish timestamp.</param>
    /// <param name="ValidFrom">Gets the optional validity start timestamp.</param>
    /// <param name="ValidTo">Gets the optional validity end timestamp.</param>
    /// <param name="CanUpdate">Indicates whether the targeted test run should allow metadata edit actions.</param>
    /// <param name="CanClone">Indicates whether the targeted test run should allow clone actions.</param>
    /// <param name="CanFinish">Indicates whether the targeted test run should allow finish actions.</param>
    /// <param name="CanReopen">Indicates whether the targeted test run should allow reopen actions.</param>
    /// <param name="CanDelete">Indicates whether the targeted test run should allow delete actions.</param>
    /// <param name="CloneModes">Gets the ordered clone modes supported by the targeted test run.</param>
    /// <param name="DefaultCloneEnvironment">Gets the default clone environment selection.</param>
    /// <param name="DefaultCloneTitle">Gets the default clone title selection.</param>
    public sealed record TestRunLifecycleContext(
        int TestRunId,
        string Title,
        string Path,
        string TestPlanTitle,
        string Environment,
        IReadOnlyList<string> Environments,
        string State,
        DateTime? DateStarted,
        DateTime? DateFinished,
        DateTime? ValidFrom,
        DateTime? ValidTo,
        bool CanUpdate,
        bool CanClone,
        bool CanFinish,
        bool CanReopen,
        bool CanDelete,
        IReadOnlyList<TestRunLifecycleCloneMode> CloneModes,
        string DefaultCloneEnvironment,
        string DefaultCloneTitle);
}
