/*
 * Resolves bug tracker settings by walking a chain of dynamic settings providers from the nearest
 * level up through its parents, reading each level with fixed keys. The project ID, user name and
 * password lookups stop at the first level that gives a usable value. The advanced settings and
 * field configuration lookups visit every level and merge what they find, with values found nearer
 * taking precedence. All lookups share one private walker, which also adds the test unit chain of
 * a planned test case result item as the last, lowest-priority source. Advanced settings are
 * stored as one delimited string, converted by the serializer pair at the end.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ralvenor.VoyagerLibrary.Common;

using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider
{
    public abstract class BugTrackerPropertyGridProviderBase
    {
        #region BugTracker member names

        /// <summary>
        /// Keys into DynamicSettings on each provider level; every reader below indexes with one of
        /// these.
        /// </summary>
        protected const string SettingsKeyAdvancedSettings = "BugTracker-AdvancedSettings";
        protected const string SettingsKeyBugEnteringFieldInfos = "BugTracker-BugEnteringFieldInfos";
        protected const string SettingsKeyProjectID = "BugTracker-ProjectID";
        protected const string SettingsKeyBugID = "BugTracker-BugID";
        protected const string SettingsKeyNoteID = "BugTracker-NoteID";
        protected const string SettingsKeyPassword = "BugTracker-Password";
        protected const string SettingsKeyUserName = "BugTracker-UserName";
        protected const string SettingsKeyAuthorPassword = "BugTracker-AuthorPassword";
        protected const string SettingsKeyAuthorUserName = "BugTracker-AuthorUserName";
        protected const string SettingsKeyUseUserLoginNameAsAuthorName = "BugTracker-UseUserLoginNameAsAuthorName";
        protected const string SettingsKeyUseUserLoginNameAsUserName = "BugTracker-UseUserLoginNameAsUserName";
        
        #endregion

        #region Fields
        private IBugTrackerModuleBase _module;
        private IDynamicSettingsProvider _settings;

        #endregion

        #region Constructors
        protected BugTrackerPropertyGridProviderBase(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
        {
            _module = module;
            _settings = settings;
        }
        #endregion

        #region Properties
        /// <summary>
        /// These attributes hide Module from property grids, designer serialization and
        /// IntelliSense.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public IBugTrackerModuleBase Module
        {
            get { return _module; }
        }
        protected IDynamicSettingsProvider Settings
        {
            get { return _settings; }
        }
        #endregion

        #region Readers
        /// <summary>
        /// Each reader looks at a single provider level; the lookup methods decide which levels are
        /// read and in what order.
        /// </summary>
        protected static int ReadBugTrackerProjectID(IDynamicSettingsProvider settings)
        {
            return ConvertHelper.ToInt32(settings.DynamicSettings[SettingsKeyProjectID]);
        }
        protected static string ReadBugTrackerUserName(IDynamicSettingsProvider settings)
        {
            return ConvertHelper.ToString(settings.DynamicSettings[SettingsKeyUserName]);
        }
        protected static string ReadBugTrackerPassword(IDynamicSettingsProvider settings)
        {
            // The stored string is passed through PasswordHelper.SafeDecryptPassword before it is
            // returned.
            return PasswordHelper.SafeDecryptPassword(ConvertHelper.ToString(settings.DynamicSettings[SettingsKeyPassword]));
        }
        protected static System.Collections.Generic.Dictionary<string, string> ReadBugTrackerAdvancedSettings(IDynamicSettingsProvider settings)
        {
            // The as cast gives null for a missing or non-string value, and DeserializeDictionary
            // turns that into an empty dictionary.
            return DeserializeDictionary(settings.DynamicSettings[SettingsKeyAdvancedSettings] as string);
        }
        protected static ConfigureBugEnteringFieldInfoCollection ReadBugEnteringChildFieldInfos(IDynamicSettingsProvider settings)
        {
            object value = settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos];
            // Built in child mode with no context objects, because it only serves as the add side
            // of MergeBugEnteringFieldInfos, which rejects any add collection not in child mode.
            ConfigureBugEnteringFieldInfoCollection ret = new ConfigureBugEnteringFieldInfoCollection(null, null, null, null, null, true);
            ret.LoadFromXml(value as string);
            return ret;
        }
        #endregion

        #region Lookup methods
        /// <summary>
        /// The callback returns true, meaning keep walking, while the ID read is zero or negative,
        /// so the nearest level with a positive ID wins. If no level has one, the value read from
        /// the last level visited is returned, and 0 if there are no levels at all.
        /// </summary>
        public int LookupBugTrackerProjectID()
        {
            int ret = 0;
            iterateDynamicSettings(delegate(IDynamicSettingsProvider settings)
                {
                    ret = ReadBugTrackerProjectID(settings);
                    return ret <= 0;
                });
            return ret;
        }
        /// <summary>
        /// Keeps walking while the name read is null or empty; the first non-empty name wins, and a
        /// chain with no name at all gives null.
        /// </summary>
        internal virtual string LookupBugTrackerUserName()
        {
            string ret = null;
            iterateDynamicSettings(delegate(IDynamicSettingsProvider settings)
                {
                    ret = ReadBugTrackerUserName(settings);
                    return string.IsNullOrEmpty(ret);
                });
            return MakeEmptyToNull(ret);
        }
        /// <summary>
        /// Uses the same first-non-empty rule as the user name, applied to the decrypted password.
        /// </summary>
        internal virtual string LookupBugTrackerPassword()
        {
            string ret = null;
            iterateDynamicSettings(delegate(IDynamicSettingsProvider settings)
                {
                    ret = ReadBugTrackerPassword(settings);
                    return string.IsNullOrEmpty(ret);
                });
            return MakeEmptyToNull(ret);
        }
        protected static string MakeEmptyToNull(string s)
        {
            return string.IsNullOrEmpty(s) ? null : s;
        }
        /// <summary>
        /// The callback always returns true, so every level is visited, and because
        /// MergeAdvancedSettings never overwrites a key, the nearest level's value wins. Example:
        /// nearest {A=1} and parent {A=2, B=3} give {A=1, B=3}.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> LookupBugTrackerAdvancedSettings()
        {
            System.Collections.Generic.Dictionary<string, string> ret = new System.Collections.Generic.Dictionary<string,string>();
            iterateDynamicSettings(delegate(IDynamicSettingsProvider settings)
                {
                    ret = MergeAdvancedSettings(ret, ReadBugTrackerAdvancedSettings(settings));
                    return true;
                });
            return ret;
        }

        /// <summary>
        /// Starts from the project-level collection read through the root settings provider, then
        /// clears every default and list value, so only values set on the walked levels can fill
        /// them.
        /// </summary>
        public ConfigureBugEnteringFieldInfoCollection LookupBugEnteringFieldInfos()
        {
            PropertyGridProvider.ProjectPropertyGridProvider projectProvider = new ProjectPropertyGridProvider(this.Module, Settings.RootSettingsProvider);
            ConfigureBugEnteringFieldInfoCollection ret = projectProvider.BugEnteringFieldInfos;
            ret.ForEach(delegate(ConfigureBugEnteringFieldInfo x) { x.DefaultValue = null; x.ListValues = new string[] { }; });

            // Every level is merged, and each field keeps the first non-empty default found,
            // nearest level first.
            iterateDynamicSettings(delegate(IDynamicSettingsProvider settings)
                {
                    ret = MergeBugEnteringFieldInfos(ret, ReadBugEnteringChildFieldInfos(settings));
                    return true;
                });

            // Records this provider as the one the result was resolved for.
            ret.CurrentProvider = this;

            return ret;
        }
        #endregion

        #region Implements
        private delegate bool IterateDynamicSettingsDelegate(IDynamicSettingsProvider settings);
        /// <summary>
        /// Calls func on each settings level, nearest first, stopping as soon as func returns
        /// false. For a planned test case result item, the test unit of its test case and that
        /// unit's parents are visited once, after the item's own chain, as the lowest priority.
        /// </summary>
        private void iterateDynamicSettings(IterateDynamicSettingsDelegate func)
        {
            //
            // First, iterate the current and all parent settings
            //
            IDynamicSettingsProvider provider = _settings;
            // Only the first planned test case result item met on the way up sets this. A missing
            // planned test case, test case or test unit leaves it null, and then no extra chain is
            // walked.
            IDynamicSettingsProvider testUnitSettingProvider = null;
            while (provider != null)
            {
                //
                // If we find a plannded test case result item, we also search the test unit
                // (lowest priority!)
                //
                if (testUnitSettingProvider == null && provider is PlannedTestCaseResultItem)
                {
                    PlannedTestCaseResultItem item = (PlannedTestCaseResultItem)provider;
                    PlannedTestCase ptc = item.PlannedTestCase;
                    TestCase tc = ptc == null ? null : ptc.TestCase;
                    TestUnit tu = tc == null ? null : tc.TestUnit;
                    testUnitSettingProvider = tu;
                }
                // Returning here also skips the test unit chain, so once the callback stops, no
                // lower-priority level is read.
                if (!func(provider))
                {
                    return;
                }
                provider = provider.ParentDynamicSettingsProvider;
            }
            //
            // Then the test unit and its parents (lowest priority!)
            //
            if (testUnitSettingProvider != null)
            {
                IDynamicSettingsProvider unitProovider = testUnitSettingProvider;
                while (unitProovider != null)
                {
                    if(!func(unitProovider))
                    {
                        return;
                    }
                    unitProovider = unitProovider.ParentDynamicSettingsProvider;
                }
            }
        }
        /// <summary>
        /// Fills gaps in current from add by matching SymbolicName, and returns current itself,
        /// changed in place, not a new collection. current must be in non-child mode, and a
        /// non-empty add must be in child mode, otherwise ArgumentOutOfRangeException is thrown; a
        /// null or empty add returns current unchanged.
        /// </summary>
        internal static ConfigureBugEnteringFieldInfoCollection MergeBugEnteringFieldInfos(ConfigureBugEnteringFieldInfoCollection current, ConfigureBugEnteringFieldInfoCollection add)
        {
            if (current.IsChildMode)
            {
                throw new ArgumentOutOfRangeException("current", "Can only add to bug entering field infos that are in non-child mode.");
            }
            ConfigureBugEnteringFieldInfoCollection ret = current;
            if (add != null && add.Count > 0)
            {
                if (!add.IsChildMode)
                {
                    throw new ArgumentOutOfRangeException("add", "Can only add bug entering field infos that are in child mode.");
                }

                foreach (ConfigureBugEnteringFieldInfo src in current)
                {
                    foreach (ConfigureBugEnteringFieldInfo dst in add)
                    {
                        if (dst.SymbolicName == src.SymbolicName)
                        {
                            // A default is copied only when the current one is null or empty, so
                            // the first level that supplied one keeps it.
                            if (string.IsNullOrEmpty(src.DefaultValue) && !string.IsNullOrEmpty(dst.DefaultValue))
                            {
                                src.DefaultValue = dst.DefaultValue;
                            }
                            // Because && binds tighter than ||, a null list is always replaced by
                            // the add list, while an empty list is replaced only when the add list
                            // has entries.
                            if (src.ListValues == null || src.ListValues.Length <= 0 && (dst.ListValues != null && dst.ListValues.Length > 0))
                            {
                                src.ListValues = dst.ListValues;
                            }
                        }
                    }
                }
            }
            return ret;
        }
        internal static System.Collections.Generic.Dictionary<string, string> MergeAdvancedSettings(System.Collections.Generic.IDictionary<string, string> current, System.Collections.Generic.Dictionary<string, string> add)
        {
            // Works on a copy of current, so the caller's dictionary is left as it was; keys
            // already present are kept, and only missing keys are taken from add.
            System.Collections.Generic.Dictionary<string, string> ret = new System.Collections.Generic.Dictionary<string, string>(current);
            if (add != null && add.Count > 0)
            {
                foreach (string key in add.Keys)
                {
                    if (!ret.ContainsKey(key))
                    {
                        ret.Add(key, add[key]);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Parses key..entrysep..value pairs joined by --pairsep--. Example:
        /// "a..entrysep..1--pairsep--b" gives {a=1, b=""}. Keys and values are trimmed, a repeated
        /// key keeps its last value, and a pair that splits into zero or more than two parts is
        /// dropped.
        /// </summary>
        internal static System.Collections.Generic.Dictionary<string,string> DeserializeDictionary(string raw)
        {
            System.Collections.Generic.Dictionary<string, string> ret = new System.Collections.Generic.Dictionary<string,string>();
            // Null, empty or whitespace-only input returns an empty dictionary.
            if(!string.IsNullOrEmpty(raw) && raw.Trim().Length > 0)
            {
                string[] pairs = raw.Split(new string[] { "--pairsep--" }, StringSplitOptions.RemoveEmptyEntries);
                foreach(string pair in pairs)
                {
                    string[] entry = pair.Split(new string[] { "..entrysep.." }, StringSplitOptions.RemoveEmptyEntries);
                    switch (entry.Length)
                    {
                        case 1:
                            ret[entry[0].Trim()] = string.Empty;
                            break;
                        case 2:
                            ret[entry[0].Trim()] = entry[1].Trim();
                            break;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Writes the format DeserializeDictionary reads, with --pairsep-- only between pairs and
        /// keys and values appended as they are; a null or empty dictionary gives an empty string.
        /// Leading or trailing whitespace in keys or values is lost on a round trip, because the
        /// reader trims it.
        /// </summary>
        internal static string SerializeDictionary(System.Collections.Generic.Dictionary<string, string> raw)
        {
            StringBuilder ret = new StringBuilder();
            if (raw != null && raw.Count > 0)
            {
                foreach (string key in raw.Keys)
                {
                    if (ret.Length > 0)
                    {
                        ret.Append("--pairsep--");
                    }
                    ret.Append(string.Format("{0}..entrysep..{1}", key, raw[key]));
                }
            }
            return ret.ToString();
        }
        #endregion
    }
}
