/*
 * Loads the project named by a schedule and runs one kind-specific action on it. Cancellation is
 * checked before loading, before the action and after it. Execute refuses the demo, a bad project
 * id, a project that cannot be loaded or does not match the id, and a database version that is
 * newer or needs an upgrade. Only then does it call the protected Execute, passing a Cancelable
 * that reports the token's state. Subclasses supply Kind and the action; the recalculation job
 * runs a foreground recalculation of calculated values.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using VelbeLio;

namespace SybeNix.WebMvcApplication.Code.Scheduling;
// Shared trigger and project-loading flow for maintenance jobs. In the public
// demo the trigger is rejected instead of attempting a recalculation.
internal abstract class ScheduledProjectJob(AdminAppManager manager,
    DemoAiBudgetOptions demo) : IScheduledJobType
{
    public abstract string Kind { get; }
    protected abstract void Execute(Project project, ScheduledJob job,
        Cancelable cancel);

    public void Execute(ScheduledJob job, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (demo.Enabled)
            throw new InvalidOperationException(
                "Scheduled project maintenance is unavailable in the public demo.");
        // The id is checked again here because stored jobs reach this path without going through
        // ScheduledJobService.Validate.
        if (!Guid.TryParse(job.ProjectUniqueId, out var projectId) || projectId == Guid.Empty)
            throw new InvalidOperationException(
                "A valid project identifier is required for scheduled maintenance.");
        // The using disposes the loaded project handle after the action returns or throws.
        using var loaded = FullProjectLoader.GetForScheduledMaintenance(projectId.ToString("D"), manager);
        var project = loaded.Project;
        // Comparing UniqueID guards against the loader handing back a different project than the
        // one requested.
        if (project is null || !project.IsLoaded || project.UniqueID != projectId)
            throw new ServerProjectNotFoundException(projectId.ToString("D"),
                "The scheduled project could not be loaded.");
        var status = ProjectUpgradeConverter.ReadStatus(project);
        if (status is { IsNewer: true } or { RequiresUpgrade: true })
            throw new InvalidOperationException(
                "The scheduled project has an incompatible database version.");
        cancellationToken.ThrowIfCancellationRequested();
        // The action polls this Cancelable, which answers Cancel once the token is cancelled and
        // KeepRunning until then.
        Execute(project, job, _ => cancellationToken.IsCancellationRequested
            ? CancelMode.Cancel : CancelMode.KeepRunning);
        // A cancellation requested while the action ran is reported as a cancellation even if the
        // action returned normally.
        cancellationToken.ThrowIfCancellationRequested();
    }

    /// <summary>
    /// When the module has no DoProxyProtect delegate, the fallback runs the action directly. The
    /// final callback ignores whatever is passed to it.
    /// </summary>
    protected static Runtime.Code.BusinessLogic.Projects.ProjectRecalculator CreateRecalculator(
        Project project, Cancelable cancel)
    {
        var module = project.Context.Host.BugTrackerModule;
        return new ProjectRecalculator(project, module, module.Proxy,
            module.DoProxyProtect ?? (action => action()),
            AsynchronousMode.NowForeground, cancel, _ => { });
    }
}

/// <summary>
/// Recalculates the project's calculated values in the foreground, with the scheduler's
/// cancellation passed through.
/// </summary>
internal sealed class ScheduledRecalculationJob(AdminAppManager manager,
    DemoAiBudgetOptions demo) : ScheduledProjectJob(manager, demo)
{
    public const string JobKind = "recalculate";
    public override string Kind => JobKind;

    protected override void Execute(Project project, ScheduledJob _, Cancelable cancel) =>
        CreateRecalculator(project, cancel).RecalculateCalculatedValues();
}
