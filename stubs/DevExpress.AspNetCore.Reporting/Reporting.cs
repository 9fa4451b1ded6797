// Stand-in for the vendor's web reporting: the API controllers the web server derives from answer
// every call with 501 (no designer, query builder or viewer engine is rebuilt), the report storage
// base class the server fills in, and the designer model builder its pages call.
using DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.ReportDesigner;
using DevExpress.XtraReports.Web.ReportDesigner.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace DevExpress.AspNetCore
{
	public static class ReportingServiceCollectionExtensions
	{
		public static IServiceCollection AddDevExpressControls(this IServiceCollection services)
		{
			// All three controller interfaces resolve to one shared singleton with no members, and
			// these four registrations are all that is added, whereas the vendor's call registers
			// the services of its reporting engine.
			services.AddSingleton<IReportDesignerMvcControllerService, ReportingControllerService>();
			services.AddSingleton<IQueryBuilderMvcControllerService, ReportingControllerService>();
			services.AddSingleton<IWebDocumentViewerMvcControllerService, ReportingControllerService>();
			services.AddTransient<IReportDesignerModelBuilder, ReportDesignerModelBuilder>();
			return services;
		}
	}

	internal sealed class ReportingControllerService : IReportDesignerMvcControllerService, IQueryBuilderMvcControllerService, IWebDocumentViewerMvcControllerService;

	internal sealed class ReportDesignerModelBuilder : IReportDesignerModelBuilder
	{
		/// <summary>
		/// Each setting is ignored and BuildModel returns a model whose ReportUrl is empty, whereas
		/// the vendor's builder carries the report and these settings into the model it builds.
		/// </summary>
		public IReportDesignerModelBuilder Report(XtraReport report) => this;
		public IReportDesignerModelBuilder AllowMDI(bool allow) => this;
		public IReportDesignerModelBuilder DataBindingMode(DataBindingMode mode) => this;
		public IReportDesignerModelBuilder IsCustomSqlDisabled(bool disabled) => this;
		public IReportDesignerModelBuilder DataSources(Action<Dictionary<string, object>> configure) => this;
		public ReportDesignerModel BuildModel() => new();
	}

	// The answer of the stand-in API controllers to every call.
	public abstract class ReportingApiController : Controller
	{
		[AcceptVerbs("GET", "POST")]
		public IActionResult Invoke() => StatusCode(StatusCodes.Status501NotImplemented, new { error = "The web reporting engine is not part of this build." });
	}
}

namespace DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services
{
	public interface IReportDesignerMvcControllerService;
}

namespace DevExpress.AspNetCore.Reporting.ReportDesigner
{
	/// <summary>
	/// The injected service is never used here, whereas the vendor's controller hands each request
	/// to it.
	/// </summary>
	[Route("DXXRD")]
	public abstract class ReportDesignerController(IReportDesignerMvcControllerService controllerService) : DevExpress.AspNetCore.ReportingApiController;
}

namespace DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services
{
	public interface IQueryBuilderMvcControllerService;
}

namespace DevExpress.AspNetCore.Reporting.QueryBuilder
{
	[Route("DXXQB")]
	public abstract class QueryBuilderController(IQueryBuilderMvcControllerService controllerService) : DevExpress.AspNetCore.ReportingApiController;
}

namespace DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services
{
	public interface IWebDocumentViewerMvcControllerService;
}

namespace DevExpress.AspNetCore.Reporting.WebDocumentViewer
{
	[Route("DXXRDV")]
	public abstract class WebDocumentViewerController(IWebDocumentViewerMvcControllerService controllerService) : DevExpress.AspNetCore.ReportingApiController;
}

namespace DevExpress.XtraReports.UI
{
	public enum DataBindingMode { Bindings }
}

namespace DevExpress.XtraReports.Web.ReportDesigner
{
	public sealed class ReportDesignerModel
	{
		public string ReportUrl { get; set; } = string.Empty;
	}
}

namespace DevExpress.XtraReports.Web.ReportDesigner.Services
{
	public interface IReportDesignerModelBuilder
	{
		IReportDesignerModelBuilder Report(XtraReport report);
		IReportDesignerModelBuilder AllowMDI(bool allow);
		IReportDesignerModelBuilder DataBindingMode(DataBindingMode mode);
		IReportDesignerModelBuilder IsCustomSqlDisabled(bool disabled);
		IReportDesignerModelBuilder DataSources(Action<Dictionary<string, object>> configure);
		ReportDesignerModel BuildModel();
	}
}

namespace DevExpress.XtraReports.Web.Extensions
{
	// Where the designer reads and writes report layouts, addressed by URL.
	public abstract class ReportStorageWebExtension
	{
		public abstract bool CanSetData(string url);
		public abstract bool IsValidUrl(string url);
		public abstract byte[] GetData(string url);
		public abstract Dictionary<string, string> GetUrls();
		public abstract void SetData(XtraReport report, string url);
		public abstract string SetNewData(XtraReport report, string defaultUrl);
	}
}

namespace DevExpress.XtraReports.Web.ClientControls
{
	// An error whose message the designer shows to its user.
	public class FaultException(string message) : Exception(message);
}
