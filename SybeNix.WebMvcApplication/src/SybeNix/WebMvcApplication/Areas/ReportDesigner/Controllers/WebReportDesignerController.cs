/*
 * The main part of the report designer controller, routed under "project/report-designer" and
 * guarded by the "project" policy; it lists reports, opens the DevExpress web designer, and
 * creates or copies reports. Each page action resolves the current project and user and checks
 * CanDesignReports inline, returning a specific result for each failure before it touches storage.
 * Edit builds a DataSet for the project from the stored raw data, binds it to a runtime report
 * built from the same data, and produces the designer model, with custom SQL turned off. Standard
 * reports are never opened for editing; the user is sent back to the list with a hint to copy them
 * first.
 */
using System.Linq;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.ReportDesigner.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NToastNotify;
using UiRes = SybeNix.WebMvcApplication.Localization.WebUiRes;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.ViewModels;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Controllers;

[Area("ReportDesigner")]
[Route("project/report-designer")]
[Authorize(Policy = "project")]
public sealed partial class WebReportDesignerController : ProjectMvcBaseController
{
    /// <summary>
    /// Makes one GetVersionCount call per report to fill the version column of the list.
    /// </summary>
    [HttpGet("")]
    public IActionResult Index([FromServices] ProjectReportDesignerStorage storage)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (!ProjectReportDesignerContext.CanDesignReports(project, user)) return HttpForbiddenResult();

            return View("~/Areas/ReportDesigner/Views/WebReportDesigner/Index.cshtml", new ReportDesignerIndexViewModel
            {
                ProjectName = project.Name,
                Categories = storage.GetCategories(),
                Reports = storage.GetItems().Select(item => CreateListItem(item, storage.GetVersionCount(item.Token))).ToArray()
            });
        });
    }

    [HttpGet("edit")]
    public IActionResult Edit(
        [FromQuery] string? report,
        [FromServices] ProjectReportDesignerStorage storage,
        [FromServices] IReportDesignerModelBuilder modelBuilder)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (!ProjectReportDesignerContext.CanDesignReports(project, user)) return HttpForbiddenResult();

            var item = storage.GetRequiredItem(report ?? string.Empty);
            // Standard reports are read-only here: the user gets an info toast suggesting a
            // project copy and goes back to the list.
            if (!item.IsProjectReport)
            {
                ToastNotification.Info(UiRes.UiReadOnlyStandardReport_Manual + ". " + UiRes.UiCopyAsProjectReport_Manual + ".");
                return RedirectToAction(nameof(Index));
            }

            // The same raw bytes produce both the DataSet for the current project and the runtime
            // report.
            var rawData = storage.GetRawData(item.Token);
            var dataSet = ProjectReportDesignerDefinition.CreateDataSet(rawData, project);
            // The runtime report is disposed when the lambda returns; BuildModel has already run
            // by then.
            using var runtimeReport = ProjectReportDesignerDefinition.CreateRuntimeReport(rawData);
            // Selects, by name, the data serializer that the DevExpress designer uses for this
            // report's data source.
            runtimeReport.Extensions["DataSerializationExtension"] = "SybeNixProjectReportDataSet";
            // With no tables, the report gets no data source and the designer gets no data source
            // entry below.
            if (dataSet.Tables.Count > 0)
            {
                runtimeReport.DataSource = dataSet;
            }

            // A single document without MDI tabs, classic Bindings data binding, and custom SQL
            // turned off, so the designer works only with the supplied DataSet.
            var modelBuilderWithDataSource = modelBuilder
                .Report(runtimeReport)
                .AllowMDI(false)
                .DataBindingMode(DataBindingMode.Bindings)
                .IsCustomSqlDisabled(true);
            if (dataSet.Tables.Count > 0)
            {
                modelBuilderWithDataSource
                    .DataSources(dataSources => dataSources.Add("SybeNix Management", dataSet));
            }

            var designerModel = modelBuilderWithDataSource.BuildModel();
            // Setting ReportUrl to the token makes the designer's later requests name the report
            // by this token.
            designerModel.ReportUrl = item.Token;

            return View(
                "~/Areas/ReportDesigner/Views/WebReportDesigner/Edit.cshtml",
                new ReportDesignerEditViewModel
                {
                    Report = item.Token,
                    ProjectName = project.Name,
                    ReportName = item.DisplayName,
                    Category = item.Category,
                    IsProjectReport = item.IsProjectReport,
                    VersionCount = storage.GetVersionCount(item.Token),
                    DesignerModel = designerModel
                });
        });
    }

    [HttpPost("create")]
    [ValidateAntiForgeryToken]
    public IActionResult Create(
        [FromForm] string? category,
        [FromForm] string? name,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (!ProjectReportDesignerContext.CanDesignReports(project, user)) return HttpForbiddenResult();

            // A null category becomes an empty string, while the name is passed as posted,
            // possibly null; the editor then opens for the new token.
            var token = storage.CreateReport(category ?? string.Empty, name);
            return RedirectToAction(nameof(Edit), new { report = token });
        });
    }

    [HttpPost("copy")]
    [ValidateAntiForgeryToken]
    public IActionResult Copy(
        [FromForm] string? report,
        [FromServices] ProjectReportDesignerStorage storage)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (!ProjectReportDesignerContext.CanDesignReports(project, user)) return HttpForbiddenResult();

            // Copies the given report, such as a standard report, into the project and opens the
            // editor for the copy's token.
            var token = storage.CopyToProject(report ?? string.Empty);
            return RedirectToAction(nameof(Edit), new { report = token });
        });
    }

    /// <summary>
    /// The version count is passed in because it comes from a separate storage call rather than
    /// from the item.
    /// </summary>
    private static ReportDesignerListItemViewModel CreateListItem(
        ProjectReportDesignerItem item,
        int versionCount)
    {
        return new ReportDesignerListItemViewModel
        {
            Token = item.Token,
            DisplayName = item.DisplayName,
            Category = item.Category,
            IsProjectReport = item.IsProjectReport,
            VersionCount = versionCount
        };
    }

    /// <summary>
    /// Forwards every injected service unchanged to ProjectMvcBaseController; this part of the
    /// class keeps no state of its own.
    /// </summary>
    public WebReportDesignerController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<WebReportDesignerController> logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature)
        : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger,
            toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
    }
}
