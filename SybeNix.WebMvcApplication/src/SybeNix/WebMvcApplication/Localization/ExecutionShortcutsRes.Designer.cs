using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;


public static class ExecutionShortcutsRes
{
    private static readonly ResourceManager Texts = new ResourceManager("SybeNix.WebMvcApplication.Localization.ExecutionShortcuts", typeof(ExecutionShortcutsRes).Assembly);
    public static string Text(string key)
    {
        return Texts.GetString(key);
    }
}
