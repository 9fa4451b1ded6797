/*
 * Supplies the small helpers that the other parts of the test run controller use. They resolve
 * attachment display names and build the failed answer for bug tracker actions. They also decide
 * who may edit a result's linked issues by asking the variant's user actions controller whether
 * the run may be continued. For release retests, they forward gap lookups to
 * DashboardRetestService and turn a replan failure into a toast plus a redirect to the report
 * snapshot. They also map lifecycle result codes to localized messages, with some messages
 * depending on the operation.
 */
using Microsoft.AspNetCore.Mvc;
using NToastNotify;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Small members the other pieces of the run controller share.
/// </summary>
public sealed partial class TestRunController
{
    /// <summary>
    /// A readable name that is null, empty or whitespace falls back to FileName, so "  " shows the
    /// stored file name.
    /// </summary>
    private static string GetAttachmentDisplayName(Attachment attachment) =>
        string.IsNullOrWhiteSpace(attachment.UserReadableName) ? attachment.FileName : attachment.UserReadableName;

    /// <summary>Same answer shape as a successful bug tracker action, with Success and IsSuccess false (the run page's scripts read IsSuccess).</summary>
    private static object CreateTestRunBugTrackerItemActionError(string message) => new { Success = false, IsSuccess = false, Message = message };

    /// <summary>Linking and refreshing issues of a result needs the right to continue its run.</summary>
    private static bool CanEditTestRunBugTrackerItems(Project project, User user, PlannedTestCaseVariant variant) =>
        new PlannedTestCaseVariantUserActionsController(project, user, variant).CanContinueTestRun();

    /// <summary>
    /// All four arguments go to DashboardRetestService unchanged, with no checks here.
    /// </summary>
    private static int[] CurrentReleaseGaps(Project project, User user, Guid reportId, int sourceRunId) =>
        DashboardRetestService.CurrentReleaseGaps(project, user, reportId, sourceRunId);

    /// <summary>Back to the release report, which shows why no retest run was made.</summary>
    private IActionResult ReleaseReplanError(Guid reportId, string message)
    {
        // The message goes out as a toast because the redirect itself carries only the area and
        // report id.
        ToastNotification.Error(message);
        return RedirectToAction(nameof(ReleaseReviewController.Snapshot), "ReleaseReview", new { area = "Project", id = reportId });
    }

    /// <summary>
    /// The Clone guard covers both codes in its arm. So TargetNotFoundOrDenied gives
    /// CannotCloneTestRun only for Clone and the permission message for any other operation, while
    /// CloneModeNotAllowed outside Clone reaches the generic default.
    /// </summary>
    internal static string TestRunLifecycleFailureMessage(TestRunLifecycleCode code, TestRunLifecycleOperation operation) =>
        code switch
        {
            TestRunLifecycleCode.TitleRequired or TestRunLifecycleCode.TitleTooLong => WebUiRes.UiTheDesignationIsRequired_C94070AB,
            TestRunLifecycleCode.EnvironmentRequired or TestRunLifecycleCode.EnvironmentTooLong => WebUiRes.UiTheTestEnvironmentIsRequired_D06824FE,
            TestRunLifecycleCode.EnvironmentNotAllowed => WebUiRes.UiTheTestEnvironmentIsNotAllowedForThis_668172A8,
            TestRunLifecycleCode.InvalidDateRange => WebUiRes.UiTheValidUntilDateMustBeAfterThe_C46DA256,
            TestRunLifecycleCode.ActiveRunConflict => Resources.TestRunRes.OnlyOneActiveTestRunAllowed,
            TestRunLifecycleCode.TargetNotFoundOrDenied or TestRunLifecycleCode.CloneModeNotAllowed
                when operation == TestRunLifecycleOperation.Clone => Resources.TestRunRes.CannotCloneTestRun,
            TestRunLifecycleCode.TargetNotFoundOrDenied or TestRunLifecycleCode.LifecycleTransitionDenied
                => WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C,
            _ => WebUiRes.UiTheActionCouldNotBeCompleted_51910132
        };
}
