namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Beschreibt eine HTML-Folgeaktion im Auswertungsordner.
	/// </summary>
	/// <param name="TemplateFileName">HTML-Dateiname.</param>
	/// <param name="Title">Anzeigetitel.</param>
	/// <param name="ActionId">Von ExecuteLocalBridgeReportAction akzeptierte Folgeaktions-Kennung.</param>
	internal sealed record LocalBridgeReportActionFile(string TemplateFileName, string Title, string ActionId);
}
