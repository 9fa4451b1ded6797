/*
 * Turns a changed retest result into bug-tracker work based on the reference result that the
 * retest run points to for the same origin variant. Prepare uses the reference result's links to
 * build an in-memory batch of note targets. OnResultStored copies those links onto the changed
 * result through FindOrInheritLink, which is the only step that persists new links. Both share
 * ReadSource's gates: the status must really change, the tracker module must be enabled, demo AI
 * mode must be off, and the user must be able to see the reference result. Exceptions thrown in
 * either body are caught and logged, and the method returns null or nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using BugTrackerApi.Common;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Scheduling;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
  using Project=SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

  /// <summary>Wires retest notes into the result path and owns the capture-failure boundary.</summary>
  internal static class RetestTrackerNoteCapture
  {
    /// <summary>Plans reference-ticket notes after a changed retest result; failures only log.</summary>
    internal static RetestTrackerNoteBatch Prepare(Project project, User user,
      TestRun run, PlannedTestCaseResultItem result, int previousStatus)
    {
      // Planning continues only if the general tracker-notes switch is on or a retest notes target
      // is configured; either one is enough.
      if (!project.Settings.TestResultTrackerNotesEnabled
        && string.IsNullOrEmpty(project.Settings.GitHubRetestNotesTarget))
      {
        return null;
      }

      try
      {
        // Null here covers every ReadSource gate: an unchanged status, a disabled tracker, demo AI
        // mode, no reference result, or missing view rights.
        PlannedTestCaseResultItem source=ReadSource(project, user, run, result, previousStatus);
        if (source==null) return null;

        DefectLinkOwner resultOwner=DefectLinkService.CreateOwner("test-result", source);
        BugTrackerModule module=DefectLinkService.CreateModule(project, user);
        // The provider context is built with the reference result as owner, because the links
        // being noted belong to it. Any outcome other than Created, a null context, or a
        // destination not enabled for this provider ends planning.
        if (DefectLinkService.TryCreateProviderContext(resultOwner, module, out DefectLinkProviderContext providerContext, out _)!=DefectLinkService.ProviderContextOutcome.Created
          || providerContext==null
          || !RetestTrackerNoteDestination.IsEnabled(project, providerContext.ProjectProvider))
        {
          return null;
        }

        // One timestamp feeds both the note body and the batch, so every target reports the same
        // transition time.
        DateTimeOffset transition=DateTimeOffset.UtcNow;
        string destination=RetestTrackerNoteDestination.Fingerprint(project, providerContext);
        BugTrackerType type=providerContext.ProjectProvider.BugtrackerType;
        // These are links already on the changed result; they are only used for matching by issue,
        // and nothing is added to them here.
        List<BugTrackerItem> existing=module.BugTrackerItemManager.GetBugTrackerItemsForObject(result);
        string body=Compose(project, user, run, result, previousStatus, transition);
        List<RetestTrackerNoteTarget> targets=new();
        foreach (BugTrackerItem link in module.BugTrackerItemManager.GetBugTrackerItemsForObject(source))
        {
          int selectedProject=RetestTrackerNoteDestination.ProjectNumber(providerContext, link);
          // Links without a positive issue number are skipped, as are links without a positive
          // project number, unless the context has an AzureProjectId value.
          if (link.IssueID<=0) continue;
          if (selectedProject<=0 && !providerContext.AzureProjectId.HasValue) continue;
          // The target records 0 as the inherited link id when the changed result has no link to
          // the same issue yet.
          BugTrackerItem inherited=existing.FirstOrDefault(
            candidate => RetestTrackerNoteDestination.SameIssue(type, candidate, link));
          targets.Add(new RetestTrackerNoteTarget(project.UniqueID.ToString("D"),
            result.ID, source.ID, link.ID, inherited?.ID ?? 0, (int)type, destination,
            selectedProject, link.IssueID, body));
        }

        // An empty target list yields null rather than an empty batch; otherwise the batch gets a
        // fresh id of 32 hex digits (format N).
        return targets.Count==0 ? null : new RetestTrackerNoteBatch(
          Guid.NewGuid().ToString("N"), transition, targets);
      }
      catch (Exception exception)
      {
        LogCaptureFailure(result, exception);
        return null;
      }
    }

    /// <summary>Copies the reference result's tracker links onto a changed result; failures only log.</summary>
    internal static void OnResultStored(Project project, User user,
      TestRun run, PlannedTestCaseResultItem result, int previousStatus)
    {
      try
      {
        // This uses the same gates as Prepare but skips the notes-enabled and destination checks,
        // so links are copied even when notes are off.
        PlannedTestCaseResultItem source=ReadSource(project, user, run, result, previousStatus);
        if (source==null) return;
        BugTrackerModule module=DefectLinkService.CreateModule(project, user);
        DefectLinkOwner owner=DefectLinkService.CreateOwner("test-result", source);
        if (DefectLinkService.TryCreateProviderContext(owner, module, out DefectLinkProviderContext context, out _)!=DefectLinkService.ProviderContextOutcome.Created
          || context==null) return;
        BugTrackerItemManager manager=module.BugTrackerItemManager;
        // ToList gives a mutable list that FindOrInheritLink appends to, so two source links to
        // the same issue produce only one new link.
        List<BugTrackerItem> existing=manager.GetBugTrackerItemsForObject(result).ToList();
        foreach (BugTrackerItem link in manager.GetBugTrackerItemsForObject(source))
          FindOrInheritLink(project, manager, context.ProjectProvider.BugtrackerType, result, existing, link);
      }
      catch (Exception exception) { LogCaptureFailure(result, exception); }
    }

    private static PlannedTestCaseResultItem ReadSource(Project project, User user,
      TestRun run, PlannedTestCaseResultItem result, int previousStatus)
    {
      // Example: a previous status of 2 and a new status of 3 passes; a new status equal to the
      // previous one, or a TestResultID of 0, returns null.
      bool passes=result.TestResultID>0 && result.TestResultID!=previousStatus;
      if (!passes || project.Context.Host.BugTrackerModule is not { IsEnabled: true }) return null;
      // Demo AI mode is read from the current request's services; when there is no current
      // request, the chain yields null and counts as not demo.
      bool demoAi=new HttpContextAccessor().HttpContext?.RequestServices?
        .GetService<DemoAiBudgetOptions>()?.Enabled==true;
      if (demoAi) return null;
      // The reference id is looked up by the changed result's origin template variant; a null,
      // zero or negative id ends the search.
      int? referenceId=RetestAnalysisService.ReadReferenceResultID(run,
        result.PlannedTestCaseVariant.OriginTemplateVariantID);
      if (referenceId is not > 0) return null;

      PlannedTestCaseResultItem source=project.TestRunManager.GetPlannedTestCaseResultItemByID(referenceId.Value);
      PlannedTestCaseVariant evidence=source?.PlannedTestCaseVariant;
      // A reference result whose variant is missing or has a non-positive ID is not used.
      if (evidence==null || evidence.ID<=0) return null;
      // The user must be able to view the test plan root, and the reference variant must match a
      // new, unconfigured ResultStatusFilter; otherwise its links are not exposed.
      if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot()) return null;
      if (!new ResultStatusTreeMatcher(project, user, new ResultStatusFilter()).Matches(evidence)) return null;
      return source;
    }

    internal static BugTrackerItem FindOrInheritLink(Project project,
      BugTrackerItemManager manager, BugTrackerType type, PlannedTestCaseResultItem result,
      List<BugTrackerItem> existing, BugTrackerItem source)
    {
      // An existing link on the result for the same issue is reused, as decided by SameIssue for
      // this tracker type, so repeated calls don't duplicate links.
      BugTrackerItem found=existing.FirstOrDefault(
        candidate => RetestTrackerNoteDestination.SameIssue(type, candidate, source));
      if (found!=null) return found;

      // A new link copies the issue id, alternative id and state, is stored with the result as
      // owner, and is then chained to the result. Adding it to existing lets later iterations of
      // the caller's loop find it.
      found=manager.CreateNewBugTrackerItem();
      found.IssueID=source.IssueID;
      found.AlternativeIssueID=source.AlternativeIssueID;
      found.State=source.State;
      found.OwnerObject=result;
      found.Store();
      new ChainingManager(project).LinkChainElementToOtherChainElement(found, result);
      existing.Add(found);
      return found;
    }

    private static void LogCaptureFailure(PlannedTestCaseResultItem result, Exception exception)
    {
      // Only the result id, the exception type and the stack trace are logged, not the exception
      // message.
      LogCentral.Current.LogError("Retest tracker note capture failed for result "
        + $"{result.ID} ({exception.GetType().FullName}). "
        + new StackTrace(exception).ToString());
    }

    private static string Compose(Project project, User user, TestRun run,
      PlannedTestCaseResultItem item, int previousStatus, DateTimeOffset now)
    {
      // With no link generator configured, the link argument is an empty string.
      string link=project.Context.Host.LinkToDBObjectGenerator?.Invoke(item) ?? string.Empty;
      // A previousStatus above 0 selects the correction text, and 0 or less selects the initial
      // text. Arguments are, in order: result name, timestamp in universal sortable form, user,
      // run, environment and link. Trailing whitespace is trimmed.
      return string.Format(CultureInfo.CurrentCulture, RetestTrackerNoteText.Get(previousStatus > 0 ? "CorrectionBody" : "InitialBody"), item.TestResult?.Name,
        now.ToString("u", CultureInfo.InvariantCulture), user.NameIntelli, run.Name,
        run.TestEnvironment?.Name, link).TrimEnd();
    }
  }
}
