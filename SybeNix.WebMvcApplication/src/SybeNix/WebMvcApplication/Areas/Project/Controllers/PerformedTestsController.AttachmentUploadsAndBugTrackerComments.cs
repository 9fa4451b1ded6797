/*
 * Handles three jobs for planning items: uploading attachments, building unique ZIP entry paths
 * for exported attachments, and importing bug tracker comments or showing the last import. Each
 * action first loads the current project and user and requires view rights on the test plan root.
 * Upload actions buffer and validate files, then pass them to PlanningAttachments.Upload and
 * translate its failure codes through PlanningAttachmentError. The bug tracker actions check that
 * the module allows comment import, resolve the requested item and its permission flags through
 * ResolveBugTrackerCommentContext, and then call BugTrackerImportIntoPlannedTestCasesController.
 */
using System.Globalization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class PerformedTestsController : ProjectMvcBaseController
{
    /// <summary>
    /// Builds a ZIP entry path of the form folder/file that is not yet in usedEntryNames, and
    /// records it there. The caller must pass the same set for every attachment of one archive.
    /// Example: "report.pdf" from source "Plan A/Run 1" gives "Plan A/Run 1/report.pdf". If that
    /// path is taken, it tries "Plan A/Run 1/report (2).pdf", then "(3)", and so on. The comparer
    /// of the caller's set decides whether names that differ only in case collide.
    /// </summary>
    private static string CreateUniquePerformedTestsAttachmentZipEntryPath(
        AttachmentSource attachmentSource,
        HashSet<string> usedEntryNames)
    {
        string fileName = attachmentSource.Attachment
            .GetExportFileName()
            .MakeValidFileName();

        // If sanitising leaves nothing, the attachment ID gives a non-empty fallback, for example
        // "attachment-42".
        if (string.IsNullOrWhiteSpace(fileName))
            fileName = $"attachment-{attachmentSource.Attachment.ID}";

        string folderPath = CreateSafePerformedTestsAttachmentFolderPath(attachmentSource.Source);

        // Path.GetExtension returns only the last extension with its dot, so "data.tar.gz" splits
        // into stem "data.tar" and extension ".gz". A name such as ".gitignore" is all extension,
        // which leaves an empty stem.
        string extension = Path.GetExtension(fileName);
        string fileNameWithoutExtension = !string.IsNullOrWhiteSpace(extension)
            ? fileName[..^extension.Length]
            : fileName;

        // Covers the ".gitignore" case. The stem becomes "attachment-ID", so a duplicate is named
        // "attachment-42 (2).gitignore" rather than " (2).gitignore". The first, non-duplicate
        // path still uses the full fileName.
        if (string.IsNullOrWhiteSpace(fileNameWithoutExtension))
            fileNameWithoutExtension = $"attachment-{attachmentSource.Attachment.ID}";

        string entryPath = string.IsNullOrWhiteSpace(folderPath)
            ? fileName
            : folderPath + "/" + fileName;

        // Numbering starts at 2 because the unsuffixed name counts as the first copy.
        int suffix = 2;

        // HashSet.Add both tests for and claims the path, so the path that finally gets returned
        // is already reserved for later calls.
        while (!usedEntryNames.Add(entryPath))
        {
            string duplicateFileName = $"{fileNameWithoutExtension} ({suffix}){extension}";

            entryPath = string.IsNullOrWhiteSpace(folderPath)
                ? duplicateFileName
                : folderPath + "/" + duplicateFileName;

            suffix++;
        }

        return entryPath;
    }

    /// <summary>
    /// Turns a free-form source string into a relative folder path that uses only "/" separators,
    /// the separator ZIP entries use. Both "/" and "\" split the string, and empty pieces from
    /// leading, trailing or doubled separators are dropped. A segment that becomes blank after
    /// MakeValidFolderName is also dropped, so "a\\b//c" yields "a/b/c" when those names survive
    /// sanitising unchanged. A blank source returns an empty string, which the caller treats as "no
    /// folder".
    /// </summary>
    private static string CreateSafePerformedTestsAttachmentFolderPath(string source)
    {
        if (string.IsNullOrWhiteSpace(source))
            return string.Empty;

        string[] segments = source.Split(
            ['/', '\\'],
            StringSplitOptions.RemoveEmptyEntries);

        string[] safeSegments = segments
            .Select(segment => segment.MakeValidFolderName())
            .Where(segment => !string.IsNullOrWhiteSpace(segment))
            .ToArray();

        return string.Join("/", safeSegments);
    }

    /// <summary>
    /// Maps a failed PlanningAttachmentCode to a JSON response. InvalidFile prefers the message
    /// from the upload result and falls back to invalidInputMessage when that is blank.
    /// InvalidInput always uses invalidInputMessage. Any code not listed here yields the invalid
    /// item type message.
    /// </summary>
    private IActionResult PlanningAttachmentError(
        PlanningAttachmentCode code,
        string ownerKind,
        string message,
        string invalidInputMessage)
    {
        return code switch
        {
            PlanningAttachmentCode.Denied => JsonForbidden(),

            PlanningAttachmentCode.TargetNotFound => JsonError(
                PlanningAttachmentOwnerNotFound(ownerKind)),

            PlanningAttachmentCode.AttachmentNotFound => JsonError(
                WebUiRes.UiTheAttachmentWasNotFound_22585B02),

            PlanningAttachmentCode.InvalidFile => string.IsNullOrWhiteSpace(message)
                ? JsonError(invalidInputMessage)
                : JsonError(message),

            PlanningAttachmentCode.InvalidInput => JsonError(invalidInputMessage),

            _ => JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48)
        };
    }

    /// <summary>
    /// Chooses the not-found text for the owner kind from the route. Each kind accepts two
    /// spellings, for example "run" or "test-run". An unrecognised kind gets the invalid item type
    /// message instead of a not-found message.
    /// </summary>
    private static string PlanningAttachmentOwnerNotFound(string ownerKind)
    {
        return ownerKind switch
        {
            "container" or "test-container" => WebUiRes.UiTheTestFolderWasNotFound_CA783D04,
            "test-plan" or "plan" => WebUiRes.UiTheTestPlanWasNotFound_FDE3D852,
            "run" or "test-run" => WebUiRes.UiTheTestRunWasNotFound_EBEACF31,
            "planned-case" or "planned-test-case" => WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E,
            _ => WebUiRes.UiTheItemTypeIsInvalid_0F09AD48
        };
    }

    /// <summary>
    /// Stores one pasted clipboard image on the item named by itemKind and id. On success it
    /// returns the item's attachment list via CreateAttachmentsResponse.
    /// </summary>
    [HttpPost("attachments/{itemKind}/{id:int}/upload-image")]
    [Produces("application/json")]
    public async Task<IActionResult> UploadAttachmentImage(
        [FromRoute] string itemKind,
        [FromRoute] int id,
        IFormFile file)
    {
        var result = await this.DoCallExceptionWrapped(async () =>
        {
            var project = this.GetCurrentProject();

            if (project is null)
                return ProjectNotFound();

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

            if (user is null)
                return UserNotFound();

            var treeController = new RootNodeTreeController(project, user);

            // Only root view rights are checked here. If PlanningAttachments.Upload refuses the
            // item, it returns Denied, which PlanningAttachmentError turns into a forbidden
            // response.
            if (!treeController.CanViewTestPlanRoot())
                return JsonForbidden();

            if (file is null || file.Length <= 0)
                return JsonError(WebUiRes.UiNoAttachmentFileWasSelected_406809EB);

            // Rejects the upload if neither the content type nor the extension looks like an
            // image. The size and content checks come afterwards in the validator.
            if (!IsClipboardImageUpload(file))
                return JsonError(WebUiRes.UiTheClipboardContainsNoImage_FE6421A0);

            // The whole file is read into memory so the validator and the upload see the same
            // bytes.
            await using var stream = new MemoryStream();

            await file.CopyToAsync(stream);

            byte[] content = stream.ToArray();

            if (!WebAttachmentUploadValidator.TryValidate(
                project,
                file.FileName,
                content,
                out string validationMessage))
            {
                // The validator's own message is returned to the client unchanged.
                return JsonError(validationMessage);
            }

            var result = PlanningAttachments.Upload(
                project,
                user,
                itemKind,
                id,
                file.FileName,
                content);

            if (!result.IsSuccess)
                return PlanningAttachmentError(
                    result.Code,
                    itemKind,
                    result.Message,
                    WebUiRes.UiNoAttachmentFileWasSelected_406809EB);

            return CreateAttachmentsResponse(
                project,
                user,
                itemKind,
                id);
        });

        return result;
    }

    /// <summary>
    /// Stores several files on one item in two passes. Every file is read and validated before any
    /// is uploaded, so one rejected file means none are stored. In the second pass, a failing
    /// upload returns its error at once, and files earlier in that loop have already been handed to
    /// Upload.
    /// </summary>
    [HttpPost("attachments/{itemKind}/{id:int}/upload")]
    [Produces("application/json")]
    public async Task<IActionResult> UploadAttachments(
        [FromRoute] string itemKind,
        [FromRoute] int id,
        List<IFormFile> files)
    {
        var result = await this.DoCallExceptionWrapped(async () =>
        {
            var project = this.GetCurrentProject();

            if (project is null)
                return ProjectNotFound();

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

            if (user is null)
                return UserNotFound();

            var treeController = new RootNodeTreeController(project, user);

            if (!treeController.CanViewTestPlanRoot())
                return JsonForbidden();

            // A null list or null entries are tolerated and filtered out. Afterwards, an empty
            // list or any zero-length file rejects the whole request.
            var uploadedFiles = files?
                .Where(file => file is not null)
                .ToList() ?? new List<IFormFile>();

            if (uploadedFiles.Count <= 0 || uploadedFiles.Any(file => file.Length <= 0))
                return JsonError(WebUiRes.UiNoAttachmentFileWasSelected_406809EB);

            var uploads = new List<(string FileName, byte[] Content)>();

            foreach (var uploadedFile in uploadedFiles)
            {
                await using var stream = new MemoryStream();

                await uploadedFile.CopyToAsync(stream);

                byte[] content = stream.ToArray();

                if (!WebAttachmentUploadValidator.TryValidate(
                    project,
                    uploadedFile.FileName,
                    content,
                    out string validationMessage))
                {
                    return JsonError(validationMessage);
                }

                uploads.Add((uploadedFile.FileName, content));
            }

            foreach (var upload in uploads)
            {
                var result = PlanningAttachments.Upload(
                    project,
                    user,
                    itemKind,
                    id,
                    upload.FileName,
                    upload.Content);

                if (!result.IsSuccess)
                    return PlanningAttachmentError(
                        result.Code,
                        itemKind,
                        result.Message,
                        WebUiRes.UiNoAttachmentFileWasSelected_406809EB);
            }

            return CreateAttachmentsResponse(
                project,
                user,
                itemKind,
                id);
        });

        return result;
    }

    private static bool IsClipboardImageUpload(IFormFile file)
    {
        string contentType = file.ContentType ?? string.Empty;

        if (contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
            return true;

        string extension = Path.GetExtension(file.FileName);

        return extension.Equals(".png", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".gif", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".webp", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".bmp", StringComparison.OrdinalIgnoreCase);
    }


    /// <summary>
    /// Checks the bug tracker for issues linked to the chosen item that have changed, and returns
    /// the outcome as JSON. The module must exist, be enabled and allow importing test run
    /// comments. Otherwise a JSON error is returned, not a forbidden status.
    /// </summary>
    [HttpPost("bugtracker/comments/import")]
    [Produces("application/json")]
    public IActionResult ImportBugTrackerCommentsForItem(
        [FromBody] PerformedTestsItemActionRequest request)
    {
        return this.DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();

            if (project is null)
                return ProjectNotFound();

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

            if (user is null)
                return UserNotFound();

            if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
                return JsonForbidden();

            BugTrackerModuleBase bugTracker = project.Context.Host.BugTrackerModule;

            if (bugTracker is null || !bugTracker.IsEnabled ||
                !bugTracker.EnableImportTestRunCommentsFromBugTracker)
            {
                return Json(BugTrackerCommentImportResponseFactory.CreateError(
                    WebUiRes.UiBugTrackerFeedbackImportIsNotEnabled_C6CAA24B));
            }

            var context = ResolveBugTrackerCommentContext(project, user, request);

            if (context.Error is not null)
                return context.Error;

            // The item resolved, but the user lacks the import right for it.
            if (!context.CanImport)
                return JsonForbidden();

            var controller = new BugTrackerImportIntoPlannedTestCasesController(project);

            var result = controller.CheckForModifiedBugTrackerIssues(
                context.Item,
                bugTracker,
                bugTracker.Proxy,
                bugTracker.DoProxyProtect ?? (action => action()),
                NeverCancel.Instance);

            // Each result item gets a link to its test run detail page, built by
            // CreateBugTrackerCommentImportTestRunUrl.
            return Json(BugTrackerCommentImportResponseFactory.CreateSuccess(
                result,
                CultureInfo.CurrentUICulture,
                item => CreateBugTrackerCommentImportTestRunUrl(project, item)));
        });
    }

    /// <summary>
    /// Returns the stored result of the last comment import for the item. It uses the same feature
    /// gate and item resolution as the import action, but requires the show-last-result right
    /// instead of the import right.
    /// </summary>
    [HttpPost("bugtracker/comments/last-result")]
    [Produces("application/json")]
    public IActionResult GetLastBugTrackerCommentImportResultForItem(
        [FromBody] PerformedTestsItemActionRequest request)
    {
        return this.DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();

            if (project is null)
                return ProjectNotFound();

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

            if (user is null)
                return UserNotFound();

            if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
                return JsonForbidden();

            BugTrackerModuleBase bugTracker = project.Context.Host.BugTrackerModule;

            if (bugTracker is null || !bugTracker.IsEnabled ||
                !bugTracker.EnableImportTestRunCommentsFromBugTracker)
            {
                return Json(BugTrackerCommentImportResponseFactory.CreateError(
                    WebUiRes.UiBugTrackerFeedbackImportIsNotEnabled_C6CAA24B));
            }

            var context = ResolveBugTrackerCommentContext(project, user, request);

            if (context.Error is not null)
                return context.Error;

            if (!context.CanShowLastResult)
                return JsonForbidden();

            var controller = new BugTrackerImportIntoPlannedTestCasesController(project);

            var result = controller.GetLastCheckResult(context.Item);

            // A null result means no import has been recorded for this item, and the client gets
            // an explanatory error.
            return Json(result is null
                ? BugTrackerCommentImportResponseFactory.CreateError(
                    WebUiRes.UiThereIsNoLastBugTrackerFeedbackImport_D1B9ED42)
                : BugTrackerCommentImportResponseFactory.CreateLastResult(
                    result,
                    CultureInfo.CurrentUICulture,
                    item => CreateBugTrackerCommentImportTestRunUrl(project, item)));
        });
    }

    /// <summary>
    /// Builds a link to the TestRun Details action in the Project area for each result item. The
    /// delegate passed to the factory receives the test run ID.
    /// </summary>
    private string CreateBugTrackerCommentImportTestRunUrl(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases.BugTrackerModificationResultItem item)
    {
        return BugTrackerCommentImportResponseFactory.CreateTestRunUrl(
            project,
            item,
            testRunId => Url.Action("Details", "TestRun", new { area = "Project", id = testRunId })!);
    }

    /// <summary>
    /// Turns the request into the target item plus two permission flags, or into a ready-made error
    /// result. A null request or an Id of 0 or less gives item-not-found. Then "container", "plan",
    /// "environment" and "run" are matched, ignoring case. Each kind loads its object, returns
    /// not-found when IsNullOrEmpty holds, returns forbidden when the user may not view it, and
    /// reads both flags from that kind's user-actions controller. Any other kind gives the invalid
    /// item type message. These kinds differ from the aliases accepted by
    /// PlanningAttachmentOwnerNotFound.
    /// </summary>
    private BugTrackerCommentContext ResolveBugTrackerCommentContext(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        PerformedTestsItemActionRequest request)
    {
        if (request is null)
            return BugTrackerCommentContext.WithError(JsonError(WebUiRes.UiTheItemWasNotFound_F120834D));

        // "root" is checked before the Id, so a root request needs no valid Id. The project itself
        // serves as the item.
        if (string.Equals(request.ItemKind, "root", StringComparison.OrdinalIgnoreCase))
        {
            var controller = new TestPlanRootUserActionsController(project, user);

            return new BugTrackerCommentContext(
                project,
                controller.CanImportCommentsFromBugTracker(),
                controller.CanShowLastCommentImportResultsFromBugTracker());
        }

        if (request.Id <= 0)
            return BugTrackerCommentContext.WithError(JsonError(WebUiRes.UiTheItemWasNotFound_F120834D));

        if (string.Equals(request.ItemKind, "container", StringComparison.OrdinalIgnoreCase))
        {
            var container = project.TestContainerManager.GetTestContainerByID(request.Id);

            if (DBObjectBase.IsNullOrEmpty(container))
                return BugTrackerCommentContext.WithError(JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04));

            if (!CanViewTestContainer(project, user, container))
                return BugTrackerCommentContext.WithError(JsonForbidden());

            var controller = new TestContainerUserActionsController(project, user);

            return new BugTrackerCommentContext(
                container,
                controller.CanImportCommentsFromBugTracker(container),
                controller.CanShowLastCommentImportResultsFromBugTracker(container));
        }

        if (string.Equals(request.ItemKind, "plan", StringComparison.OrdinalIgnoreCase))
        {
            var testPlan = project.TestPlanManager.GetTestPlanByID(request.Id);

            if (DBObjectBase.IsNullOrEmpty(testPlan))
                return BugTrackerCommentContext.WithError(JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852));

            if (!CanViewTestPlan(project, user, testPlan))
                return BugTrackerCommentContext.WithError(JsonForbidden());

            var controller = new TestPlanUserActionsController(project, user);

            return new BugTrackerCommentContext(
                testPlan,
                controller.CanImportCommentsFromBugTracker(testPlan),
                controller.CanShowLastCommentImportResultsFromBugTracker(testPlan));
        }

        if (string.Equals(request.ItemKind, "environment", StringComparison.OrdinalIgnoreCase))
        {
            var environment = project.TestEnvironmentManager.GetTestEnvironmentByID(request.Id);

            if (DBObjectBase.IsNullOrEmpty(environment))
                return BugTrackerCommentContext.WithError(JsonError(WebUiRes.UiTheTestEnvironmentWasNotFound_76CFDA77));

            // An environment has no visibility check of its own. It is visible only through its
            // test plan, so an environment without a plan is forbidden.
            if (DBObjectBase.IsNullOrEmpty(environment.TestPlan) || !CanViewTestPlan(project, user, environment.TestPlan))
                return BugTrackerCommentContext.WithError(JsonForbidden());

            var controller = new TestEnvironmentUserActionsController(project, user);

            return new BugTrackerCommentContext(
                environment,
                controller.CanImportCommentsFromBugTracker(environment),
                controller.CanShowLastCommentImportResultsFromBugTracker(environment));
        }

        if (string.Equals(request.ItemKind, "run", StringComparison.OrdinalIgnoreCase))
        {
            var testRun = project.TestRunManager.GetTestRunByID(request.Id);

            if (DBObjectBase.IsNullOrEmpty(testRun))
                return BugTrackerCommentContext.WithError(JsonError(WebUiRes.UiTheTestRunWasNotFound_EBEACF31));

            if (!CanViewTestRun(project, user, testRun))
                return BugTrackerCommentContext.WithError(JsonForbidden());

            var controller = new TestRunUserActionsController(project, user);

            return new BugTrackerCommentContext(
                testRun,
                controller.CanImportCommentsFromBugTracker(testRun),
                controller.CanShowLastCommentImportResultsFromBugTracker(testRun));
        }

        return BugTrackerCommentContext.WithError(JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48));
    }

    /// <summary>
    /// Admins bypass the tree check, and the || short-circuit means no TestRunTreeController is
    /// created for them.
    /// </summary>
    private static bool CanViewTestRun(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRun run)
    {
        return UserManager.UserHasRole(user, UserRole.Admin) ||
               new TestRunTreeController(project, user).CanViewTestRun(run);
    }
}
