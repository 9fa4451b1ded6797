/*
 * Contract for a provider that names its macros under a UI category and expands them in text.
 */
namespace SybeNix.Runtime.Code.AppHost
{
    public interface IMacroExpander
    {
        string MacroUICategoryName { get; }
        string[] AvailableMacroNames { get; }
        string ExpandMacros(string text);
    }
}
