/*
 * Serves test-library endpoints for a test unit, test case or test case variant: an XML export of
 * a unit's test cases, saving a test case's external-tool call, and rendering HTML-template
 * reports as a preview page, inline HTML, a download or an e-mail. Every public action runs inside
 * DoCallExceptionWrapped. Each one first resolves the current project and then the current user,
 * and returns an error result if either is missing before it checks view, export or edit rights.
 * The twelve report routes pass a fixed kind string ("testunit", "testcase" or "testcasevariant")
 * to four shared helpers, and all four go through DoTestLibraryHtmlTemplateReportCall. That method
 * builds a context or an early result, resolves the template file, and hands project, user, scope
 * object and template to a callback that produces the response. Rendering sets the host's inline
 * image converter base URL before the template runs and finalizes image URLs afterwards.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Ralvenor.VoyagerLibrary.Core.Tools;
using DevExpress.Spreadsheet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Search;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code.Http;
using ProjectTr = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology.ProjectTerminology;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public sealed partial class TestLibraryController : ProjectMvcBaseController
    {
        /// <summary>
        /// Exports a test unit's test cases as an XML file. Checks run in this order: project,
        /// user, unit existence, view right, then import/export right. A missing unit returns a
        /// JSON error, while failed rights return the forbidden result. The optional columns query
        /// is passed to GenerateTestLibraryExportDataTable together with a null third argument and
        /// the Xml mode.
        /// </summary>
        [HttpGet("unit/{id:int}/export/xml")]
        [Produces("application/xml")]
        public IActionResult UnitExportXml(
            [FromRoute] int id,
            [FromQuery] string[] columns = null)
        {
            return DoCallExceptionWrapped(() =>
            {
                Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                TestUnit testUnit = project.TestUnitManager.GetTestUnitByID(id);
                if (testUnit == null)
                {
                    return JsonError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE);
                }

                if (!new TestUnitTreeController(project, user).CanViewTestUnit(testUnit))
                {
                    return HttpForbiddenResult();
                }

                if (!new TestUnitUserActionsController(project, user).CanImportExport(testUnit))
                {
                    return HttpForbiddenResult();
                }

                DataTable dataTable = GenerateTestLibraryExportDataTable(
                    project,
                    testUnit,
                    null,
                    columns,
                    TestLibraryUniversalExportMode.Xml);

                // The middle part of the file name is the localized "test cases" text, lowercased
                // in the current UI culture with spaces replaced by hyphens, so "Test Cases"
                // becomes "test-cases". The leading part is the unit's TitleIntelligent, read
                // through the ITitle interface.
                string fileName = MakeLocalizedDownloadFileName(
                    ((ITitle)testUnit).TitleIntelligent,
                    WebUiRes.UiTestCases_C69B7AD7.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"),
                    "xml");

                // CreateTestLibraryExportXml turns the data table into the response body, which is
                // sent with the controller's XML export content type.
                return File(CreateTestLibraryExportXml(dataTable), TestLibraryXmlExportContentType, fileName);
            });
        }

        /// <summary>
        /// Creates or updates the external-tool call attached to a test case from a JSON body.
        /// Checks run in this order: project, user, request sanity, test case lookup, view right,
        /// CanEditBasics, then the project setting and the quick-test flag. A null request and a
        /// non-positive id both produce the same "not found" message as a missing case.
        /// </summary>
        [HttpPost("case/external-tool/save")]
        [Produces("application/json")]
        public IActionResult SaveExternalTool([FromBody] TestLibraryExternalToolSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (request == null || request.TestCaseId <= 0)
                {
                    return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                }

                TestCase testCase = project.TestCaseManager.GetTestCaseByID(request.TestCaseId);
                if (testCase == null)
                {
                    return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                }

                if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase))
                {
                    return JsonForbidden();
                }

                if (!CanEditBasics(project, user, testCase))
                {
                    return JsonForbidden();
                }

                // An external tool can only be attached when the project setting allows tool calls
                // during test runs and the case is not a quick test.
                if (!project.Settings.EnableExternalToolCallingDuringTestRuns || testCase.IsQuick)
                {
                    return JsonError(WebUiRes.UiExternalToolsAreNotEnabledForThisTest_0C722B2D);
                }

                var manager = new ExternalToolCallManager(project);
                ExternalToolCall externalToolCall = manager.GetExternalToolCallByTestCase(testCase);
                // A null startup code becomes empty and surrounding whitespace is trimmed, so "
                // run.bat " is stored as "run.bat". Whitespace-only input ends up empty and is
                // rejected further down.
                string startupCode = (request.StartupCode ?? string.Empty).Trim();
                // A template id of zero or less means no template. A positive id must resolve,
                // otherwise the request fails before anything is changed or stored.
                CannedExternalToolCall cannedExternalToolCall = request.CannedExternalToolCallId > 0
                    ? manager.GetCannedExternalToolCall(request.CannedExternalToolCallId)
                    : null;

                if (request.CannedExternalToolCallId > 0 && cannedExternalToolCall == null)
                {
                    return JsonError(WebUiRes.UiTheSelectedExternalToolTemplateWasNotFound_EDBFBD53);
                }

                if (string.IsNullOrWhiteSpace(startupCode))
                {
                    return JsonError(WebUiRes.UiTheStartupCodeIsRequired_Manual);
                }

                // When the case has no call yet, a new one is created and filled in, so this
                // endpoint handles both insert and update.
                if (externalToolCall == null)
                {
                    externalToolCall = manager.CreateNewExternalToolCall();
                }

                externalToolCall.TestCase = testCase;
                externalToolCall.CannedExternalToolCall = cannedExternalToolCall;
                externalToolCall.StartupCode = startupCode;
                externalToolCall.ScriptIsCancellable = request.ScriptIsCancellable;
                // Kill-on-cancel is kept only when the script is cancellable, so cancellable false
                // with kill true stores false.
                externalToolCall.KillExternalProgramOnCancel = request.ScriptIsCancellable && request.KillExternalProgramOnCancel;
                // Edited is computed after the fields above are assigned, so the comparison sees
                // the new values rather than the previously stored ones.
                externalToolCall.Edited = IsExternalToolCallEdited(externalToolCall, cannedExternalToolCall);
                externalToolCall.Store();

                // The response echoes values read back from the stored object, not from the
                // request, so the client receives the trimmed startup code and the adjusted kill
                // flag.
                return Json(new
                {
                    success = true,
                    cannedExternalToolCallId = externalToolCall.CannedExternalToolCallID,
                    startupCode = externalToolCall.StartupCode ?? string.Empty,
                    scriptIsCancellable = externalToolCall.ScriptIsCancellable,
                    killExternalProgramOnCancel = externalToolCall.KillExternalProgramOnCancel
                });
            });
        }

        /// <summary>
        /// Reports whether a call differs from the template it was based on. With no template the
        /// call always counts as edited. Otherwise startup code and finished code are each compared
        /// ordinally (case-sensitive) after turning null into empty and trimming, and the two
        /// cancel flags are compared directly; any difference means edited. For example, template
        /// "run.bat" against call "run.bat " is not edited, but "Run.bat" is.
        /// </summary>
        private static bool IsExternalToolCallEdited(ExternalToolCall externalToolCall, CannedExternalToolCall cannedExternalToolCall)
        {
            if (cannedExternalToolCall == null)
            {
                return true;
            }

            return !string.Equals((cannedExternalToolCall.StartupCode ?? string.Empty).Trim(), (externalToolCall.StartupCode ?? string.Empty).Trim(), StringComparison.Ordinal)
                || !string.Equals((cannedExternalToolCall.FinishedCode ?? string.Empty).Trim(), (externalToolCall.FinishedCode ?? string.Empty).Trim(), StringComparison.Ordinal)
                || cannedExternalToolCall.ScriptIsCancellable != externalToolCall.ScriptIsCancellable
                || cannedExternalToolCall.KillExternalProgramOnCancel != externalToolCall.KillExternalProgramOnCancel;
        }

        /// <summary>
        /// The unit, case and variant report routes each forward to one of four shared helpers and
        /// differ only in the kind string. That string selects both the context builder and the
        /// template lookup.
        /// </summary>
        [HttpGet("unit/{id:int}/report/html-template/preview")]
        public IActionResult UnitHtmlTemplateReportPreview([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return PreviewTestLibraryHtmlTemplateReport("testunit", id, templateFileName);
        }

        [HttpGet("unit/{id:int}/report/html-template/content")]
        [Produces("text/html")]
        public IActionResult UnitHtmlTemplateReportContent([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return TestLibraryHtmlTemplateReportContent("testunit", id, templateFileName);
        }

        [HttpGet("unit/{id:int}/report/html-template/download")]
        [Produces("text/html")]
        public IActionResult UnitHtmlTemplateReportDownload([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return DownloadTestLibraryHtmlTemplateReport("testunit", id, templateFileName);
        }

        [HttpPost("unit/{id:int}/report/html-template/email")]
        [Produces("application/json")]
        public IActionResult UnitHtmlTemplateReportEmail([FromRoute] int id, [FromQuery] string templateFileName, [FromBody] ReportsHtmlTemplateEmailRequest request)
        {
            return EmailTestLibraryHtmlTemplateReport("testunit", id, templateFileName, request);
        }

        [HttpGet("case/{id:int}/report/html-template/preview")]
        public IActionResult CaseHtmlTemplateReportPreview([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return PreviewTestLibraryHtmlTemplateReport("testcase", id, templateFileName);
        }

        [HttpGet("case/{id:int}/report/html-template/content")]
        [Produces("text/html")]
        public IActionResult CaseHtmlTemplateReportContent([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return TestLibraryHtmlTemplateReportContent("testcase", id, templateFileName);
        }

        [HttpGet("case/{id:int}/report/html-template/download")]
        [Produces("text/html")]
        public IActionResult CaseHtmlTemplateReportDownload([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return DownloadTestLibraryHtmlTemplateReport("testcase", id, templateFileName);
        }

        [HttpPost("case/{id:int}/report/html-template/email")]
        [Produces("application/json")]
        public IActionResult CaseHtmlTemplateReportEmail([FromRoute] int id, [FromQuery] string templateFileName, [FromBody] ReportsHtmlTemplateEmailRequest request)
        {
            return EmailTestLibraryHtmlTemplateReport("testcase", id, templateFileName, request);
        }

        [HttpGet("case-variant/{id:int}/report/html-template/preview")]
        public IActionResult CaseVariantHtmlTemplateReportPreview([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return PreviewTestLibraryHtmlTemplateReport("testcasevariant", id, templateFileName);
        }

        [HttpGet("case-variant/{id:int}/report/html-template/content")]
        [Produces("text/html")]
        public IActionResult CaseVariantHtmlTemplateReportContent([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return TestLibraryHtmlTemplateReportContent("testcasevariant", id, templateFileName);
        }

        [HttpGet("case-variant/{id:int}/report/html-template/download")]
        [Produces("text/html")]
        public IActionResult CaseVariantHtmlTemplateReportDownload([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return DownloadTestLibraryHtmlTemplateReport("testcasevariant", id, templateFileName);
        }

        [HttpPost("case-variant/{id:int}/report/html-template/email")]
        [Produces("application/json")]
        public IActionResult CaseVariantHtmlTemplateReportEmail([FromRoute] int id, [FromQuery] string templateFileName, [FromBody] ReportsHtmlTemplateEmailRequest request)
        {
            return EmailTestLibraryHtmlTemplateReport("testcasevariant", id, templateFileName, request);
        }

        /// <summary>
        /// Builds the preview page model with a link back to the test library and URLs for content,
        /// download, pdf and email for the same scope object and template. The email URL is empty
        /// when the user may not send report mail.
        /// </summary>
        private IActionResult PreviewTestLibraryHtmlTemplateReport(string reportKind, int id, string templateFileName)
        {
            return DoTestLibraryHtmlTemplateReportCall(reportKind, id, templateFileName, (project, user, scopeObject, report) =>
            {
                return View("~/Areas/Project/Views/Reports/HtmlTemplatePreview.cshtml", new ReportsHtmlTemplatePreviewViewModel
                {
                    ProjectName = project.Name,
                    TemplateTitle = report.Title,
                    TemplateFileName = report.TemplateFileName,
                    BackText = ProjectTr.Create(project).TestLibrary,
                    BackUrl = CreateTestLibraryHtmlTemplateBackUrl(reportKind, scopeObject),
                    ContentUrl = CreateTestLibraryHtmlTemplateUrl(reportKind, scopeObject, "content", report.TemplateFileName),
                    DownloadUrl = CreateTestLibraryHtmlTemplateUrl(reportKind, scopeObject, "download", report.TemplateFileName),
                    PdfUrl = CreateTestLibraryHtmlTemplateUrl(reportKind, scopeObject, "pdf", report.TemplateFileName),
                    EmailUrl = HtmlTemplateReportEmailHelper.CanSendReportMail(project, user) ? CreateTestLibraryHtmlTemplateUrl(reportKind, scopeObject, "email", report.TemplateFileName) : string.Empty
                });
            });
        }

        /// <summary>
        /// Returns the rendered HTML inline with a UTF-8 content type. The preview model points its
        /// ContentUrl at this route.
        /// </summary>
        private IActionResult TestLibraryHtmlTemplateReportContent(string reportKind, int id, string templateFileName)
        {
            return DoTestLibraryHtmlTemplateReportCall(reportKind, id, templateFileName, (project, user, scopeObject, report) =>
            {
                return Content(RenderTestLibraryHtmlTemplateReport(project, user, scopeObject, report), "text/html; charset=utf-8");
            });
        }

        /// <summary>
        /// Renders the same HTML as the content route but returns it as a file;
        /// HtmlTemplateReportDownloadHelper supplies the bytes and the file name.
        /// </summary>
        private IActionResult DownloadTestLibraryHtmlTemplateReport(string reportKind, int id, string templateFileName)
        {
            return DoTestLibraryHtmlTemplateReportCall(reportKind, id, templateFileName, (project, user, scopeObject, report) =>
            {
                string html = RenderTestLibraryHtmlTemplateReport(project, user, scopeObject, report);
                return File(
                    HtmlTemplateReportDownloadHelper.CreateContent(html),
                    "text/html; charset=utf-8",
                    HtmlTemplateReportDownloadHelper.CreateFileName(project, report));
            });
        }

        /// <summary>
        /// The send permission is checked again here, separately from the preview page leaving the
        /// email URL empty. A failure returns a 403 carrying the helper's forbidden payload rather
        /// than the shared forbidden result. The report is rendered fresh and sent with the
        /// application's absolute root URL, and exceptions handed to the callback are logged as
        /// warnings.
        /// </summary>
        private IActionResult EmailTestLibraryHtmlTemplateReport(string reportKind, int id, string templateFileName, ReportsHtmlTemplateEmailRequest request)
        {
            return DoTestLibraryHtmlTemplateReportCall(reportKind, id, templateFileName, (project, user, scopeObject, report) =>
            {
                if (!HtmlTemplateReportEmailHelper.CanSendReportMail(project, user))
                {
                    return StatusCode(StatusCodes.Status403Forbidden, HtmlTemplateReportEmailHelper.CreateForbiddenResult());
                }

                return Json(HtmlTemplateReportEmailHelper.Send(
                    project,
                    scopeObject,
                    report,
                    request,
                    RenderTestLibraryHtmlTemplateReport(project, user, scopeObject, report),
                    HttpContext.ReplaceTildeAbsolute("~/"),
                    x => Logger.LogWarning(x, x.Message)));
            });
        }

        /// <summary>
        /// Shared pipeline for all report routes. The context carries either a result to return at
        /// once (missing project, user or object, missing rights, or an unknown kind) or the
        /// project, user and scope object. Next, the template is resolved from the kind and the
        /// requested file name, and a null template gives 404. The callback runs only after both
        /// steps succeed.
        /// </summary>
        private IActionResult DoTestLibraryHtmlTemplateReportCall(
            string reportKind,
            int id,
            string templateFileName,
            Func<Project, User, DBObjectBase, HtmlTemplateReportFile, IActionResult> resultFactory)
        {
            return DoCallExceptionWrapped(() =>
            {
                TestLibraryHtmlTemplateReportContext context = TryCreateTestLibraryHtmlTemplateReportContext(reportKind, id);
                if (context.Result != null)
                {
                    return context.Result;
                }

                HtmlTemplateReportFile report =
                    HtmlTemplateReportFileProvider.Resolve(
                        context.Project,
                        reportKind,
                        reportKind,
                        templateFileName);

                if (report == null)
                {
                    return NotFound();
                }

                return resultFactory(context.Project, context.User, context.ScopeObject, report);
            });
        }

        /// <summary>
        /// Renders a template for one scope object. If the host's inline image converter is a
        /// FastWebApiHostInlineImageUrlConverter, its ServerBaseUrl is set to this request's
        /// absolute root before rendering, and FinalizeInlineImageUrls runs on the output
        /// afterwards. With any other converter, or none, the raw HTML is returned. The converter
        /// belongs to the host, so the base URL assigned here stays set on it after the request
        /// ends.
        /// </summary>
        private string RenderTestLibraryHtmlTemplateReport(Project project, User user, DBObjectBase scopeObject, HtmlTemplateReportFile report)
        {
            RuntimeAppBaseHost runtimeAppBaseHost = project.Context.Host;

            FastWebApiHostInlineImageUrlConverter inlineImageUrlConverter = runtimeAppBaseHost.InlineImageUrlConverter as FastWebApiHostInlineImageUrlConverter;
            if (inlineImageUrlConverter != null)
            {
                inlineImageUrlConverter.ServerBaseUrl = HttpContext.ReplaceTildeAbsolute("~/");
            }

            // The scope provider receives a one-element collection holding the scope object. The
            // additional info provider receives the host's resources base folder and its
            // UsedUILanguage2 value.
            string html =
                SybeNix.DynamicScripting.Code.TemplateScripting.RenderInterpreter.QuickRender(
                    project,
                    user,
                    report.FilePath,
                    new MyRenderScopeContextProvider([scopeObject]),
                    new MyRenderAdditionalInfoProvider(
                        runtimeAppBaseHost.FolderStorageManager.ResourcesBaseFolder,
                        runtimeAppBaseHost.UsedUILanguage2));

            return inlineImageUrlConverter?.FinalizeInlineImageUrls(html) ?? html;
        }

        /// <summary>
        /// Resolves project and user, then dispatches on the kind string. An unrecognized kind
        /// yields 404 rather than an exception, although the routes in this controller pass only
        /// the three known kinds.
        /// </summary>
        private TestLibraryHtmlTemplateReportContext TryCreateTestLibraryHtmlTemplateReportContext(string reportKind, int id)
        {
            Project project = this.GetCurrentProject();
            if (project == null)
            {
                return new TestLibraryHtmlTemplateReportContext(ProjectNotFound());
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return new TestLibraryHtmlTemplateReportContext(UserNotFound());
            }

            return reportKind switch
            {
                "testunit" => TryCreateTestUnitHtmlTemplateReportContext(project, user, id),
                "testcase" => TryCreateTestCaseHtmlTemplateReportContext(project, user, id),
                "testcasevariant" => TryCreateTestCaseVariantHtmlTemplateReportContext(project, user, id),
                _ => new TestLibraryHtmlTemplateReportContext(NotFound())
            };
        }

        /// <summary>
        /// Returns null when the user may both view the unit and import/export it, and the
        /// forbidden result otherwise; callers treat null as permission granted. These are the same
        /// two checks UnitExportXml performs inline.
        /// </summary>
        private IActionResult CheckCanExportTestUnitHtmlTemplateReports(Project project, User user, TestUnit testUnit)
        {
            if (!new TestUnitTreeController(project, user).CanViewTestUnit(testUnit))
            {
                return HttpForbiddenResult();
            }

            if (!new TestUnitUserActionsController(project, user).CanImportExport(testUnit))
            {
                return HttpForbiddenResult();
            }

            return null;
        }

        /// <summary>
        /// Test case counterpart of the unit check: it requires the view right and the right to
        /// export test cases to Excel, and that right also gates HTML-template reports for cases.
        /// </summary>
        private IActionResult CheckCanExportTestCaseHtmlTemplateReports(Project project, User user, TestCase testCase)
        {
            if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase))
            {
                return HttpForbiddenResult();
            }

            if (!new TestCaseUserActionsController(project, user).CanExportTestCasesToExcel(testCase))
            {
                return HttpForbiddenResult();
            }

            return null;
        }

        /// <summary>
        /// A missing unit returns TestUnitNotFound for the id, and a unit the user may not export
        /// returns the forbidden result wrapped in a context. On success the unit becomes the scope
        /// object and the last constructor argument is null.
        /// </summary>
        private TestLibraryHtmlTemplateReportContext TryCreateTestUnitHtmlTemplateReportContext(Project project, User user, int id)
        {
            TestUnit testUnit = project.TestUnitManager.GetTestUnitByID(id);
            if (testUnit == null)
            {
                return new TestLibraryHtmlTemplateReportContext(TestUnitNotFound(id));
            }

            IActionResult result = CheckCanExportTestUnitHtmlTemplateReports(project, user, testUnit);
            if (result != null)
            {
                return new TestLibraryHtmlTemplateReportContext(result);
            }

            return new TestLibraryHtmlTemplateReportContext(
                project,
                user,
                testUnit,
                null);
        }
    }
}
