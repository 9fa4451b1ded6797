using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.App.Theme
{
    /// <summary>
    /// Keeps the user's theme choice in the client's persisted settings.
    /// </summary>
    public static class WindowsThemePreferenceStore
    {
        private const string Key = "WindowsThemePreference";

        public static WindowsThemePreference Load()
        {
            var stored = PersistanceHelper.RestoreValue(Key) as string;
            return Enum.TryParse(stored, out WindowsThemePreference preference) ? preference : WindowsThemePreference.System;
        }

        public static void Save(WindowsThemePreference preference)
        {
            PersistanceHelper.SaveValue(Key, preference.ToString());
        }
    }
}
