namespace BugTrackerApi.Implementations.MantisBT
{
    internal static class MantisCustomFieldController
    {
        /// <summary>
        /// Setting keys with this prefix name a custom field by id or name.
        /// </summary>
        public const string CustomAdvancedSettingPrefix = "Mantis-Custom-";
    }
}
