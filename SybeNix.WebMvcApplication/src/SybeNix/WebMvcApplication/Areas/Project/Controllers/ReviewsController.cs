/*
 * Serves the project-area review page and its JSON endpoints for requirement chapters
 * ("ReqChapters") and test cases ("TestCases"). Every action first resolves the current project
 * and user, then checks the table name against those two. Perform and Start hand the state change
 * to a shared workflow service and translate its result code into a response. History and Preview
 * load the item directly and apply a view-permission check. SaveSettings changes an item's review
 * user group under optimistic concurrency: the client's expected edit fingerprint is compared with
 * the stored item, and a 409 reply carries the current fingerprints so the client can retry.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Globalization;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reviews;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// All routes sit under "project/reviews" and need the "project" authorization policy; the area
    /// attribute ties the view paths and routing to the Project area.
    /// </summary>
    [Authorize(Policy = "project")]
    [Area("Project")]
    [Route("project/reviews")]
    [ExperimentalWebArea("reviews")]
    public sealed class ReviewsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Passes every injected service straight to the base controller and keeps no state of its
        /// own; the Logger and the HTTP helpers used below come from the base.
        /// </summary>
        public ReviewsController(
            Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor,
            RuntimeWebMain.Services.IAppEnvironment environment,
            RuntimeWebMain.Services.IAppSettings settings,
            IProjectAppRepositories repositories,
            Microsoft.AspNetCore.Authorization.IAuthorizationService authorizationService,
            Microsoft.Extensions.Logging.ILogger<ReviewsController> logger,
            NToastNotify.IToastNotification toastNotification,
            SybeNix.WebMvcApplication.Code.Http.IViewRenderService viewRenderer,
            Microsoft.AspNetCore.Hosting.IWebHostEnvironment webHostEnvironment,
            RuntimeWebMain.Services.IMemoryCaching memoryCaching,
            SybeNix.WebMvcApplication.Code.Http.AnonymousId.IAnonymousIdFeature anonymousIdFeature)
            : base(
                  httpContextAccessor,
                  environment,
                  settings,
                  repositories,
                  authorizationService,
                  logger,
                  toastNotification,
                  viewRenderer,
                  webHostEnvironment,
                  memoryCaching,
                  anonymousIdFeature)
        {
        }

        /// <summary>
        /// Renders the review page; unlike History, Preview and SaveSettings, it still renders when
        /// review is disabled in the project settings, with IsReviewEnabled set to false.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                // A missing project or user ends the request before any view model is built, so
                // the properties below can rely on both being non-null.
                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // The test unit root action controller is used only to decide whether the Excel
                // export behind the review status report is permitted.
                var actionController = new TestUnitRootUserActionsController(project, user);
                // CanCreateReviewStatusReport needs review enabled and export permission together.
                // ReviewItemCount passes null as the table filter, so it counts items of every
                // table waiting for this user.
                var viewModel = new ReviewsIndexViewModel
                {
                    ProjectName = project.Name,
                    IsReviewEnabled = project.Settings.ReviewSettings.EnableReview,
                    CanManageReviewSettings =
                        ProjectReviewSettingsController.CanViewProjectReviewSettings(user) &&
                        ProjectReviewSettingsController.CanManageProjectReviewSettings(project, user),
                    CanCreateReviewStatusReport =
                        project.Settings.ReviewSettings.EnableReview &&
                        actionController.CanExportTestCasesToExcel(),
                    ReviewItemCount = project.ReviewManager.CountItemsToReviewForUser(user, null),
                    ReviewCommentMinCharacters = project.Settings.ReviewSettings.ReviewCommentMinCharacters
                };

                return View("~/Areas/Project/Views/Reviews/Index.cshtml", viewModel);
            });
        }

        /// <summary>
        /// A single workflow service instance is shared by all requests, because the field is
        /// static; Perform and Start both call it.
        /// </summary>
        private static readonly ReviewWorkflowService ReviewWorkflow = new ReviewWorkflowService(null);

        /// <summary>
        /// Ordinal comparison makes the match case-sensitive: "testcases" or a null name is
        /// rejected, and the caller returns the invalid-type error.
        /// </summary>
        private static bool IsSupportedReviewTable(string tableName)
        {
            return string.Equals(tableName, "ReqChapters", System.StringComparison.Ordinal) ||
                   string.Equals(tableName, "TestCases", System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Requirement chapters defer to the chapter action controller. A test case is editable
        /// when user management is disabled, when the user is an Administrator or TestLead, or when
        /// the user holds Modify permission on the object, checked with
        /// ChildCheckMode.OwningChildren. Any other reviewable yields false.
        /// </summary>
        private static bool CanEditReviewable(
            Project project,
            User user,
            IReviewable reviewable,
            DBObjectBase dbObject)
        {
            if (reviewable is ReqChapter requirement)
            {
                return new ReqChapterUserActionsController(project, user).CanEditReqChapter(requirement);
            }

            return reviewable is TestCase &&
                   (project.Settings.IsUserManagementDisabled ||
                    user.HasRole(UserRole.Administrator, UserRole.TestLead) ||
                    project.ObjectPermissionManager.HasUserPermissionOnObject(
                        user,
                        dbObject,
                        AllowedObjectPermissions.Modify,
                        ChildCheckMode.OwningChildren));
        }

        /// <summary>
        /// View rights go first to the tree controller that matches the item's type, so a user may
        /// view a chapter or test case without being able to edit it.
        /// </summary>
        private static bool CanViewReviewable(
            Project project,
            User user,
            IReviewable reviewable,
            DBObjectBase dbObject)
        {
            if (reviewable is ReqChapter requirement)
            {
                return new ReqChapterTreeController(project, user).CanViewChapter(requirement);
            }

            if (reviewable is TestCase testCase)
            {
                return new TestCaseTreeController(project, user).CanViewTestCase(testCase);
            }

            // This is reached only when the reviewable is neither a ReqChapter nor a TestCase, and
            // CanEditReviewable returns false for such items, so the result is false.
            return CanEditReviewable(project, user, reviewable, dbObject);
        }

        /// <summary>
        /// Pulls a numeric group ID out of the free-text default review group setting. For example,
        /// "Reviewers (ID=42)" yields 42. A blank value, a value without "ID=", or "ID=" with no
        /// digits after it (the empty digit string fails to parse) all give 0, which callers treat
        /// as "no group".
        /// </summary>
        private static int GetDefaultReviewUserGroupId(Project project)
        {
            const string idPrefix = "ID=";
            var value = project.Settings.ReviewSettings.DefaultReviewUserGroup;
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }

            // The prefix search ignores case, so "id=7" also matches. Only the first occurrence
            // counts.
            var idStart = value.IndexOf(idPrefix, System.StringComparison.OrdinalIgnoreCase);
            if (idStart < 0)
            {
                return 0;
            }

            var digitsStart = idStart + idPrefix.Length;
            var digitsEnd = digitsStart;
            // Scans only the run of digits right after the prefix, so "ID=12abc" yields "12" and a
            // sign or space after "=" gives an empty run.
            while (digitsEnd < value.Length && char.IsDigit(value[digitsEnd]))
            {
                digitsEnd++;
            }

            var digits = value.Substring(digitsStart, digitsEnd - digitsStart);
            // A run too long for an int, such as "ID=99999999999", fails TryParse and falls back
            // to 0 rather than throwing.
            return int.TryParse(digits, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : 0;
        }

        /// <summary>
        /// A disabled review feature reports no history even when review items are stored, so the
        /// client hides history whenever review is off.
        /// </summary>
        private static bool HasReviewHistory(Project project, IReviewable reviewable)
        {
            return project.Settings.ReviewSettings.EnableReview &&
                   project.ReviewManager.GetReviewItems(reviewable).Count > 0;
        }

        private static int ResolveReviewUserGroupId(
            Project project,
            IReviewable reviewable,
            int? requestedReviewUserGroupId)
        {
            if (requestedReviewUserGroupId.HasValue)
            {
                var requestedId = requestedReviewUserGroupId.Value;
                return requestedId <= 0 ? GetDefaultReviewUserGroupId(project) : requestedId;
            }

            return reviewable.ReviewUserGroupID > 0
                ? reviewable.ReviewUserGroupID
                : GetDefaultReviewUserGroupId(project);
        }

        /// <summary>
        /// Builds the label shown for a group. Category "QA" and name "Leads" give "QA / Leads"; a
        /// blank category gives just "Leads". A non-positive ID, an unknown group or a null name
        /// with no category gives an empty string.
        /// </summary>
        private static string GetReviewUserGroupName(Project project, int userGroupId)
        {
            if (userGroupId <= 0)
            {
                return string.Empty;
            }

            var userGroup = project.UserManager.GetUserGroupByID(userGroupId);
            return userGroup == null
                ? string.Empty
                : string.IsNullOrWhiteSpace(userGroup.UICategoryName)
                    ? userGroup.Name ?? string.Empty
                    : userGroup.UICategoryName + " / " + userGroup.Name;
        }

        /// <summary>
        /// Returns a reviewable's full review history as JSON. The checks run in order: review
        /// enabled, user present, positive ID, supported table, object loaded and reviewable,
        /// permission.
        /// </summary>
        [HttpGet("history")]
        [Produces("application/json")]
        public IActionResult History([FromQuery] int objectId, [FromQuery] string objectTableName)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                if (!project.Settings.ReviewSettings.EnableReview)
                {
                    return JsonError(WebUiRes.UiReviewIsNotActiveForThisProject);
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (objectId <= 0)
                {
                    return JsonError(WebUiRes.UiTheReviewItemWasNotFound);
                }

                if (!IsSupportedReviewTable(objectTableName))
                {
                    return JsonError(WebUiRes.UiTheReviewItemTypeIsInvalid);
                }

                // The table name has already been restricted to the two review tables. The pattern
                // check then also rejects a loaded object that does not implement IReviewable.
                var dbObject = project.LoadDynamicDBObject(objectId, objectTableName, false);
                if (!(dbObject is IReviewable reviewable))
                {
                    return JsonError(WebUiRes.UiTheReviewItemWasNotFound);
                }

                // Access is granted when the item is in the user's own list of items to review,
                // matched by item ID and table name, even if the ordinary view permission would
                // refuse it.
                var canViewReviewList = project.ReviewManager.GetItemsToReviewForUser(user, objectTableName)
                    .Any(item => item.ReviewItemID == reviewable.ReviewItemID &&
                                 string.Equals(item.ReviewItemTableName, reviewable.ReviewItemTableName, StringComparison.Ordinal));
                // Only when both the review-list match and the view permission fail does the call
                // answer with a 403 and no body of review data.
                if (!canViewReviewList && !CanViewReviewable(project, user, reviewable, dbObject))
                {
                    return HttpForbiddenResult();
                }

                return Json(new
                {
                    success = true,
                    reviewItemName = reviewable.ReviewItemName ?? string.Empty,
                    fullReview = new ReviewController().CreateFullReview(reviewable)
                });
            });
        }

        /// <summary>
        /// Accepts GET and POST, so the DevExtreme grid can send its load options either way; no
        /// EnableReview check is made here.
        /// </summary>
        [HttpGet("load-list")]
        [HttpPost("load-list")]
        [Produces("application/json")]
        public IActionResult LoadList(DataSourceLoadOptions loadOption)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                var helper = new ReviewListViewModelHelper(project, user);
                var items = helper.CreateItems();
                // DataSourceLoader applies the filter, sort, grouping and paging from the load
                // options to the in-memory item list the helper builds for this user.
                return Json(DataSourceLoader.Load(items, loadOption));
            });
        }

        /// <summary>
        /// Applies a review transition to the target state. The workflow service reports problems
        /// as result codes, which ReviewWorkflowError maps; only JSON and 403 results come back
        /// from this path.
        /// </summary>
        [HttpPost("perform")]
        [Produces("application/json")]
        public IActionResult Perform([FromBody] ReviewActionRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (request == null || request.ObjectId <= 0)
                {
                    return JsonError(WebUiRes.UiTheReviewItemWasNotFound);
                }

                if (!IsSupportedReviewTable(request.ObjectTableName))
                {
                    return JsonError(WebUiRes.UiTheReviewItemTypeIsInvalid);
                }

                // The expected revision fingerprint travels with the request so the workflow
                // service can compare it with the item it loads; the table name is turned into an
                // item kind for that service.
                var workflowResult = ReviewWorkflow.Perform(project, user,
                    ReviewWorkflowService.KindFromTableName(request.ObjectTableName), request.ObjectId,
                    request.TargetState, request.Comment, request.ExpectedRevisionFingerprint);
                // A Performed code that still comes with a null reviewable goes through the error
                // mapping too. That code has no case in the switch, so it ends as the generic
                // action-failed message.
                if (workflowResult.Code != ReviewWorkflowCode.Performed || workflowResult.Reviewable == null)
                {
                    return ReviewWorkflowError(workflowResult.Code, project.Settings.ReviewSettings.ReviewCommentMinCharacters);
                }

                var reviewable = workflowResult.Reviewable;
                // countItemsToReview is recounted after the change across all tables, so the
                // client can update its pending-review count without reloading the list.
                return Json(new
                {
                    success = true,
                    countItemsToReview = project.ReviewManager.CountItemsToReviewForUser(user, null),
                    editState = reviewable.UserReadableReviewItemEditState,
                    latestComment = ReviewListViewModelHelper.CreatePlainTextComment(reviewable.ReviewMostRecentComment),
                    hasHistory = HasReviewHistory(project, reviewable)
                });
            });
        }

        /// <summary>
        /// Returns the item's rendered summary HTML together with the fingerprint the client must
        /// send back with a later Perform. It uses the same access rule as History.
        /// </summary>
        [HttpGet("preview")]
        [Produces("application/json")]
        public IActionResult Preview([FromQuery] int objectId, [FromQuery] string objectTableName)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                if (!project.Settings.ReviewSettings.EnableReview)
                {
                    return JsonError(WebUiRes.UiReviewIsNotActiveForThisProject);
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (objectId <= 0)
                {
                    return JsonError(WebUiRes.UiTheReviewItemWasNotFound);
                }

                if (!IsSupportedReviewTable(objectTableName))
                {
                    return JsonError(WebUiRes.UiTheReviewItemTypeIsInvalid);
                }

                var dbObject = project.LoadDynamicDBObject(objectId, objectTableName, false);
                if (!(dbObject is IReviewable reviewable))
                {
                    return JsonError(WebUiRes.UiTheReviewItemWasNotFound);
                }

                var canViewReviewList = project.ReviewManager.GetItemsToReviewForUser(user, objectTableName)
                    .Any(item => item.ReviewItemID == reviewable.ReviewItemID &&
                                 string.Equals(item.ReviewItemTableName, reviewable.ReviewItemTableName, StringComparison.Ordinal));
                if (!canViewReviewList && !CanViewReviewable(project, user, reviewable, dbObject))
                {
                    return HttpForbiddenResult();
                }

                // editFingerprint is computed from the same loaded object that is rendered, so the
                // preview the reviewer sees and the fingerprint they submit describe one state.
                return Json(new
                {
                    success = true,
                    reviewItemName = reviewable.ReviewItemName ?? string.Empty,
                    editFingerprint = ReviewRevisionGuard.Fingerprint(reviewable),
                    html = RenderReviewPreview(project, user, dbObject, reviewable)
                });
            });
        }

        /// <summary>
        /// Renders the item's "main-summary.html" template, with the loaded object as the only
        /// object in the render scope, then rewrites inline image URLs and strips script content.
        /// </summary>
        private string RenderReviewPreview(Project project, User user, DBObjectBase dbObject, IReviewable reviewable)
        {
            var host = project.Context.Host;
            // The converter lives on the project host, so this request's base URL is written onto
            // that shared object before rendering.
            if (host.InlineImageUrlConverter is FastWebApiHostInlineImageUrlConverter converter)
            {
                converter.ServerBaseUrl = HttpContext.ReplaceTildeAbsolute("~/");
            }

            // The template lies under a folder named by the reviewable itself, so chapters and
            // test cases each render their own summary template.
            var templateFilePath = host.MakeTemplateFilePath(
                reviewable.ReviewItemTemplateFolderName + @"\main-summary.html",
                true);
            // The additional-info provider supplies the resources folder and the host's UI
            // language to the template renderer.
            var rendered = RenderInterpreter.QuickRender(
                project,
                user,
                templateFilePath,
                new MyRenderScopeContextProvider(new[] { dbObject }),
                new MyRenderAdditionalInfoProvider(
                    host.FolderStorageManager.ResourcesBaseFolder,
                    host.UsedUILanguage2));

            // URL finalization runs before sanitizing, so the attribute patterns also see the
            // rewritten image URLs.
            if (host.InlineImageUrlConverter is FastWebApiHostInlineImageUrlConverter finalConverter)
            {
                rendered = finalConverter.FinalizeInlineImageUrls(rendered);
            }

            // Script elements, inline on* handler attributes and javascript: URL attributes are
            // stripped from the rendered template, until none remain, before it is sent as HTML.
            return SanitizeReviewPreviewHtml(rendered);
        }

        /// <summary>
        /// Matches from "&lt;script" to the first closing tag, lazily. With no closing tag, the "$"
        /// branch extends the match to the end of the input (or just before a final newline), so an
        /// unclosed script element removes everything after it.
        /// </summary>
        private static readonly Regex ScriptElementRegex = new Regex(
            @"<script\b[\s\S]*?(?:</script\s*>|$)",
            RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);
        /// <summary>
        /// Matches a leading run of whitespace or slashes, then "on" plus letters, "=" and a
        /// double-quoted, single-quoted or unquoted value, so "&lt;img/onerror=x&gt;" becomes
        /// "&lt;img&gt;". The separator is removed along with the attribute.
        /// </summary>
        private static readonly Regex InlineEventAttributeRegex = new Regex(
            @"[\s/]+on[a-z]+\s*=\s*(?:""[^""]*""|'[^']*'|[^\s>]+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// For the listed URL attributes, a quoted value must start with "javascript:" after
        /// optional whitespace and end at the same quote character (the \1 backreference); an
        /// unquoted value runs up to whitespace or "&gt;". The whole attribute is removed.
        /// </summary>
        private static readonly Regex JavaScriptHrefAttributeRegex = new Regex(
            @"[\s/]+(?:href|src|action|formaction|xlink:href)\s*=\s*(?:([""'])\s*javascript:[\s\S]*?\1|javascript:[^\s>]*)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Every replacement is the empty string, so each pass that changes anything makes the text
        /// shorter, and the loop must end. For example,
        /// "&lt;scr&lt;script&gt;&lt;/script&gt;ipt&gt;" becomes "&lt;script&gt;" on pass one, then
        /// "" on pass two, and pass three changes nothing.
        /// </summary>
        private static string SanitizeReviewPreviewHtml(string renderedHtml)
        {
            // The three removals run in sequence, each applied to the result of the one before,
            // and the sequence repeats until the output no longer changes.
            var html = renderedHtml;
            string previous;
            do
            {
                previous = html;
                var htmlWithoutScripts = ScriptElementRegex.Replace(html, string.Empty);
                var htmlWithoutInlineEvents = InlineEventAttributeRegex.Replace(htmlWithoutScripts, string.Empty);
                // Running the script removal first means attributes inside removed script blocks
                // are never examined separately; the later passes catch anything the earlier
                // removals put together.
                html = JavaScriptHrefAttributeRegex.Replace(htmlWithoutInlineEvents, string.Empty);
            }
            while (!string.Equals(html, previous, StringComparison.Ordinal));
            return html;
        }

        /// <summary>
        /// Saves a requirement chapter's review group through RequirementReviewSettingsService,
        /// passing along the expected fingerprint that SaveSettings took from the request body.
        /// Results are JSON on success, 409 on a fingerprint mismatch, 423 when the item is locked,
        /// and 403, 404 or a JSON error otherwise.
        /// </summary>
        private IActionResult SaveRequirementReviewSettings(Project project, User user, ReviewSettingsSaveRequest request, string expected)
        {
            // A NotFound code becomes a JSON error with status 200; other codes that come without
            // an item go through the shared mapping, where Denied gives 403.
            var (code, item) = RequirementReviewSettingsService.Read(project, user, request.ObjectId);
            if (item == null)
            {
                return code == RequirementReviewSettingsCode.NotFound
                    ? JsonError(WebUiRes.UiTheReviewItemWasNotFound)
                    : RequirementReviewSettingsError(code);
            }

            // A negative group ID is clamped to 0, which the save treats like "no explicit group";
            // for example, -3 is stored as 0.
            var userGroupId = Math.Max(0, request.ReviewUserGroupId);
            try
            {
                // The service compares the expected fingerprint itself and returns Conflict
                // instead of throwing; the fourth tuple value is ignored.
                var (saveCode, saved, settingsPersistenceFingerprint, _) = RequirementReviewSettingsService.Save(
                    project, user, item, userGroupId, expected, null);
                if (saveCode == RequirementReviewSettingsCode.Conflict)
                {
                    return ReviewSettingsConflict(saved, user);
                }
                if (saved == null)
                {
                    return RequirementReviewSettingsError(saveCode);
                }
                // The name shown falls back to the project default group when no explicit group
                // was saved, while reviewUserGroupId still reports the stored value.
                var effectiveUserGroupId = userGroupId > 0 ? userGroupId : GetDefaultReviewUserGroupId(project);
                return Json(new
                {
                    success = true,
                    reviewUserGroupId = saved.ReviewUserGroupID,
                    reviewUserGroupName = GetReviewUserGroupName(project, effectiveUserGroupId),
                    editState = saved.UserReadableReviewItemEditState,
                    latestComment = ReviewListViewModelHelper.CreatePlainTextComment(saved.ReviewMostRecentComment),
                    hasHistory = HasReviewHistory(project, saved),
                    editFingerprint = settingsPersistenceFingerprint,
                    basicsEditFingerprint = saved.BasicsEditFingerprint,
                    contentEditRevision = RequirementStructureService.ReadReviewSettingsEditFingerprint(saved)
                });
            }
            catch (DBConcurrencyException ex)
            {
                Logger.LogInformation(ex, "Rejected a stale requirement review settings edit.");
                // After a stale-write exception the item is read again: the same UniqueID means it
                // still exists and was changed, so the client gets a 409 with its current state; a
                // different identity gets 404.
                var (currentCode, currentItem) = RequirementReviewSettingsService.Read(project, user, request.ObjectId);
                if (currentItem == null)
                {
                    return RequirementReviewSettingsError(currentCode);
                }
                // Comparing UniqueID rather than the numeric ID tells "edited meanwhile" apart
                // from "deleted and replaced" when an object with the requested ID is found.
                return currentItem.UniqueID == item.UniqueID
                    ? ReviewSettingsConflict(currentItem, user)
                    : NotFound();
            }
            catch (SybeNix.Runtime.Code.BusinessLogic.Locking.LockException ex)
            {
                Logger.LogInformation(ex, "Requirement review settings edit rejected because its item is locked.");
                // 423 Locked is returned with the same success/error body shape the JSON errors
                // use, so the client can show the message.
                return StatusCode(StatusCodes.Status423Locked,
                    new { success = false, error = WebEditLocalization.Locked });
            }
        }

        /// <summary>
        /// Denied maps to 403 and InvalidGroup to a JSON error. Every other code, NotFound
        /// included, becomes a bare 404.
        /// </summary>
        private IActionResult RequirementReviewSettingsError(RequirementReviewSettingsCode code)
        {
            return code switch
            {
                RequirementReviewSettingsCode.Denied => HttpForbiddenResult(),
                RequirementReviewSettingsCode.InvalidGroup => JsonError(WebUiRes.UiTheReviewGroupWasNotFound),
                _ => NotFound()
            };
        }

        /// <summary>
        /// Json() sets no status code here, so these failures come back as 200 with success false,
        /// and clients must check the flag rather than the status.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new { success = false, error = message });
        }

        /// <summary>
        /// Denied is the only code that becomes an HTTP error (403); every other failure is a JSON
        /// body. The minimum comment length is clamped at zero before formatting, so a setting of
        /// 20 reads "20" and a negative setting reads "0". Unlisted codes give the generic
        /// action-failed message.
        /// </summary>
        private IActionResult ReviewWorkflowError(ReviewWorkflowCode code, int commentMinCharacters)
        {
            return code switch
            {
                ReviewWorkflowCode.FeatureDisabled => JsonError(WebUiRes.UiReviewIsNotActiveForThisProject),
                ReviewWorkflowCode.TargetNotFound => JsonError(WebUiRes.UiTheReviewItemWasNotFound),
                ReviewWorkflowCode.Denied => HttpForbiddenResult(),
                ReviewWorkflowCode.AlreadyInReview => JsonError(WebUiRes.UiTheItemIsAlreadyInReview),
                ReviewWorkflowCode.NotInReview => JsonError(WebUiRes.UiOnlyItemsThatAreCurrentlyInReviewCan),
                ReviewWorkflowCode.ReviewGroupNotFound => JsonError(WebUiRes.UiNoReviewGroupIsConfigured),
                ReviewWorkflowCode.InvalidTargetState => JsonError(WebUiRes.UiTheTargetStatusIsInvalid),
                ReviewWorkflowCode.CommentTooShort => JsonError(string.Format(
                    CultureInfo.CurrentUICulture,
                    WebUiRes.UiTheCommentMustContainAtLeast0Characters,
                    Math.Max(0, commentMinCharacters))),
                ReviewWorkflowCode.CommentTooLong => JsonError(ProjectAiChatLocalization.ReviewCommentTooLong),
                _ => JsonError(ProjectAiChatLocalization.ActionFailed)
            };
        }


        /// <summary>
        /// Starts a review for one item with the requested group, delegating rules such as "already
        /// in review" or "no group configured" to the workflow service.
        /// </summary>
        [HttpPost("start")]
        [Produces("application/json")]
        public IActionResult Start([FromBody] ReviewStartRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (request == null || request.ObjectId <= 0)
                {
                    return JsonError(WebUiRes.UiTheReviewItemWasNotFound);
                }

                if (!IsSupportedReviewTable(request.ObjectTableName))
                {
                    return JsonError(WebUiRes.UiTheReviewItemTypeIsInvalid);
                }

                // The requested group ID is passed through unchanged; choosing a default or
                // rejecting a missing group is left to the service.
                var workflowResult = ReviewWorkflow.Start(project, user,
                    ReviewWorkflowService.KindFromTableName(request.ObjectTableName), request.ObjectId,
                    request.ReviewUserGroupId);
                if (workflowResult.Code != ReviewWorkflowCode.Performed || workflowResult.Reviewable == null)
                {
                    return ReviewWorkflowError(workflowResult.Code, project.Settings.ReviewSettings.ReviewCommentMinCharacters);
                }

                var reviewable = workflowResult.Reviewable;
                // The group name here comes from the workflow service's helper, using the group ID
                // actually stored on the reviewable after the start.
                return Json(new
                {
                    success = true,
                    editState = reviewable.UserReadableReviewItemEditState,
                    reviewUserGroupId = reviewable.ReviewUserGroupID,
                    reviewUserGroupName = ReviewWorkflowService.GetReviewUserGroupName(project, reviewable.ReviewUserGroupID),
                    latestComment = ReviewListViewModelHelper.CreatePlainTextComment(reviewable.ReviewMostRecentComment),
                    hasHistory = HasReviewHistory(project, reviewable)
                });
            });
        }

        /// <summary>
        /// Changes the review user group of one chapter or test case. The steps run in a fixed
        /// order: feature and input checks, then the expected fingerprint, then a permission check
        /// before locking, then a second read and permission check inside the lock and transaction,
        /// then a fingerprint compare, then the store.
        /// </summary>
        [HttpPost("settings")]
        [Produces("application/json")]
        public IActionResult SaveSettings([FromBody] ReviewSettingsSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                // The feature check comes before the user lookup, so a disabled project answers
                // with the JSON error even for an unknown user.
                if (!project.Settings.ReviewSettings.EnableReview)
                {
                    return JsonError(WebUiRes.UiReviewIsNotActiveForThisProject);
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (request == null || request.ObjectId <= 0)
                {
                    return JsonError(WebUiRes.UiTheReviewItemWasNotFound);
                }

                if (!IsSupportedReviewTable(request.ObjectTableName))
                {
                    return JsonError(WebUiRes.UiTheReviewItemTypeIsInvalid);
                }

                // Requirement chapter requests return 404 when the project has requirements
                // disabled, before any fingerprint or permission check.
                if (string.Equals(request.ObjectTableName, "ReqChapters", StringComparison.Ordinal) &&
                    !project.Settings.RequirementsEnabled)
                {
                    return NotFound();
                }

                // Requirements take the expected fingerprint from the request body, while test
                // cases take it from the X-GARRAVIO-Edit header. An empty value of either kind is
                // rejected with 400 before anything is loaded.
                var expected = string.Equals(request.ObjectTableName, "ReqChapters", StringComparison.Ordinal)
                    ? request.ExpectedEditFingerprint
                    : Request.Headers["X-GARRAVIO-Edit"].ToString();
                if (string.IsNullOrWhiteSpace(expected))
                {
                    return BadRequest();
                }

                // The operation scope is declared with "using var", so it stays open until the
                // lambda returns, covering both the requirement save and the test case
                // transaction.
                using var scope = new ProjectRequestOperationScope(HttpContext, project, user.ID);
                if (string.Equals(request.ObjectTableName, "ReqChapters", StringComparison.Ordinal))
                {
                    return SaveRequirementReviewSettings(project, user, request, expected);
                }

                // This first read and permission check reject the request before a lock is taken;
                // the item is read again once the lock is held.
                var item = ReadTestCaseReviewSettingsItem(project, request.ObjectId);
                if (!(item is IReviewable reviewable))
                {
                    return JsonError(WebUiRes.UiTheReviewItemWasNotFound);
                }

                // Both view and edit rights are needed, and a failure returns 403 with no body
                // describing the item.
                if (!CanViewReviewable(project, user, reviewable, item) ||
                    !CanEditReviewable(project, user, reviewable, item))
                {
                    return HttpForbiddenResult();
                }

                try
                {
                    // The lock and the transaction are disposed in reverse order on every return
                    // inside this block; only the success path reaches Commit.
                    using (project.LockManager.LockForStatelessOperation(item))
                    using (var transaction = new TestLibraryEditTransaction(project))
                    {
                        // Re-reading under the lock catches an item deleted, replaced or changed
                        // since the first read; a changed UniqueID is reported as 404, not as a
                        // conflict.
                        var current = ReadTestCaseReviewSettingsItem(project, request.ObjectId);
                        if (current?.UniqueID != item.UniqueID || !(current is IReviewable liveReviewable))
                        {
                            return NotFound();
                        }

                        // Permissions are checked again on the locked copy because the object or
                        // its permissions may have changed between the first read and taking the
                        // lock.
                        if (!CanViewReviewable(project, user, liveReviewable, current) ||
                            !CanEditReviewable(project, user, liveReviewable, current))
                        {
                            return HttpForbiddenResult();
                        }

                        // The client sends the fingerprint it last saw, in the X-GARRAVIO-Edit header
                        // for test cases. A mismatch means someone else edited the item since
                        // then, so the current state is returned as a 409 conflict and nothing is
                        // stored.
                        if (!string.Equals(
                                ReviewSettingsEditFingerprint(current),
                                expected,
                                StringComparison.Ordinal))
                        {
                            return ReviewSettingsConflict(current, user);
                        }

                        // A negative group ID is clamped to 0. A positive ID must name an existing
                        // group, while 0 clears the explicit group and skips the lookup.
                        var userGroupId = Math.Max(0, request.ReviewUserGroupId);
                        if (userGroupId > 0 && project.UserManager.GetUserGroupByID(userGroupId) == null)
                        {
                            return JsonError(WebUiRes.UiTheReviewGroupWasNotFound);
                        }

                        // The basics fingerprint is taken before the item is changed, so Store can
                        // compare it with the stored row and throw DBConcurrencyException if
                        // another write got there first.
                        var settingsPersistenceFingerprint = ReviewSettingsBasicsFingerprint(current);
                        // Sending the group that is already set changes nothing and stores
                        // nothing, yet the reply is still a success with fresh fingerprints. A
                        // real change also clears the most recent review comment.
                        if (liveReviewable.ReviewUserGroupID != userGroupId)
                        {
                            liveReviewable.ReviewUserGroupID = userGroupId;
                            liveReviewable.ReviewMostRecentComment = null;
                            current.Store(new DBObjectStoreOptions
                            {
                                ExpectedEditFingerprint = settingsPersistenceFingerprint
                            });
                        }

                        // A third uncached read picks up what was actually stored; if it returns
                        // null, the in-memory copy is used so the fingerprints can still be
                        // computed.
                        var saved = ReadTestCaseReviewSettingsItem(project, request.ObjectId) ?? current;
                        var editRevision = ReviewSettingsEditFingerprint(saved);
                        var basicsRevision = ReviewSettingsBasicsFingerprint(saved);
                        // Quick test cases have no version head, so no X-GARRAVIO-Edit-Revision header
                        // is sent for them.
                        var contentRevision = saved is TestCase testCase && !testCase.IsQuick
                            ? TestCaseVersionService.Head(project, user, testCase.ID)
                            : null;
                        var effectiveUserGroupId = userGroupId > 0 ? userGroupId : GetDefaultReviewUserGroupId(project);
                        // The JSON result is built before the commit, and the response headers are
                        // written only after the commit succeeds. reviewUserGroupName uses the
                        // project default when the stored group is 0.
                        var response = Json(new
                        {
                            success = true,
                            reviewUserGroupId = liveReviewable.ReviewUserGroupID,
                            reviewUserGroupName = GetReviewUserGroupName(project, effectiveUserGroupId),
                            editState = liveReviewable.UserReadableReviewItemEditState,
                            latestComment = ReviewListViewModelHelper.CreatePlainTextComment(liveReviewable.ReviewMostRecentComment),
                            hasHistory = HasReviewHistory(project, liveReviewable),
                            editFingerprint = settingsPersistenceFingerprint,
                            basicsEditFingerprint = basicsRevision,
                            contentEditRevision = editRevision
                        });
                        // If the commit throws, the catch blocks below produce the response and
                        // the prepared JSON result is never returned.
                        transaction.Commit();
                        if (saved != null)
                        {
                            Response.Headers["X-GARRAVIO-Edit"] = editRevision;
                            Response.Headers["X-GARRAVIO-Edit-Basics"] = basicsRevision;
                            if (contentRevision != null)
                            {
                                Response.Headers["X-GARRAVIO-Edit-Revision"] = contentRevision;
                            }
                        }
                        return response;
                    }
                }
                catch (DBConcurrencyException ex)
                {
                    Logger.LogInformation(ex, "Rejected a stale review settings edit.");
                    var current = ReadTestCaseReviewSettingsItem(project, request.ObjectId);
                    // The stale-write handling answers 404 for a missing or replaced item, 403
                    // when the caller has lost view or edit rights, and otherwise 409 with the
                    // current state.
                    return current?.UniqueID != item.UniqueID || !(current is IReviewable liveReviewable)
                        ? NotFound()
                        : !CanViewReviewable(project, user, liveReviewable, current) ||
                          !CanEditReviewable(project, user, liveReviewable, current)
                            ? HttpForbiddenResult()
                            : ReviewSettingsConflict(current, user);
                }
                catch (SybeNix.Runtime.Code.BusinessLogic.Locking.LockException ex)
                {
                    Logger.LogInformation(ex, "Review settings edit rejected because its item is locked.");
                    return StatusCode(StatusCodes.Status423Locked, new
                    {
                        success = false,
                        error = WebEditLocalization.Locked
                    });
                }
            });
        }

        /// <summary>
        /// Invalidates the querier's data cache before each lookup so the test case comes from
        /// storage and not from a cached copy; every read in SaveSettings goes through here.
        /// </summary>
        private static TestCase ReadTestCaseReviewSettingsItem(Project project, int itemId)
        {
            project.DataQuerier.CacheManager.InvalidateData();
            return project.TestCaseManager.GetTestCaseByID(itemId);
        }

        /// <summary>
        /// The full edit fingerprint used for the concurrency check and the conflict reply:
        /// chapters use the requirement structure service, other objects the test library
        /// fingerprint.
        /// </summary>
        private static string ReviewSettingsEditFingerprint(DBObjectBase item)
        {
            return item is ReqChapter requirement
                ? RequirementStructureService.ReadReviewSettingsEditFingerprint(requirement)
                : TestLibraryEditFingerprint.Create(item);
        }

        /// <summary>
        /// The basics fingerprint that Store checks against; chapters carry theirs as a property,
        /// other objects have it computed by the test library helper.
        /// </summary>
        private static string ReviewSettingsBasicsFingerprint(DBObjectBase item)
        {
            return item is ReqChapter requirement
                ? requirement.BasicsEditFingerprint
                : TestLibraryEditFingerprint.Basics(item);
        }

        /// <summary>
        /// Builds the 409 body: the current full fingerprint, the last modifier's display name when
        /// known, the modification time in UTC, the basics fingerprint, and the version head for a
        /// test case that is not quick (null otherwise), so the client can reload and resubmit.
        /// </summary>
        private IActionResult ReviewSettingsConflict(DBObjectBase item, User user)
        {
            return Conflict(new
            {
                success = false,
                error = WebEditLocalization.Conflict,
                current = new
                {
                    fingerprint = ReviewSettingsEditFingerprint(item),
                    modifiedBy = item.UserModified?.NameIntelli,
                    modifiedAt = item.DateModified.ToUniversalTime()
                },
                basicsEditFingerprint = ReviewSettingsBasicsFingerprint(item),
                contentEditRevision = item is TestCase testCase && !testCase.IsQuick
                    ? TestCaseVersionService.Head(item.Project, user, testCase.ID)
                    : null
            });
        }
    }
}
