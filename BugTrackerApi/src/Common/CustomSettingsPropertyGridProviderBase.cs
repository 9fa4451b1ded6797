namespace BugTrackerApi.Common
{
    /// <summary>
    /// All "CustomSettingsPropertyGridProvider" classes can extend
    /// this class to get easy access to the BugTrackerApiSettings
    /// with automatically prefixed keys.
    /// </summary>
    internal abstract class CustomSettingsPropertyGridProviderBase
    {
        /// <summary>
        /// Every key read or written through this base gets the "BugTracker-CustomSettings-"
        /// prefix, so custom grid values cannot collide with other entries in the same backend
        /// storage.
        /// </summary>
        readonly BugTrackerApiSettings _settings;

        protected CustomSettingsPropertyGridProviderBase(BugTrackerApiSettings settings)
        {
            _settings = settings;
        }

        protected object GetValue(string key, string fallBack = null)
        {
            return _settings.BackendStorage.RetrieveValue(makeKey(key), fallBack);
        }

        protected void SetValue(string key, object value)
        {
            _settings.BackendStorage.PersistValue(makeKey(key), value);
        }

        /// <summary>
        /// Changing this prefix orphans every value already persisted under the old key.
        /// </summary>
        private static string makeKey(string key)
        {
            return string.Concat("BugTracker-CustomSettings-", key);
        }
    }
}
