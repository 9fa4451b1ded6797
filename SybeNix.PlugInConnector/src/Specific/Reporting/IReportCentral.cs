/*
 * Collects report entries that are passed as untyped objects.
 */
namespace SybeNix.PlugInConnector.Specific.Reporting;

public interface IReportCentral
{
	void Add(object builtInReportInfo);
}
