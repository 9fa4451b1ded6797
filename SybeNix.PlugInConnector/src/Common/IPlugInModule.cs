/*
 * A single plugin module, which may point back to its assembly.
 */
namespace SybeNix.PlugInConnector.Common;
public interface IPlugInModule
{
	IPlugInHost? Host { set; }
	IPlugInAssembly? Assembly { get; }
	bool IsActive { get; }
	string Name { get; }
	void Initialize();
}
