using SybeNix.PlugInConnector.Common;

namespace SybeNix.PlugInConnector.Specific.Reporting;

/// <summary>
/// Module interface for Excel Report plugin
/// </summary>
public interface IExcelReportingConnect : IPlugInModule
{
	/// <summary>
	/// The host passes its Excel report registry here; modules add their reports through it.
	/// </summary>
	void Init(IExcelReportCentral excelReportCentral);
}
