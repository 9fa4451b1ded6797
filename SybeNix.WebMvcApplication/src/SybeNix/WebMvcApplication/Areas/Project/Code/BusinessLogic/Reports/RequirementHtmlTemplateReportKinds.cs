/*
 * Holds the three lowercase requirement bind-type keys. Each key is prefixed with req, unlike the
 * test library keys.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

/// <summary>Bind-Type der Anforderungs-Seitenversuch-Zuordnung, isoliert für den Report-Builder.</summary>
internal static class RequirementHtmlTemplateReportKinds
{
	internal const string Folder = "reqfolder";
	internal const string Document = "reqdocument";
	internal const string Chapter = "reqchapter";
}
