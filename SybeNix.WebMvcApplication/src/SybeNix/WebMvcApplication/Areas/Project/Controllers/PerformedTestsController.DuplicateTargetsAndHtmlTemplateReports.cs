/*
 * Offers and checks target folders for duplicating a test folder or test plan, saves a user's
 * editor height, and serves HTML template reports for performed-test items. CreateDuplicateTargets
 * builds the list of targets to pick from. TryResolveDuplicateTarget checks a chosen target id
 * against the same root, visibility, self-nesting and add-permission rules. Every report endpoint
 * goes through DoHtmlTemplateReportCall, which resolves the project, user, tree permission, scope
 * object and template file, then hands them to a delegate that renders the response. The preview
 * endpoint builds the URLs of the content, download, PDF and email endpoints for the same item and
 * template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;
using ProjectData = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using TestEnvironmentData = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments.TestEnvironment;
using TestPlanData = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan;
using UserData = SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed partial class PerformedTestsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Returns targets in display order: the top-level entry with Id 0 comes first, then
        /// containers in tree order. The list is empty when the user may not add this kind to the
        /// root and no container qualifies.
        /// </summary>
        private List<PerformedTestsDuplicateTargetViewModel> CreateDuplicateTargets(
            ProjectData project,
            UserData user,
            string itemKind,
            int sourceContainerId)
        {
            List<PerformedTestsDuplicateTargetViewModel> targets = new List<PerformedTestsDuplicateTargetViewModel>();
            // For any itemKind other than "container" or "plan", CanDuplicateToRoot returns false,
            // so no top-level entry is added.
            if (CanDuplicateToRoot(project, user, itemKind))
            {
                targets.Add(new PerformedTestsDuplicateTargetViewModel { Id = 0, Text = WebUiRes.UiTopLevel_AAC91889 });
            }

            // With test containers disabled no container can be a target, so only the optional
            // top-level entry is returned.
            if (!project.Settings.TestContainersEnabled)
            {
                return targets;
            }

            // Containers arrive depth-first: each visible root, then its visible descendants. A
            // hidden container also hides its whole subtree.
            foreach (TestContainer container in EnumerateVisibleTargetContainers(project, user))
            {
                // Skips the source container and its descendants when duplicating a container, and
                // any container where the user may not add this kind.
                if (IsInvalidContainerDuplicateTarget(itemKind, sourceContainerId, container) || !CanDuplicateToContainer(project, user, itemKind, container))
                {
                    continue;
                }

                // Text is the full path from the root, e.g. "A > B > C".
                targets.Add(new PerformedTestsDuplicateTargetViewModel
                {
                    Id = container.ID,
                    Text = GetContainerPath(container)
                });
            }

            return targets;
        }

        /// <summary>
        /// Returns null on success, with targetParent null for the top level or set to the resolved
        /// container. Otherwise it returns the JSON error or forbidden result to send, and
        /// targetParent must not be used. The checks match those in CreateDuplicateTargets, plus
        /// existence and visibility of the chosen container.
        /// </summary>
        private IActionResult TryResolveDuplicateTarget(
            ProjectData project,
            UserData user,
            string itemKind,
            int sourceContainerId,
            int targetParentId,
            out TestContainer targetParent)
        {
            // Assigned before any return, so the out value is null on every failure path and for
            // the top level.
            targetParent = null;
            // Any id of zero or below means the top level, matching the Id 0 entry offered in the
            // target list.
            if (targetParentId <= 0)
            {
                if (!CanDuplicateToRoot(project, user, itemKind))
                {
                    return JsonForbidden();
                }

                return null;
            }

            // With containers disabled a positive id can name no valid target, so it is reported
            // as not found.
            if (!project.Settings.TestContainersEnabled)
            {
                return JsonError(WebUiRes.UiTheTargetTestFolderWasNotFound_68343EC4);
            }

            targetParent = project.TestContainerManager.GetTestContainerByID(targetParentId);
            if (DBObjectBase.IsNullOrEmpty(targetParent))
            {
                return JsonError(WebUiRes.UiTheTargetTestFolderWasNotFound_68343EC4);
            }

            // Visibility is checked before the self-nesting test. A hidden container, including an
            // inactive one when the user's tree hides inactive items, gives forbidden.
            if (!CanViewDuplicateTargetContainer(user, targetParent))
            {
                return JsonForbidden();
            }

            if (IsInvalidContainerDuplicateTarget(itemKind, sourceContainerId, targetParent))
            {
                return JsonError(WebUiRes.UiATestFolderCannotBeDuplicatedIntoItself_950A8ACA);
            }

            if (!CanDuplicateToContainer(project, user, itemKind, targetParent))
            {
                return JsonForbidden();
            }

            return null;
        }

        /// <summary>
        /// True only for container duplication when the target is the source itself or lies below
        /// it. It walks up from the target through Parent. Example: source 5, target 9 with parent
        /// 7 whose parent is 5 visits 9, 7, 5 and returns true. For plans, or for a source id of
        /// zero or below, the result is false.
        /// </summary>
        private static bool IsInvalidContainerDuplicateTarget(string itemKind, int sourceContainerId, TestContainer targetParent)
        {
            if (!string.Equals(itemKind, "container", StringComparison.OrdinalIgnoreCase) || sourceContainerId <= 0)
            {
                return false;
            }

            TestContainer current = targetParent;
            // The walk ends when the parent chain reaches a null or empty container.
            while (!DBObjectBase.IsNullOrEmpty(current))
            {
                if (current.ID == sourceContainerId)
                {
                    return true;
                }

                current = current.Parent;
            }

            return false;
        }

        /// <summary>
        /// itemKind is compared case-insensitively. "container" needs containers enabled and the
        /// root add-container right, "plan" needs the root add-plan right, and any other kind gives
        /// false.
        /// </summary>
        private static bool CanDuplicateToRoot(ProjectData project, UserData user, string itemKind)
        {
            TestPlanRootUserActionsController rootController = new TestPlanRootUserActionsController(project, user);
            if (string.Equals(itemKind, "container", StringComparison.OrdinalIgnoreCase))
            {
                return project.Settings.TestContainersEnabled && rootController.CanAddTestContainerToTestPlanRoot();
            }

            return string.Equals(itemKind, "plan", StringComparison.OrdinalIgnoreCase) && rootController.CanAddTestPlanToTestPlanRoot();
        }

        /// <summary>
        /// Uses the same rules as CanDuplicateToRoot, checked against the given container instead
        /// of the root.
        /// </summary>
        private static bool CanDuplicateToContainer(ProjectData project, UserData user, string itemKind, TestContainer container)
        {
            TestContainerUserActionsController containerController = new TestContainerUserActionsController(project, user);
            if (string.Equals(itemKind, "container", StringComparison.OrdinalIgnoreCase))
            {
                return project.Settings.TestContainersEnabled && containerController.CanAddNewTestContainerToTestContainer(container);
            }

            return string.Equals(itemKind, "plan", StringComparison.OrdinalIgnoreCase) && containerController.CanAddNewTestPlanToTestContainer(container);
        }

        /// <summary>
        /// Lazily yields containers, so visibility is checked only as the caller enumerates. Roots
        /// are ordered by the default comparer for TestContainer.
        /// </summary>
        private IEnumerable<TestContainer> EnumerateVisibleTargetContainers(ProjectData project, UserData user)
        {
            foreach (TestContainer root in project.TestContainerManager.GetRootTestContainers().OrderBy(x => x))
            {
                foreach (TestContainer container in EnumerateVisibleTargetContainers(user, root))
                {
                    yield return container;
                }
            }
        }

        /// <summary>
        /// Pre-order recursion: a container is yielded before its children, and children are sorted
        /// the same way as roots. If the container fails the visibility check, nothing under it is
        /// yielded.
        /// </summary>
        private IEnumerable<TestContainer> EnumerateVisibleTargetContainers(UserData user, TestContainer container)
        {
            if (!CanViewDuplicateTargetContainer(user, container))
            {
                yield break;
            }

            yield return container;
            foreach (TestContainer child in container.ChildTestContainers.OrderBy(x => x))
            {
                foreach (TestContainer visibleChild in EnumerateVisibleTargetContainers(user, child))
                {
                    yield return visibleChild;
                }
            }
        }

        /// <summary>
        /// Null or empty gives false. Inactive containers count as hidden unless the user's project
        /// settings show inactive items. Otherwise the result comes from CanViewTestContainer,
        /// using the container's own project.
        /// </summary>
        private bool CanViewDuplicateTargetContainer(UserData user, TestContainer container)
        {
            if (DBObjectBase.IsNullOrEmpty(container))
            {
                return false;
            }

            if (!user.ProjectSettings.TreeShowInactiveItems && !container.IsActive)
            {
                return false;
            }

            return CanViewTestContainer(container.Project, user, container);
        }

        /// <summary>
        /// Walks from the container up to the root, pushing each title. Popping the stack then
        /// yields the root first. Example: C under B under A pushes C, B, A and joins to "A &gt; B
        /// &gt; C".
        /// </summary>
        private static string GetContainerPath(TestContainer container)
        {
            Stack<string> parts = new Stack<string>();
            TestContainer current = container;
            while (!DBObjectBase.IsNullOrEmpty(current))
            {
                parts.Push(current.TitleIntelligent);
                current = current.Parent;
            }

            return string.Join(" > ", parts);
        }

        /// <summary>
        /// Saves a per-user editor height preference. It needs the project, the user and view
        /// rights on the test plan root. A missing body or a key that TryNormalizeEditorKey rejects
        /// gives a JSON error.
        /// </summary>
        [HttpPost("editor-height")]
        [Produces("application/json")]
        public IActionResult SaveEditorHeight([FromBody] PerformedTestsEditorHeightSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                ProjectData project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                UserData user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                RootNodeTreeController rootNodeController = new RootNodeTreeController(project, user);
                if (!rootNodeController.CanViewTestPlanRoot())
                {
                    return JsonForbidden();
                }

                string editorKey;
                if (request == null || !PerformedTestsEditorHeightPreferences.TryNormalizeEditorKey(request.EditorKey, out editorKey))
                {
                    return JsonError(WebUiRes.UiTheEditorHeightCouldNotBeSaved_74F2C077);
                }

                // The response echoes the normalized key and the height returned by SaveHeight,
                // not the raw request values.
                int height = PerformedTestsEditorHeightPreferences.SaveHeight(project, user, editorKey, request.Height);
                return Json(new { ok = true, editorKey, height });
            });
        }

        /// <summary>
        /// Renders the preview page shell. Each endpoint URL carries the same item and the resolved
        /// report.TemplateFileName, not the raw query value. A null Url.Action result becomes an
        /// empty string.
        /// </summary>
        [HttpGet("html-template/preview")]
        public IActionResult PreviewHtmlTemplateReport(
            [FromQuery] string itemKind,
            [FromQuery] int itemId,
            [FromQuery] string templateFileName)
        {
            return DoHtmlTemplateReportCall(itemKind, itemId, templateFileName, (project, user, scopeObject, report) =>
            {
                ReportsHtmlTemplatePreviewViewModel viewModel = new ReportsHtmlTemplatePreviewViewModel
                {
                    ProjectName = project.Name,
                    TemplateTitle = report.Title,
                    TemplateFileName = report.TemplateFileName,
                    BackText = PerformedTestsTreeViewModelHelper.GetAreaTitle(project),
                    BackUrl = Url.Content("~/project/performed-tests"),
                    ContentUrl = Url.Action(nameof(HtmlTemplateReportContent), "PerformedTests", new { area = "Project", itemKind = itemKind, itemId = itemId, templateFileName = report.TemplateFileName }) ?? string.Empty,
                    DownloadUrl = Url.Action(nameof(HtmlTemplateReportDownload), "PerformedTests", new { area = "Project", itemKind = itemKind, itemId = itemId, templateFileName = report.TemplateFileName }) ?? string.Empty,
                    PdfUrl = Url.Action(nameof(HtmlTemplateReportPdf), "PerformedTests", new { area = "Project", itemKind = itemKind, itemId = itemId, templateFileName = report.TemplateFileName }) ?? string.Empty,
                    EmailUrl = HtmlTemplateReportEmailHelper.CanSendReportMail(project, user)
                        ? (Url.Action(nameof(HtmlTemplateReportEmail), "PerformedTests", new { area = "Project", itemKind = itemKind, itemId = itemId, templateFileName = report.TemplateFileName }) ?? string.Empty)
                        : string.Empty
                };

                return View("~/Areas/Project/Views/Reports/HtmlTemplatePreview.cshtml", viewModel);
            });
        }

        /// <summary>
        /// Returns the rendered report as UTF-8 HTML. The preview page links to this endpoint as
        /// its ContentUrl.
        /// </summary>
        [HttpGet("html-template/content")]
        [Produces("text/html")]
        public IActionResult HtmlTemplateReportContent(
            [FromQuery] string itemKind,
            [FromQuery] int itemId,
            [FromQuery] string templateFileName)
        {
            return DoHtmlTemplateReportCall(itemKind, itemId, templateFileName, (project, user, scopeObject, report) =>
            {
                return Content(RenderHtmlTemplateReport(project, user, scopeObject, report), "text/html; charset=utf-8");
            });
        }

        /// <summary>
        /// Renders the same HTML, turns it into bytes with the download helper, and sends it as a
        /// file named by that helper.
        /// </summary>
        [HttpGet("html-template/download")]
        [Produces("text/html")]
        public IActionResult HtmlTemplateReportDownload(
            [FromQuery] string itemKind,
            [FromQuery] int itemId,
            [FromQuery] string templateFileName)
        {
            return DoHtmlTemplateReportCall(itemKind, itemId, templateFileName, (project, user, scopeObject, report) =>
            {
                byte[] content = HtmlTemplateReportDownloadHelper.CreateContent(RenderHtmlTemplateReport(project, user, scopeObject, report));
                return File(content, "text/html; charset=utf-8", HtmlTemplateReportDownloadHelper.CreateFileName(project, report));
            });
        }

        /// <summary>
        /// The site root is made absolute and passed to the PDF helper together with the rendered
        /// HTML.
        /// </summary>
        [HttpGet("html-template/pdf")]
        [Produces("application/pdf")]
        public IActionResult HtmlTemplateReportPdf(
            [FromQuery] string itemKind,
            [FromQuery] int itemId,
            [FromQuery] string templateFileName)
        {
            return DoHtmlTemplateReportCall(itemKind, itemId, templateFileName, (project, user, scopeObject, report) =>
            {
                string absoluteBaseUrl = HttpContext.ReplaceTildeAbsolute("~/");
                byte[] content = HtmlTemplateReportPdfHelper.CreateContent(project, report, RenderHtmlTemplateReport(project, user, scopeObject, report), absoluteBaseUrl);
                return File(content, "application/pdf", HtmlTemplateReportPdfHelper.CreateFileName(project, report));
            });
        }

        /// <summary>
        /// The mail permission is checked again here because this POST can be reached without the
        /// preview page. A refusal returns 403 with the helper's own body. Exceptions passed to the
        /// callback are logged as warnings, and the helper's result is returned as JSON.
        /// </summary>
        [HttpPost("html-template/email")]
        [Produces("application/json")]
        public IActionResult HtmlTemplateReportEmail(
            [FromQuery] string itemKind,
            [FromQuery] int itemId,
            [FromQuery] string templateFileName,
            [FromBody] ReportsHtmlTemplateEmailRequest request)
        {
            return DoHtmlTemplateReportCall(itemKind, itemId, templateFileName, (project, user, scopeObject, report) =>
            {
                if (!HtmlTemplateReportEmailHelper.CanSendReportMail(project, user))
                {
                    return StatusCode(StatusCodes.Status403Forbidden, HtmlTemplateReportEmailHelper.CreateForbiddenResult());
                }

                string absoluteBaseUrl = HttpContext.ReplaceTildeAbsolute("~/");
                return Json(HtmlTemplateReportEmailHelper.Send(
                    project,
                    scopeObject,
                    report,
                    request,
                    RenderHtmlTemplateReport(project, user, scopeObject, report),
                    absoluteBaseUrl,
                    ex => Logger.LogWarning(ex, ex.Message)));
            });
        }

        /// <summary>
        /// Shared pipeline that checks, in order, the project, the user, view rights on the test
        /// plan root, the item context and the template file. Each failure returns its own result,
        /// and the delegate runs only when all succeed. Unlike the JSON endpoints, a failed root
        /// check here returns HttpForbiddenResult.
        /// </summary>
        private IActionResult DoHtmlTemplateReportCall(string itemKind, int itemId, string templateFileName, Func<ProjectData, UserData, DBObjectBase, HtmlTemplateReportFile, IActionResult> resultFactory)
        {
            return DoCallExceptionWrapped(() =>
            {
                ProjectData project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                UserData user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                RootNodeTreeController rootNodeController = new RootNodeTreeController(project, user);
                if (!rootNodeController.CanViewTestPlanRoot())
                {
                    return HttpForbiddenResult();
                }

                // Null means the item was not found or may not be viewed, and gives 404.
                PerformedTestsHtmlTemplateReportContext context = CreateHtmlTemplateReportContext(project, user, itemKind, itemId);
                if (context == null)
                {
                    return NotFound();
                }

                // The template file is looked up by the context's report kind and the requested
                // name. An unknown file gives 404.
                HtmlTemplateReportFile report = HtmlTemplateReportFileProvider.Resolve(project, context.ReportKind, context.ReportKind, templateFileName);
                if (report == null)
                {
                    return NotFound();
                }

                return resultFactory(project, user, context.ScopeObject, report);
            });
        }

        /// <summary>
        /// Maps itemKind, compared case-insensitively, to a scope object and a report kind.
        /// "container" maps to testcontainer, "plan" to testplan, "template" to testtemplate and
        /// "environment" to testenvironment. A missing or unviewable item gives null.
        /// </summary>
        private static PerformedTestsHtmlTemplateReportContext CreateHtmlTemplateReportContext(ProjectData project, UserData user, string itemKind, int itemId)
        {
            if (string.Equals(itemKind, "container", StringComparison.OrdinalIgnoreCase))
            {
                TestContainer container = project.TestContainerManager.GetTestContainerByID(itemId);
                return DBObjectBase.IsNullOrEmpty(container) || !CanViewTestContainer(project, user, container)
                    ? null
                    : new PerformedTestsHtmlTemplateReportContext(container, "testcontainer");
            }

            if (string.Equals(itemKind, "plan", StringComparison.OrdinalIgnoreCase))
            {
                TestPlanData plan = project.TestPlanManager.GetTestPlanByID(itemId);
                return DBObjectBase.IsNullOrEmpty(plan) || !CanViewTestPlan(project, user, plan)
                    ? null
                    : new PerformedTestsHtmlTemplateReportContext(plan, "testplan");
            }

            if (string.Equals(itemKind, "template", StringComparison.OrdinalIgnoreCase))
            {
                // Templates are loaded through TestPlanManager like plans, but are checked with
                // CanViewTestTemplate and reported as testtemplate.
                TestPlanData template = project.TestPlanManager.GetTestPlanByID(itemId);
                return DBObjectBase.IsNullOrEmpty(template) || !CanViewTestTemplate(project, user, template)
                    ? null
                    : new PerformedTestsHtmlTemplateReportContext(template, "testtemplate");
            }

            if (string.Equals(itemKind, "environment", StringComparison.OrdinalIgnoreCase))
            {
                TestEnvironmentData environment = project.TestEnvironmentManager.GetTestEnvironmentByID(itemId);
                return DBObjectBase.IsNullOrEmpty(environment) || !CanViewTestEnvironment(project, user, environment)
                    ? null
                    : new PerformedTestsHtmlTemplateReportContext(environment, "testenvironment");
            }

            // Every other kind is passed on. Its result, null included, is handled the same way by
            // DoHtmlTemplateReportCall.
            return CreateRunOrPlannedItemHtmlTemplateReportContext(project, user, itemKind, itemId);
        }
    }
}
