namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Ergebnis des E-Mail-Versands einer HTML-Template-Auswertungsdatei.
	/// </summary>
    internal sealed record HtmlTemplateReportEmailResult(bool IsSuccess, string Message, int SentCount = 0);
}
