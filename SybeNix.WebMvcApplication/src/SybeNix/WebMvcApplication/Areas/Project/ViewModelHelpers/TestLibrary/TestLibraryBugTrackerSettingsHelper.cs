/*
 * Reads and writes a bug-tracker project ID and advanced key/value settings in a dynamic settings
 * store, converting between a delimited string and sorted view-model lists. StoreConfiguration
 * normalizes the entries before serializing them, and ReadDirectAdvancedSettings parses that
 * string back. Normalizing trims keys and values, drops blank keys and lets the last
 * case-insensitive duplicate win. MergeEffectiveAdvancedSettings overlays direct entries on parent
 * ones, while ReadEffectiveAdvancedSettings takes already-resolved values from a property grid
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary
{
    public static class TestLibraryBugTrackerSettingsHelper
    {
        private const string SettingsKeyAdvancedSettings = "BugTracker-AdvancedSettings";
        private const string SettingsKeyProjectId = "BugTracker-ProjectID";
        /// <summary>
        /// Stored format example: {"a":"1","b":""} becomes
        /// "a..entrysep..1--pairsep--b..entrysep..", with pairs in ordinal case-insensitive key
        /// order.
        /// </summary>
        private const string PairSeparator = "--pairsep--";
        private const string EntrySeparator = "..entrysep..";

        public static int ReadDirectProjectId(IDynamicSettingsProvider settings)
        {
            return ConvertHelper.ToInt32(settings.DynamicSettings[SettingsKeyProjectId]);
        }

        public static List<TestLibraryBugTrackerAdvancedSettingViewModel> ReadDirectAdvancedSettings(IDynamicSettingsProvider settings)
        {
            // A stored value that is not a string becomes null through the cast, which
            // DeserializeDictionary treats as an empty set.
            return ToViewModels(DeserializeDictionary(settings.DynamicSettings[SettingsKeyAdvancedSettings] as string));
        }

        public static List<TestLibraryBugTrackerAdvancedSettingViewModel> ReadEffectiveAdvancedSettings(BugTrackerPropertyGridProviderBase provider)
        {
            return ToViewModels(provider.LookupBugTrackerAdvancedSettings());
        }

        public static void StoreConfiguration(IDynamicSettingsProvider settings, int projectId, IEnumerable<TestLibraryBugTrackerAdvancedSettingViewModel> advancedSettings)
        {
            // Negative project IDs are stored as 0.
            settings.DynamicSettings[SettingsKeyProjectId] = Math.Max(0, projectId);
            settings.DynamicSettings[SettingsKeyAdvancedSettings] = SerializeDictionary(NormalizeAdvancedSettings(advancedSettings));
        }

        public static Dictionary<string, string> NormalizeAdvancedSettings(IEnumerable<TestLibraryBugTrackerAdvancedSettingViewModel> advancedSettings)
        {
            // Case-insensitive keys mean entries such as "Foo" and "foo" collapse into one, with
            // the later entry's trimmed value kept.
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (advancedSettings == null)
            {
                return result;
            }

            foreach (var entry in advancedSettings)
            {
                var key = (entry.Key ?? string.Empty).Trim();
                if (key.Length == 0)
                {
                    // Null or whitespace-only keys are skipped, while a null value is kept as an
                    // empty string.
                    continue;
                }

                var value = (entry.Value ?? string.Empty).Trim();
                result[key] = value;
            }

            return result;
        }

        public static List<TestLibraryBugTrackerAdvancedSettingViewModel> MergeEffectiveAdvancedSettings(
            IEnumerable<TestLibraryBugTrackerAdvancedSettingViewModel> parentSettings,
            IEnumerable<TestLibraryBugTrackerAdvancedSettingViewModel> directSettings)
        {
            // Parent entries form the base and direct entries override them by case-insensitive
            // key. For example, parent "Url"="a" plus direct "url"="b" yields one entry,
            // "Url"="b", because replacing a value keeps the existing key.
            var result = NormalizeAdvancedSettings(parentSettings);
            foreach (var entry in NormalizeAdvancedSettings(directSettings))
            {
                result[entry.Key] = entry.Value;
            }

            return ToViewModels(result);
        }

        private static List<TestLibraryBugTrackerAdvancedSettingViewModel> ToViewModels(IDictionary<string, string> values)
        {
            // Display order uses a current-culture case-insensitive sort, unlike the ordinal order
            // used when serializing.
            return values
                .OrderBy(x => x.Key, StringComparer.CurrentCultureIgnoreCase)
                .Select(x => new TestLibraryBugTrackerAdvancedSettingViewModel
                {
                    Key = x.Key,
                    Value = x.Value
                })
                .ToList();
        }

        private static Dictionary<string, string> DeserializeDictionary(string raw)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(raw))
            {
                return result;
            }

            var pairs = raw.Split(new[] { PairSeparator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var pair in pairs)
            {
                // With RemoveEmptyEntries, "k..entrysep.." yields only the key token, so its value
                // falls back to empty. Any tokens after the second are ignored.
                var tokens = pair.Split(new[] { EntrySeparator }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0)
                {
                    continue;
                }

                var key = tokens[0].Trim();
                if (key.Length == 0)
                {
                    continue;
                }

                var value = tokens.Length >= 2 ? tokens[1].Trim() : string.Empty;
                result[key] = value;
            }

            return result;
        }

        private static string SerializeDictionary(Dictionary<string, string> values)
        {
            if (values.Count == 0)
            {
                // An empty set is stored as an empty string, which DeserializeDictionary reads
                // back as an empty dictionary.
                return string.Empty;
            }

            return string.Join(PairSeparator, values
                .OrderBy(x => x.Key, StringComparer.OrdinalIgnoreCase)
                .Select(x => x.Key + EntrySeparator + x.Value));
        }
    }
}
