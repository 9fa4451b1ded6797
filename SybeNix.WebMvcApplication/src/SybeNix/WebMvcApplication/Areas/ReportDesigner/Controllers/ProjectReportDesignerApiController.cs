using DevExpress.AspNetCore.Reporting.ReportDesigner;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Controllers;

/// <summary>
/// Exposes the report designer endpoints to callers with a project session.
/// </summary>
[Authorize(Policy = "project")]
[TypeFilter(typeof(ProjectReportDesignerAuthorizationFilter))]
[IgnoreAntiforgeryToken]
public sealed class ProjectReportDesignerApiController : ReportDesignerController
{
    public ProjectReportDesignerApiController(IReportDesignerMvcControllerService controllerService)
        : base(controllerService)
    {
    }
}

/// <summary>
/// Exposes the Query Builder endpoints to callers with a project session.
/// </summary>
[Authorize(Policy = "project")]
[TypeFilter(typeof(ProjectReportDesignerAuthorizationFilter))]
[IgnoreAntiforgeryToken]
public sealed class ProjectReportQueryBuilderApiController : DevExpress.AspNetCore.Reporting.QueryBuilder.QueryBuilderController
{
    public ProjectReportQueryBuilderApiController(
        DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services.IQueryBuilderMvcControllerService controllerService)
        : base(controllerService)
    {
    }
}

/// <summary>
/// Exposes the report viewer endpoints to callers signed in to a project.
/// </summary>
[Authorize(Policy = "project")]
[TypeFilter(typeof(ProjectReportViewerAuthorizationFilter))]
[IgnoreAntiforgeryToken]
public sealed class ProjectReportViewerApiController : DevExpress.AspNetCore.Reporting.WebDocumentViewer.WebDocumentViewerController
{
    public ProjectReportViewerApiController(
        DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services.IWebDocumentViewerMvcControllerService controllerService)
        : base(controllerService)
    {
    }
}
/// <summary>
/// Rejects DevExpress API calls that do not have a project session.
/// </summary>
public sealed class ProjectReportDesignerAuthorizationFilter : IAuthorizationFilter
{
    /// <summary>
    /// Each API call passes the project policy first, then this filter, which forbids when the
    /// designer context has no required session.
    /// </summary>
    private readonly ProjectReportDesignerContext reportDesignerContext;

    public ProjectReportDesignerAuthorizationFilter(ProjectReportDesignerContext reportDesignerContext)
    {
        this.reportDesignerContext = reportDesignerContext;
    }

    public void OnAuthorization(AuthorizationFilterContext filterContext)
    {
        try
        {
            // The returned session is discarded; only the exception matters. Any exception other
            // than UnauthorizedAccessException is not caught here and propagates.
            reportDesignerContext.GetRequiredSession();
        }
        catch (UnauthorizedAccessException)
        {
            // Setting a result short-circuits the pipeline, so the DevExpress action never runs;
            // ForbidResult answers with the scheme's forbid response.
            filterContext.Result = new ForbidResult();
        }
    }
}

/// <summary>
/// Rejects report viewer API calls that do not have a project sign-in.
/// </summary>
public sealed class ProjectReportViewerAuthorizationFilter : IAuthorizationFilter
{
    /// <summary>
    /// Viewer calls use a looser check than the designer and query builder: a project sign-in is
    /// enough, with no designer session required.
    /// </summary>
    private readonly ProjectReportDesignerContext reportDesignerContext;

    public ProjectReportViewerAuthorizationFilter(ProjectReportDesignerContext reportDesignerContext)
    {
        this.reportDesignerContext = reportDesignerContext;
    }

    public void OnAuthorization(AuthorizationFilterContext filterContext)
    {
        try
        {
            // Only UnauthorizedAccessException is mapped to forbid; other failures propagate
            // unchanged.
            reportDesignerContext.RequireProjectSignIn();
        }
        catch (UnauthorizedAccessException)
        {
            filterContext.Result = new ForbidResult();
        }
    }
}
