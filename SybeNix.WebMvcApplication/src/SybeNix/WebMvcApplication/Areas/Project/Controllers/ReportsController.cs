/*
 * Serves the project reports page and its report and export endpoints. Index builds one view model
 * from app-setting area flags, project settings and the current user's rights. Requirement and
 * test library trees are exported as semicolon CSV or xlsx. Every HTML template endpoint goes
 * through DoHtmlTemplateReportCall, which finds project and user, maps the report kind to a
 * template folder, checks rights and resolves the file. It then lets a per-endpoint factory render
 * that file through RenderHtmlTemplateReport as a preview page, raw HTML, a download, a PDF or an
 * email. Runtime designer reports are listed and opened by token through
 * ProjectReportDesignerStorage.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;

using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Reporting;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Every action here needs the "project" authorization policy, sits under the route prefix
    /// project/reports in the Project area, and is tagged with the experimental area key "reports".
    /// </summary>
    [ExperimentalWebArea("reports")]
    [Authorize(Policy = "project")]
    [Route("project/reports")]
    [Area("Project")]
    public sealed class ReportsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Settings injected through the constructor; Index reads them for the experimental area
        /// checks, while the HTML template path passes the AppSettings member to
        /// CanOpenHtmlTemplateReports.
        /// </summary>
        private IAppSettings appSettings;

        public ReportsController(IAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }
        /// <summary>
        /// Report kind strings accepted in the reportKind query parameter and carried back in the
        /// template view models; each kind maps to exactly one folder in
        /// GetHtmlTemplateReportFolder, and the switches match them case-sensitively.
        /// </summary>
        internal const string ProjectHtmlTemplateReportKind = "project";
        internal const string TestLibraryRootHtmlTemplateReportKind = "test-library-root";
        internal const string PerformedTestsRootHtmlTemplateReportKind = "performed-tests-root";
        internal const string RequirementsRootHtmlTemplateReportKind = "requirements-root";
        internal const string ReviewWorkbookHtmlTemplateReportKind = "review-workbook";
        /// <summary>
        /// Folder names are only reached through GetHtmlTemplateReportFolder, so a kind added above
        /// also needs a folder here and a case in both switches.
        /// </summary>
        private const string ProjectHtmlTemplateReportFolder = "project";
        private const string TestLibraryRootHtmlTemplateReportFolder = "testunitroot";
        private const string PerformedTestsRootHtmlTemplateReportFolder = "testplanroot";
        private const string RequirementsRootHtmlTemplateReportFolder = "reqroot";
        private const string ReviewWorkbookHtmlTemplateReportFolder = "workbook";

        /// <summary>
        /// Builds the reports landing page; each flag decides whether a section or export shows,
        /// and each template list is filled only when its flag allows it.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index([FromServices] ProjectReportDesignerStorage reportStorage) =>
            DoCallExceptionWrapped(() =>
            {
                // The user is looked up through the project's UserManager, so the project check
                // has to come first.
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                var testUnitController = new TestUnitRootUserActionsController(project, user);
                var requirementController = new ReqRootUserActionsController(project, user);
                // The test library export right gates many entries: test library export, the
                // project and test-library-root template lists, and the review status, dependency,
                // bug tracker, requirement link and attachment reports.
                var canImportExportLibrary = testUnitController.CanExportTestCasesToExcel();
                var rootNode = new SybeNix.Runtime.Code.BusinessLogic.Base.RootNodeTreeController(project, user);
                var canViewPerformedTests = rootNode.CanViewTestPlanRoot();
                // Performed-tests entries need both the "performed-tests" experimental area and
                // the right to view the test plan root; the same rule is used again in
                // CanOpenHtmlTemplateReports.
                var canOpenPerformedTestsArea = CanOpenPerformedTestsArea(appSettings, canViewPerformedTests);
                // Packages need three things: the "packages" area, test containers enabled in the
                // project, and the test plan root view right.
                var canOpenPackages = ProjectExperimentalWebAreas.IsEnabled(appSettings, "packages")
                    && project.Settings.TestContainersEnabled
                    && canViewPerformedTests;
                var canOpenRequirements = ProjectExperimentalWebAreas.IsEnabled(appSettings, "requirements")
                    && project.Settings.RequirementsEnabled;
                var canOpenReviews = ProjectExperimentalWebAreas.IsEnabled(appSettings, "reviews")
                    && project.Settings.ReviewSettings.EnableReview;
                // The import/export right does not depend on the "requirements" experimental area,
                // so CanExportRequirements can be true while CanOpenRequirements is false.
                var canImportExportRequirements = project.Settings.RequirementsEnabled && requirementController.CanImportExport();
                // Terminology supplies the project's own names for areas and root categories, used
                // for titles here and in the runtime report list.
                var terminology = ProjectTerminology.Create(project);

                // Lists the view model does not need are set to empty arrays, never null. The bug
                // tracker report needs a non-null module with IsEnabled true, IsBugTrackerUsable
                // to pass and the library export right.
                var viewModel = new ReportsIndexViewModel
                {
                    ProjectName = project.Name,
                    CanOpenLibraryMaintenance = LibraryMaintenanceAccess.For(project, user).Any,
                    PerformedTestsAreaTitle = terminology.PlanningAndExecution,
                    TestLibraryAreaTitle = terminology.TestLibrary,
                    RequirementsAreaTitle = terminology.Requirements,
                    CanOpenUserReports = ProjectUsersController.CanViewProjectUsers(user),
                    CanOpenPerformedTests = canOpenPerformedTestsArea,
                    CanExportPerformedTestsTree = canOpenPerformedTestsArea,
                    CanExportPerformedTestsRootDashboard = canOpenPerformedTestsArea && PerformedTestsDashboardViewModelHelper.CanOpenRootDashboard(project, user),
                    CanExportPerformedTestsRootProgress = canOpenPerformedTestsArea,
                    CanExportPerformedTestsRootReportData = canOpenPerformedTestsArea,
                    CanOpenPackages = canOpenPackages,
                    CanExportPackagesRootDashboard = canOpenPackages && PerformedTestsDashboardViewModelHelper.CanOpenRootDashboard(project, user),
                    CanExportPackagesRootProgress = canOpenPackages,
                    CanExportPackagesRootReportData = canOpenPackages,
                    CanOpenReportSettings = ProjectReportSettingsController.CanViewProjectReportSettings(user),
                    RuntimeReports = reportStorage.GetRunnableRootItems(project, user)
                        .Select(x => new ReportsRuntimeReportViewModel
                        {
                            Token = x.Token,
                            Title = x.DisplayName,
                            Category = terminology.ResolveRootCategoryTitle(x.Category, project.Name),
                            IsProjectReport = x.IsProjectReport
                        })
                        .ToArray(),
                    LocalBridgeReportActionGroups = CreateLocalBridgeReportActionGroups(project, user, rootNode),
                    CanExportTestLibrary = canImportExportLibrary,
                    CanOpenProjectHtmlTemplateReports = canImportExportLibrary,
                    ProjectHtmlTemplateReports = canImportExportLibrary
                        ? CreateHtmlTemplateReports(project, ProjectHtmlTemplateReportKind)
                        : Array.Empty<ReportsHtmlTemplateReportViewModel>(),
                    CanOpenTestLibraryRootHtmlTemplateReports = canImportExportLibrary,
                    TestLibraryRootHtmlTemplateReports = canImportExportLibrary
                        ? CreateHtmlTemplateReports(project, TestLibraryRootHtmlTemplateReportKind)
                        : Array.Empty<ReportsHtmlTemplateReportViewModel>(),
                    CanOpenPerformedTestsRootHtmlTemplateReports = canOpenPerformedTestsArea,
                    PerformedTestsRootHtmlTemplateReports = canOpenPerformedTestsArea
                        ? CreateHtmlTemplateReports(project, PerformedTestsRootHtmlTemplateReportKind)
                        : Array.Empty<ReportsHtmlTemplateReportViewModel>(),
                    CanOpenRequirementsRootHtmlTemplateReports = canImportExportRequirements,
                    RequirementsRootHtmlTemplateReports = canImportExportRequirements
                        ? CreateHtmlTemplateReports(project, RequirementsRootHtmlTemplateReportKind)
                        : Array.Empty<ReportsHtmlTemplateReportViewModel>(),
                    CanOpenReviewWorkbookHtmlTemplateReports = canOpenReviews,
                    ReviewWorkbookHtmlTemplateReports = canOpenReviews
                        ? CreateHtmlTemplateReports(project, ReviewWorkbookHtmlTemplateReportKind)
                        : Array.Empty<ReportsHtmlTemplateReportViewModel>(),
                    CanOpenReviews = canOpenReviews,
                    CanCreateReviewStatusReport = project.Settings.ReviewSettings.EnableReview && canImportExportLibrary,
                    CanCreateDependencyReport = project.Settings.EnableTestCaseDependencies && canImportExportLibrary,
                    CanCreateBugTrackerReport = (project.Context.Host.BugTrackerModule is { IsEnabled: true } bugTrackerModule
                        && IsBugTrackerUsable(project, bugTrackerModule))
                        && canImportExportLibrary,
                    CanCreateRequirementLinkReport = project.Settings.RequirementsEnabled && canImportExportLibrary,
                    CanCreateAttachmentReport = canImportExportLibrary,
                    CanOpenRequirements = canOpenRequirements,
                    CanExportRequirements = canImportExportRequirements,
                    IsRequirementsEnabled = project.Settings.RequirementsEnabled
                };

                // The full view path is given, so the view is found whatever the action name is.
                return View("~/Areas/Project/Views/Reports/Index.cshtml", viewModel);
            });

        /// <summary>
        /// Builds one action group per root category the user may view. Project is always
        /// considered. Groups whose helper returns no actions are dropped, and the array order
        /// below is the display order. For example, a user who can view only the test unit root
        /// gets at most the Project and TestUnitRoot groups, and just one if Project yields no
        /// actions.
        /// </summary>
        internal static IReadOnlyList<LocalBridgeReportActionGroupViewModel> CreateLocalBridgeReportActionGroups(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            SybeNix.Runtime.Code.BusinessLogic.Base.RootNodeTreeController rootNode)
        {
            var terminology = ProjectTerminology.Create(project);
            var categories = new[]
            {
                (Category: "Project", Enabled: true),
                (Category: "TestUnitRoot", Enabled: rootNode.CanViewTestUnitRoot()),
                (Category: "TestPlanRoot", Enabled: rootNode.CanViewTestPlanRoot()),
                (Category: "ReqRoot", Enabled: rootNode.CanViewReqRoot()),
                (Category: "Workbook", Enabled: rootNode.CanViewWorkbook())
            };

            // Categories are filtered twice: first by view rights, before any actions are built,
            // then by whether any actions came back.
            return categories
                .Where(category => category.Enabled)
                .Select(category => new LocalBridgeReportActionGroupViewModel
                {
                    Category = category.Category,
                    Title = terminology.ResolveRootCategoryTitle(category.Category, project.Name),
                    Actions = LocalBridgeReportActionViewModelHelper.Create(project, user, category.Category, project)
                })
                .Where(group => group.Actions.Count > 0)
                .ToArray();
        }

        /// <summary>
        /// CSV export of the requirement tree; the xlsx variant below shares the same checks and
        /// columns.
        /// </summary>
        [HttpGet("requirements/export")]
        [Produces("text/csv")]
        [ReportExportPreview]
        public IActionResult ExportRequirements() => ExportRequirementsFile(false);

        [HttpGet("requirements/export/xlsx")]
        [Produces("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")]
        [ReportExportPreview]
        public IActionResult ExportRequirementsExcel() => ExportRequirementsFile(true);

        /// <summary>
        /// Checks run in this order: project exists, then requirements are enabled (404 before any
        /// user lookup), then the user exists, then the import/export right (403). Only then is the
        /// tree read.
        /// </summary>
        private IActionResult ExportRequirementsFile(bool excel) => DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();
            if (!project.Settings.RequirementsEnabled)
                return NotFound();

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
                return UserNotFound();

            var requirementController = new ReqRootUserActionsController(project, user);
            if (!requirementController.CanImportExport())
                return HttpForbiddenResult();

            // Rows follow the tree order returned by the helper; the Select stays lazy until the
            // CSV or workbook builder enumerates it.
            var tree = new RequirementTreeViewModelHelper(project, user).CreateTreeItems(false);
            var headers = new[] { "Id", "ParentId", "ItemId", "Type", "Title", "ReviewState" };
            // A root item's null ParentId is written as an empty cell, so each row has exactly six
            // values to match the headers.
            var rows = tree.Select(x => new object[] { x.Id, x.ParentId ?? string.Empty, x.ItemId, x.TypeCaption, x.Title, x.ReviewState });
            if (excel)
                return File(ReportTableWorkbook.Create(headers, rows), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "requirements.xlsx");

            // The charset in the content type matches the UTF-8 bytes and byte-order mark that
            // CreateCsv produces.
            return File(CreateCsv(headers, rows), "text/csv; charset=utf-8", "requirements.csv");
        });

        [HttpGet("test-library/export")]
        [Produces("text/csv")]
        [ReportExportPreview]
        public IActionResult ExportTestLibrary() => ExportTestLibraryFile(false);

        [HttpGet("test-library/export/xlsx")]
        [Produces("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")]
        [ReportExportPreview]
        public IActionResult ExportTestLibraryExcel() => ExportTestLibraryFile(true);

        /// <summary>
        /// Same flow as the requirement export, except there is no project-level enable check; only
        /// the test library export right decides access.
        /// </summary>
        private IActionResult ExportTestLibraryFile(bool excel) => DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
                return UserNotFound();

            var testUnitController = new TestUnitRootUserActionsController(project, user);
            if (!testUnitController.CanExportTestCasesToExcel())
                return HttpForbiddenResult();

            // Seven columns; VariantCount takes the display caption, not a number, so the CSV and
            // xlsx cells hold that text as is.
            var tree = new TestLibraryTreeViewModelHelper(project, user).CreateTreeItems(false, false);
            var headers = new[] { "Id", "ParentId", "ItemId", "Type", "Title", "VariantCount", "ReviewState" };
            var rows = tree.Select(x => new object[] { x.Id, x.ParentId ?? string.Empty, x.ItemId, x.TypeCaption, x.Title, x.VariantCountCaption, x.ReviewState });
            if (excel)
                return File(ReportTableWorkbook.Create(headers, rows), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "test-library.xlsx");

            return File(CreateCsv(headers, rows), "text/csv; charset=utf-8", "test-library.csv");
        });

        /// <summary>
        /// Writes a header line and one line per row, with fields joined by ';' and each field
        /// passed through EscapeCsvValue. Null values become empty fields. AppendLine uses
        /// Environment.NewLine as the row end. The UTF-8 byte-order mark goes in front of the
        /// encoded text. With no rows, the result is the mark plus the header line.
        /// </summary>
        private static byte[] CreateCsv(string[] headers, IEnumerable<object[]> rows)
        {
            var builder = new StringBuilder();
            builder.AppendLine(string.Join(';', headers.Select(EscapeCsvValue)));
            foreach (var row in rows)
                builder.AppendLine(string.Join(';', row.Select(value => EscapeCsvValue(value?.ToString()))));
            // GetPreamble gives the UTF-8 byte-order mark; it is copied first and the encoded
            // content after it into one array of exact size.
            var preamble = Encoding.UTF8.GetPreamble();
            var content = Encoding.UTF8.GetBytes(builder.ToString());
            var bytes = new byte[preamble.Length + content.Length];
            Buffer.BlockCopy(preamble, 0, bytes, 0, preamble.Length);
            Buffer.BlockCopy(content, 0, bytes, preamble.Length, content.Length);
            return bytes;
        }

        /// <summary>
        /// Quotes a field only when it contains a double quote, ';', CR or LF, and doubles any
        /// inner quotes. For example, a;b becomes "a;b" and say "hi" becomes "say ""hi""". A comma
        /// stays unquoted because ';' is the separator.
        /// </summary>
        private static string EscapeCsvValue(string? value)
        {
            var result = value ?? string.Empty;
            if (result.Contains('"') || result.Contains(';') || result.Contains('\r') || result.Contains('\n'))
                return "\"" + result.Replace("\"", "\"\"") + "\"";
            return result;
        }

        /// <summary>
        /// Returns true when the module's provider is not a ProjectPropertyGridProvider, including
        /// a null provider; only for that provider type does its IsUsable value decide.
        /// </summary>
        private static bool IsBugTrackerUsable(Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.BugTracker.BugTrackerModuleBase bugTrackerModule)
        {
            return bugTrackerModule.GetPropertyGridProvider(project) is not SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider provider
                || provider.IsUsable;
        }

        /// <summary>
        /// Shared by Index and CanOpenHtmlTemplateReports, so the listing and the direct template
        /// URLs use the same rule.
        /// </summary>
        private static bool CanOpenPerformedTestsArea(IAppSettings settings, bool canViewTestPlanRoot) =>
            ProjectExperimentalWebAreas.IsEnabled(settings, "performed-tests")
            && canViewTestPlanRoot;

        /// <summary>
        /// Shows a preview page whose content, download, PDF and email links reuse the resolved
        /// report's kind and file name, not the raw query values. An empty kind therefore shows up
        /// in the links as "project".
        /// </summary>
        [HttpGet("html-template/preview")]
        public IActionResult PreviewHtmlTemplate([FromQuery] string? reportKind, [FromQuery] string? templateFileName)
        {
            return DoHtmlTemplateReportCall(reportKind, templateFileName, (project, user, report) =>
            View("~/Areas/Project/Views/Reports/HtmlTemplatePreview.cshtml", new ReportsHtmlTemplatePreviewViewModel
            {
                ProjectName = project.Name,
                TemplateTitle = report.Title,
                TemplateFileName = report.TemplateFileName,
                ContentUrl = Url.Action(nameof(HtmlTemplateContent), "Reports", new { area = "Project", reportKind = report.ReportKind, templateFileName = report.TemplateFileName }) ?? string.Empty,
                DownloadUrl = Url.Action(nameof(DownloadHtmlTemplate), "Reports", new { area = "Project", reportKind = report.ReportKind, templateFileName = report.TemplateFileName }) ?? string.Empty,
                PdfUrl = Url.Action(nameof(DownloadHtmlTemplatePdf), "Reports", new { area = "Project", reportKind = report.ReportKind, templateFileName = report.TemplateFileName }) ?? string.Empty,
                EmailUrl = HtmlTemplateReportEmailHelper.CanSendReportMail(project, user)
                    ? Url.Action(nameof(EmailHtmlTemplate), "Reports", new { area = "Project", reportKind = report.ReportKind, templateFileName = report.TemplateFileName }) ?? string.Empty
                    : string.Empty
            }));
        }

        /// <summary>
        /// Returns the rendered template as an HTML string in the response body; the preview page
        /// points at it through ContentUrl.
        /// </summary>
        [HttpGet("html-template/content")]
        [Produces("text/html")]
        public IActionResult HtmlTemplateContent([FromQuery] string? reportKind, [FromQuery] string? templateFileName)
        {
            return DoHtmlTemplateReportCall(reportKind, templateFileName, (project, user, report) =>
                Content(RenderHtmlTemplateReport(project, user, report), "text/html; charset=utf-8"));
        }

        /// <summary>
        /// Same rendering as the content action, wrapped by the download helper and sent as a file
        /// with a name built from project and report.
        /// </summary>
        [HttpGet("html-template/download")]
        [Produces("text/html")]
        public IActionResult DownloadHtmlTemplate([FromQuery] string? reportKind, [FromQuery] string? templateFileName)
        {
            return DoHtmlTemplateReportCall(reportKind, templateFileName, (project, user, report) =>
            {
                var content = HtmlTemplateReportDownloadHelper.CreateContent(RenderHtmlTemplateReport(project, user, report));
                var fileName = HtmlTemplateReportDownloadHelper.CreateFileName(project, report);
                return File(content, "text/html; charset=utf-8", fileName);
            });
        }

        /// <summary>
        /// The application root as an absolute URL is passed with the rendered HTML to the PDF
        /// helper, alongside project and report.
        /// </summary>
        [HttpGet("html-template/pdf")]
        [Produces("application/pdf")]
        public IActionResult DownloadHtmlTemplatePdf([FromQuery] string? reportKind, [FromQuery] string? templateFileName)
        {
            return DoHtmlTemplateReportCall(reportKind, templateFileName, (project, user, report) =>
            {
                var content = HtmlTemplateReportPdfHelper.CreateContent(project, report, RenderHtmlTemplateReport(project, user, report), HttpContext.ReplaceTildeAbsolute("~/"));
                var fileName = HtmlTemplateReportPdfHelper.CreateFileName(project, report);
                return File(content, "application/pdf", fileName);
            });
        }

        /// <summary>
        /// Takes the recipient data from the JSON body. The mail right is checked again here,
        /// because hiding the link in the preview does not stop a direct POST.
        /// </summary>
        [HttpPost("html-template/email")]
        [Produces("application/json")]
        public IActionResult EmailHtmlTemplate(
            [FromQuery] string? reportKind,
            [FromQuery] string? templateFileName,
            [FromBody] ReportsHtmlTemplateEmailRequest? request)
        {
            return DoHtmlTemplateReportCall(reportKind, templateFileName, (project, user, report) =>
            {
                if (!HtmlTemplateReportEmailHelper.CanSendReportMail(project, user))
                    return StatusCode(StatusCodes.Status403Forbidden, HtmlTemplateReportEmailHelper.CreateForbiddenResult());

                // The delegate passed last logs exceptions from the send as warnings.
                return Json(HtmlTemplateReportEmailHelper.Send(
                    project,
                    project,
                    report,
                    request,
                    RenderHtmlTemplateReport(project, user, report),
                    HttpContext.ReplaceTildeAbsolute("~/"),
                    ex => Logger.LogWarning(ex, ex.Message)));
            });
        }

        /// <summary>
        /// Shared front end for every template action, wrapped in DoCallExceptionWrapped. An empty
        /// kind becomes "project"; an unknown kind gets 404 before any rights check; a missing
        /// right gets 403; a file that does not resolve gets 404. For example, reportKind empty and
        /// templateFileName a.html needs the test library export right and looks in the "project"
        /// folder.
        /// </summary>
        private IActionResult DoHtmlTemplateReportCall(
            string? reportKind,
            string? templateFileName,
            Func<Runtime.Code.BusinessLogic.Projects.Project, Runtime.Code.BusinessLogic.UserManagement.User, HtmlTemplateReportFile, IActionResult> resultFactory) =>
            DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                var normalizedReportKind = NormalizeHtmlTemplateReportKind(reportKind);
                if (GetHtmlTemplateReportFolder(normalizedReportKind) == null)
                    return NotFound();

                if (!CanOpenHtmlTemplateReports(AppSettings, project, user, normalizedReportKind))
                    return HttpForbiddenResult();

                // The factory runs only with a resolved report, so every endpoint lambda can
                // assume project, user and report are non-null.
                var report = ResolveHtmlTemplateReport(project, normalizedReportKind, templateFileName);
                return report == null
                    ? NotFound()
                    : resultFactory(project, user, report);
            });

        /// <summary>
        /// Renders a template file for the project and user. When the host's inline image converter
        /// is the FastWebApiHost type, its ServerBaseUrl is set to the application root before
        /// rendering and its URLs are finalized on the result after. With any other converter, the
        /// rendered text is returned unchanged.
        /// </summary>
        private string RenderHtmlTemplateReport(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            HtmlTemplateReportFile report)
        {
            var host = project.Context.Host;
            var inlineImageUrlConverter = host.InlineImageUrlConverter as Areas.Client.Code.BusinessLogic.Projects.Full.FastWebApiHostInlineImageUrlConverter;
            // The base URL is stored on the host's converter object, not passed per call, so it
            // must be set before QuickRender runs.
            if (inlineImageUrlConverter != null)
                inlineImageUrlConverter.ServerBaseUrl = HttpContext.ReplaceTildeAbsolute("~/");

            // The template is read from the resolved file path; the scope provider gets only this
            // project, and the info provider gets the host's resources folder and UI language.
            var content = SybeNix.DynamicScripting.Code.TemplateScripting.RenderInterpreter.QuickRender(
                project,
                user,
                report.FilePath,
                new Areas.Client.Code.BusinessLogic.MainHtmlRendering.MyRenderScopeContextProvider([project]),
                new Areas.Client.Code.BusinessLogic.MainHtmlRendering.MyRenderAdditionalInfoProvider(
                    host.FolderStorageManager.ResourcesBaseFolder,
                    host.UsedUILanguage2));
            return inlineImageUrlConverter?.FinalizeInlineImageUrls(content) ?? content;
        }

        /// <summary>
        /// Access rule per template kind. Project and test-library-root share the test library
        /// export right. Performed-tests uses the same rule as Index. Requirements needs the
        /// setting plus the import/export right. Review-workbook depends only on the "reviews" area
        /// and the project review setting, not on a user right. Any other kind is false.
        /// </summary>
        internal static bool CanOpenHtmlTemplateReports(
            IAppSettings settings,
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            string reportKind) => reportKind switch
        {
            ProjectHtmlTemplateReportKind or TestLibraryRootHtmlTemplateReportKind =>
                new TestUnitRootUserActionsController(project, user).CanExportTestCasesToExcel(),
            PerformedTestsRootHtmlTemplateReportKind =>
                CanOpenPerformedTestsArea(settings, new SybeNix.Runtime.Code.BusinessLogic.Base.RootNodeTreeController(project, user).CanViewTestPlanRoot()),
            RequirementsRootHtmlTemplateReportKind =>
                project.Settings.RequirementsEnabled
                && new ReqRootUserActionsController(project, user).CanImportExport(),
            ReviewWorkbookHtmlTemplateReportKind =>
                ProjectExperimentalWebAreas.IsEnabled(settings, "reviews")
                && project.Settings.ReviewSettings.EnableReview,
            _ => false
        };

        /// <summary>
        /// Lists the templates of one kind for the index page; an unknown kind yields an empty
        /// array because it has no folder.
        /// </summary>
        internal static IReadOnlyList<ReportsHtmlTemplateReportViewModel> CreateHtmlTemplateReports(
            Runtime.Code.BusinessLogic.Projects.Project project,
            string reportKind)
        {
            return GetHtmlTemplateReportFiles(project, reportKind)
                .Select(report => new ReportsHtmlTemplateReportViewModel
                {
                    ReportKind = report.ReportKind,
                    TemplateFileName = report.TemplateFileName,
                    Title = report.Title
                })
                .ToArray();
        }

        /// <summary>
        /// Returns null when the kind has no folder; otherwise the file provider resolves the file
        /// name inside that folder, and its null result, if any, reaches the caller unchanged.
        /// </summary>
        private static HtmlTemplateReportFile? ResolveHtmlTemplateReport(
            Runtime.Code.BusinessLogic.Projects.Project project,
            string? reportKind,
            string? templateFileName)
        {
            var normalizedReportKind = NormalizeHtmlTemplateReportKind(reportKind);
            var folderName = GetHtmlTemplateReportFolder(normalizedReportKind);
            return folderName == null
                ? null
                : HtmlTemplateReportFileProvider.Resolve(project, normalizedReportKind, folderName, templateFileName);
        }

        /// <summary>
        /// Empty for unknown kinds, so callers never hit the provider without a folder name.
        /// </summary>
        private static IReadOnlyList<HtmlTemplateReportFile> GetHtmlTemplateReportFiles(
            Runtime.Code.BusinessLogic.Projects.Project project,
            string reportKind)
        {
            var folderName = GetHtmlTemplateReportFolder(reportKind);
            return folderName == null
                ? Array.Empty<HtmlTemplateReportFile>()
                : HtmlTemplateReportFileProvider.GetFiles(project, reportKind, folderName);
        }

        /// <summary>
        /// Case-sensitive mapping: "Project" or "project " matches no case and returns null, which
        /// the callers turn into 404 or an empty list.
        /// </summary>
        private static string? GetHtmlTemplateReportFolder(string? reportKind) => reportKind switch
        {
            ProjectHtmlTemplateReportKind => ProjectHtmlTemplateReportFolder,
            TestLibraryRootHtmlTemplateReportKind => TestLibraryRootHtmlTemplateReportFolder,
            PerformedTestsRootHtmlTemplateReportKind => PerformedTestsRootHtmlTemplateReportFolder,
            RequirementsRootHtmlTemplateReportKind => RequirementsRootHtmlTemplateReportFolder,
            ReviewWorkbookHtmlTemplateReportKind => ReviewWorkbookHtmlTemplateReportFolder,
            _ => null
        };

        /// <summary>
        /// Only null, empty or whitespace-only input falls back to "project"; any other value is
        /// kept exactly, with no trimming or case change, so " reqroot" stays unknown.
        /// </summary>
        private static string NormalizeHtmlTemplateReportKind(string? reportKind) =>
            string.IsNullOrWhiteSpace(reportKind)
                ? ProjectHtmlTemplateReportKind
                : reportKind;

        /// <summary>
        /// Opens a runtime report by its token. The token is looked up only among items the storage
        /// lists as runnable for this user, with an exact ordinal match, so a missing, changed or
        /// unlisted token gets 404.
        /// </summary>
        [HttpGet("viewer")]
        public IActionResult ViewRuntimeReport([FromQuery] string? report, [FromServices] ProjectReportDesignerStorage reportStorage) =>
            DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                var reportItem = reportStorage.GetRunnableRootItems(project, user)
                    .FirstOrDefault(x => string.Equals(x.Token, report, StringComparison.Ordinal));
                if (reportItem == null)
                    return NotFound();

                // The report is created from the stored item's token with the application root as
                // an absolute base URL, and its display name and resolved category go to the
                // viewer page.
                var xtraReport = reportStorage.CreateRunnableRootReport(project, user, reportItem.Token, HttpContext.ReplaceTildeAbsolute("~/"));
                var terminology = ProjectTerminology.Create(project);
                return View("~/Areas/Project/Views/Reports/RuntimeViewer.cshtml", new ReportsRuntimeViewerViewModel
                {
                    ProjectName = project.Name,
                    Title = reportItem.DisplayName,
                    Category = terminology.ResolveRootCategoryTitle(reportItem.Category, project.Name),
                    IsProjectReport = reportItem.IsProjectReport,
                    Report = xtraReport
                });
            });
    }
}
