/*
 * Describes a loaded plugin assembly: its name, reflection handle, activity flag, documentation
 * link and the raw app-setting descriptions keyed by setting name. The host is handed in through a
 * set-only property, and Initialize takes no arguments.
 */
using System.Collections.Generic;
using System.Reflection;
namespace SybeNix.PlugInConnector.Common;
public interface IPlugInAssembly
{
	string Name { get; }
	Assembly Assembly { get; }
	IPlugInHost Host { set; }
	bool IsActive { get; }
	string DocumentationUrl { get; }
	IDictionary<string, string> RawConfigurationFileAppSettingDescriptions { get; }
	void Initialize();
}
