using SybeNix.PlugInConnector.Common;

namespace SybeNix.PlugInConnector.Specific.Reporting;

/// <summary>
/// Module-Interface für ein Report-Plugin
/// </summary>
public interface IReportingConnect : IPlugInModule
{
	/// <summary>
	/// The host passes its report registry here; modules add their classic reports through it.
	/// </summary>
	void Init(IReportCentral reportCentral);
}
