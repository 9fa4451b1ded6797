/*
 * Collects Excel report entries that are passed as untyped objects.
 */
namespace SybeNix.PlugInConnector.Specific.Reporting;

public interface IExcelReportCentral
{
	void Add(object builtInExcelReportInfo);
}
