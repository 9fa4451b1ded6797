using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;

/// <summary>
/// Provides a generic base class for property grid providers that handle bug tracker settings in a multi-level test
/// structure.
/// </summary>
/// <remarks>This class exposes properties for common bug tracker settings, ensuring consistency and
/// reusability across different property grid implementations. It is typically used in scenarios where test plans,
/// test units, and test steps each have their own configuration, and bug tracker settings may be defined or overridden
/// at multiple levels. Derived classes can extend this base to add or customize property grid behavior without
/// duplicating common bug tracker logic.</remarks>
public abstract class BugTrackerPropertyGridProviderBase
{
    #region Constants
    /// <summary>
    /// Represents the cache key used to store advanced bug tracker settings.
    /// </summary>
    /// <remarks>This constant is intended for internal use when reading or writing advanced bug tracker
    /// configuration values. It should be used consistently to ensure correct interaction with the caching
    /// mechanism.</remarks>
    protected const string SettingsKeyAdvancedSettings = "BugTracker-AdvancedSettings";

    /// <summary>
    /// Specifies the settings key used to identify bug entering field information.
    /// </summary>
    protected const string SettingsKeyBugEnteringFieldInfos = "BugTracker-BugEnteringFieldInfos";

    /// <summary>
    /// Specifies the key used to store the BugTracker project ID in application settings.
    /// </summary>
    protected const string SettingsKeyProjectID = "BugTracker-ProjectID";

    /// <summary>
    /// Specifies the settings key used to reference bug-related configuration values.
    /// </summary>
    /// <remarks>This constant is intended for internal use when accessing or modifying application
    /// settings related to bug tracking. It should not be exposed directly to end users or used in external
    /// code.</remarks>
    protected const string SettingsKeyBugID = "BugTracker-BugID";

    /// <summary>
    /// Specifies the settings key used to identify note entries in the application's settings store.
    /// </summary>
    protected const string SettingsKeyNoteID = "BugTracker-NoteID";

    /// <summary>
    /// Specifies the settings key used to reference the bug tracker password in application configuration.
    /// </summary>
    protected const string SettingsKeyPassword = "BugTracker-Password";

    /// <summary>
    /// Specifies the settings key used to reference the bug tracker user name configuration value.
    /// </summary>
    protected const string SettingsKeyUserName = "BugTracker-UserName";

    /// <summary>
    /// Specifies the settings key used to reference the author's password for bug tracker configuration.
    /// </summary>
    protected const string SettingsKeyAuthorPassword = "BugTracker-AuthorPassword";

    /// <summary>
    /// Specifies the settings key used to store the bug tracker author's user name.
    /// </summary>
    protected const string SettingsKeyAuthorUserName = "BugTracker-AuthorUserName";

    /// <summary>
    /// Specifies the settings key used to indicate whether the user login name should be used as the author name when
    /// configuring the bug tracker.
    /// </summary>
    protected const string SettingsKeyUseUserLoginNameAsAuthorName = "BugTracker-UseUserLoginNameAsAuthorName";

    /// <summary>
    /// Specifies the settings key used to control whether the current user's login name is used as the default value for
    /// the 'User Name' field when interacting with the bug tracker.
    /// </summary>
    /// <remarks>This constant is intended for internal use when accessing or modifying application settings
    /// related to bug tracker user name behavior. It should not be used directly outside the scope of the
    /// application's settings management.</remarks>
    protected const string SettingsKeyUseUserLoginNameAsUserName = "BugTracker-UseUserLoginNameAsUserName";
    #endregion // Constants

    #region IterateDynamicSettingsDelegate (local type)
    private delegate bool IterateDynamicSettingsDelegate(IDynamicSettingsProvider settings);
    #endregion // IterateDynamicSettingsDelegate (local type)

    internal Dictionary<string, string> ReadLocalBugTrackerAdvancedSettings()
    {
        return ReadBugTrackerAdvancedSettings(Settings);
    }

    /// <summary>
    /// Reads the BugTracker Advanced Settings from the provided settings.
    /// </summary>
    /// <param name="settings">Settings bucket</param>
    /// <returns>BugTracker Advanced Settings</returns>
    protected static Dictionary<string, string> ReadBugTrackerAdvancedSettings(IDynamicSettingsProvider settings)
    {
        return DeserializeDictionary(settings.DynamicSettings[SettingsKeyAdvancedSettings] as string);
    }

    /// <summary>
    /// Initializes a new instance with the specified module and settings.
    /// </summary>
    protected BugTrackerPropertyGridProviderBase(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
    {
        Module = module;
        Settings = settings;
    }

    /// <summary>
    /// Gets or sets a read-only AdvancedSettingsInformation object used to group keys and values of unsupported advanced settings.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(SybeNix.Runtime.Properties.Resources))]
    [LocalizableDisplayName("SR_AdvancedSettings_DisplayName", typeof(SybeNix.Runtime.Properties.Resources))]
    [LocalizableDescription("SR_AdvancedSettings_Description", typeof(SybeNix.Runtime.Properties.Resources))]
    public virtual AdvancedSettingsInformation BugTrackerAdvancedSettings
    {
        get
        {
            var ppgp = GetProjectPropertyGridProvider();
            var api = new BugTrackerApi.Common.BugTrackerApi(TryToGetRealisticBtas(ppgp));

            // Asks the tracker which advanced setting names it supports, using the settings merged
            // over the whole hierarchy. The value shown is still only this level's own dictionary.
            var supportedSettings = api.GetCapabilities(new CapabilitiesInformation {AdvancedSettings = ppgp.LookupBugTrackerAdvancedSettings()}).SupportedAdvancedSettingsNames;
            return new AdvancedSettingsInformation(ppgp, api, Module, supportedSettings)
            {
                AdvancedSettings = ReadLocalBugTrackerAdvancedSettings()
            };
        }
        set
        {
            // A null value is stored as "", which clears this level's advanced settings.
            Settings.DynamicSettings[SettingsKeyAdvancedSettings] = SerializeDictionary(value?.AdvancedSettings);
        }
    }

    /// <summary>
    /// Gets or sets the collection of field information used to configure bug entry fields in the bug tracker.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(SybeNix.Runtime.Properties.Resources))]
    [LocalizableDisplayName("SR_BugEnteringFieldInfos_DisplayName", typeof(SybeNix.Runtime.Properties.Resources))]
    [LocalizableDescription("SR_BugEnteringFieldInfos_Description", typeof(SybeNix.Runtime.Properties.Resources))]
    public virtual ConfigureBugEnteringFieldInfoCollection BugEnteringFieldInfos
    {
        get
        {
            var ppgp = GetProjectPropertyGridProvider();

            // just to receive available fields so that we can configure them next
            var dummyApi = new BugTrackerApi.Common.BugTrackerApi(createDummyBtas(ppgp));

            // Built with the real settings; the collection uses it to query the configured tracker.
            var api = new BugTrackerApi.Common.BugTrackerApi(TryToGetRealisticBtas(ppgp));
            var supportedSettings = dummyApi.GetCapabilities(new CapabilitiesInformation {AdvancedSettings = ppgp.LookupBugTrackerAdvancedSettings()}).SupportedAdvancedSettingsNames;

            var temp = Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos];
            var result = new ConfigureBugEnteringFieldInfoCollection(this, ppgp, api, Module, supportedSettings, IsChildMode);
            // Stored text that is not a string is passed as null, which LoadFromXml receives.
            result.LoadFromXml(temp as string);

            return result;
        }
        set
        {
            Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos] = value?.SaveToXml();
        }
    }

    /// <summary>
    /// Gets a value indicating whether the current instance is running in child mode.
    /// </summary>
    protected virtual bool IsChildMode => true;

    /// <summary>
    /// Creates the project property grid provider. Can be overridden in subclasses.
    /// </summary>
    public virtual ProjectPropertyGridProvider GetProjectPropertyGridProvider()
    {
        // Project-level settings always come from the root provider, whatever level this instance
        // is for.
        return new ProjectPropertyGridProvider(Module, Settings.RootSettingsProvider);
    }

    /// <summary>
    /// Gets or sets the project identifier associated with the current bug tracker context.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(SybeNix.Runtime.Properties.Resources))]
    [LocalizableDisplayName("SR_TestContainerBugTrackerProjectID_DisplayName", typeof(SybeNix.Runtime.Properties.Resources))]
    [LocalizableDescription("SR_TestContainerBugTrackerProjectID_Description", typeof(SybeNix.Runtime.Properties.Resources))]
    public virtual ProjectIDInformation BugTrackerProjectID
    {
        get
        {
            var ppgp = GetProjectPropertyGridProvider();
            var api = new BugTrackerApi.Common.BugTrackerApi(TryToGetRealisticBtas(ppgp));
            // The stored project ID goes through ConvertHelper.ToInt32 before it is shown, so any
            // stored form is turned into an int.
            var pid = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(Settings.DynamicSettings[SettingsKeyProjectID]);

            return new ProjectIDInformation {BugTrackerApi = api, ProjectID = pid, ProjectPropertyGridProvider = ppgp};
        }
        set
        {
            // A null value stores 0, which LookupBugTrackerProjectID treats as not set, so a
            // parent value applies.
            Settings.DynamicSettings[SettingsKeyProjectID] = value?.ProjectID ?? 0;
        }
    }

    private static BugTrackerApiSettings createDummyBtas(ProjectPropertyGridProvider ppgp)
    {
        return ppgp.CreateDummyBtas();
    }

    /// <summary>
    /// Attempts to retrieve the real Bug Tracker API Settings.
    /// </summary>
    /// <param name="ppgp">Project Property Grid Provider</param>
    /// <returns>Bug Tracker API Settings. If nothing exists, an empty BTAS will be returned.</returns>
    protected static BugTrackerApiSettings TryToGetRealisticBtas(ProjectPropertyGridProvider ppgp)
    {
        // Per the summary, an empty BugTrackerApiSettings comes back when nothing is configured,
        // so callers get an object back rather than null.
        return ppgp.TryToGetRealisticBtas(true, true);
    }

    #region Non-public members

    /// <summary>
    /// Gets the Module of this Settings instance (that what ZTA GUI and BTA means by Module).
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    protected IBugTrackerModuleBase Module { get; }

    /// <summary>
    /// Gets the project this bug tracker property grid provider is assigned to.
    /// Maybe a test plan, a test unit or a test step.
    /// </summary>
    protected IDynamicSettingsProvider Settings { get; }

    /// <summary>
    /// Reads the BugTracker project ID from the provided settings.
    /// </summary>
    /// <param name="settings">Settings bucket</param>
    /// <returns>BugTracker Project ID</returns>
    protected static int ReadBugTrackerProjectID(IDynamicSettingsProvider settings)
    {
        return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(settings.DynamicSettings[SettingsKeyProjectID]);
    }

    /// <summary>
    /// Reads the BugTracker Username from the provided settings.
    /// </summary>
    /// <param name="settings">Settings bucket</param>
    /// <returns>BugTracker Username</returns>
    protected static string ReadBugTrackerUserName(IDynamicSettingsProvider settings)
    {
        return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(settings.DynamicSettings[SettingsKeyUserName]);
    }

    /// <summary>
    /// Reads the BugTracker Password from the provided settings.
    /// </summary>
    /// <param name="settings">Settings bucket</param>
    /// <returns>BugTracker Password</returns>
    protected static string ReadBugTrackerPassword(IDynamicSettingsProvider settings)
    {
        return PasswordHelper.SafeDecryptPassword(Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(settings.DynamicSettings[SettingsKeyPassword]));
    }

    /// <summary>
    /// Reads the BugTracker Bug Entering Field Infos settings from the provided settings and returns them as a collection.
    /// The fields are marked as child fields.
    /// </summary>
    /// <param name="settings">Settings bucket</param>
    /// <returns>BugTracker Bug Entering Field Infos</returns>
    protected static ConfigureBugEnteringFieldInfoCollection ReadBugEnteringChildFieldInfos(IDynamicSettingsProvider settings)
    {
        var temp = settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos];
        // Built with no provider, API or module, only to parse the stored XML. Child mode is
        // required, because MergeBugEnteringFieldInfos rejects any other mode.
        var result = new ConfigureBugEnteringFieldInfoCollection(null, null, null, null, null, isChildMode: true);
        result.LoadFromXml(temp as string);
        return result;
    }

    /// <summary>
    /// Iterates a dynamic settings hierarchy starting with the local settings.
    /// Returns value on first occurrence that is greater than 0.
    /// </summary>
    /// <returns>BugTracker Project ID</returns>
    public int LookupBugTrackerProjectID()
    {
        var result = 0;

        // Stops at the first level that holds a project ID above 0. If no level has one, result
        // keeps the last value read, which may be 0 or negative.
        iterateDynamicSettings(settings =>
        {
            result = ReadBugTrackerProjectID(settings);
            return result <= 0;
        });
        return result;
    }

    /// <summary>
    /// Iterates a dynamic settings hierarchy starting with the local settings.
    /// Returns value on first occurrence that is not null or empty.
    /// </summary>
    /// <returns>BugTracker Username</returns>
    internal virtual string LookupBugTrackerUserName()
    {
        string result = null;

        // A null or empty value at one level lets the search go on to the next level.
        iterateDynamicSettings(settings =>
        {
            result = ReadBugTrackerUserName(settings);
            return string.IsNullOrEmpty(result);
        });
        // If the chain ends without a value, result holds the last empty value read. It is turned
        // into null so callers only ever see null for "not set".
        return MakeEmptyToNull(result);
    }

    /// <summary>
    /// Iterates a dynamic settings hierarchy starting with the local settings.
    /// Returns value on first occurrence that is not null or empty.
    /// </summary>
    /// <returns>BugTracker Password</returns>
    internal virtual string LookupBugTrackerPassword()
    {
        string result = null;

        // Each stored password is decrypted before it is checked for emptiness.
        iterateDynamicSettings(settings =>
        {
            result = ReadBugTrackerPassword(settings);
            return string.IsNullOrEmpty(result);
        });
        return MakeEmptyToNull(result);
    }

    /// <summary>
    /// Iterates dynamic settings.
    /// </summary>
    /// <param name="func">Delegate that is called for each repository, must not be <code>null</code>.
    /// The Func receives the IDynamicSettingsProvider repository and returns whether to continue iterating
    /// or not (then return <code>false</code>).</param>
    private void iterateDynamicSettings(IterateDynamicSettingsDelegate func)
    {
        // Walks from the local settings up through each ParentDynamicSettingsProvider until the
        // callback returns false or the chain ends. The callback decides both what is read and
        // when to stop.
        var settings = Settings;
        IDynamicSettingsProvider fallback = null;

        while (settings != null)
        {
            // A result item notes the test unit of its planned test case, whose chain is walked
            // after the item's own chain as the lowest priority. This check runs at most once per
            // walk, because fallback is set here.
            if (fallback == null && settings is PlannedTestCaseResultItem)
            {
                // Any missing link from result item to planned test case, test case or test unit
                // leaves fallback null, and only the item's own chain is walked.
                fallback = (settings as PlannedTestCaseResultItem)?.PlannedTestCase?.TestCase?.TestUnit;
            }

            var cont = func(settings);

            if (!cont)
            {
                return;
            }

            settings = settings.ParentDynamicSettingsProvider;
        }

        // Then the test unit and its parents; a false answer here also stops the whole lookup.
        while (fallback != null)
        {
            if (!func(fallback))
            {
                return;
            }

            fallback = fallback.ParentDynamicSettingsProvider;
        }
    }

    /// <summary>
    /// Returns null if string is empty.
    /// </summary>
    /// <param name="s">String</param>
    /// <returns>null or string</returns>
    protected static string MakeEmptyToNull(string s)
    {
        return !string.IsNullOrEmpty(s) ? s : null;
    }

    /// <summary>
    /// Iterates a dynamic settings hierarchy starting with the local settings.
    /// Merges all values.
    /// </summary>
    /// <returns>BugTracker Advanced Settings</returns>
    public Dictionary<string, string> LookupBugTrackerAdvancedSettings()
    {
        var result = new Dictionary<string, string>();

        // Always returns true so every level is visited. MergeAdvancedSettings never overwrites a
        // key, so the level nearest the local settings wins. For example, if the local level has
        // timeout=10 and a parent has timeout=30 and proxy=x, the result is timeout=10 and
        // proxy=x.
        iterateDynamicSettings(settings =>
        {
            result = MergeAdvancedSettings(result, ReadBugTrackerAdvancedSettings(settings));
            return true;
        });
        return result;
    }

    /// <summary>
    /// Iterates a dynamic settings hierarchy starting with the local settings.
    /// Builds a collection that holds all configured Bug Entering Field Infos.
    /// </summary>
    /// <returns>BugTracker Bug Entering Field Infos</returns>
    public ConfigureBugEnteringFieldInfoCollection LookupBugEnteringFieldInfos()
    {
        // gets rid of pre-existing mapping data and defaults to render them into dummy list
        var ppgp = GetProjectPropertyGridProvider();
        // The project-level defaults and list values are cleared before merging. Otherwise they
        // would count as already set, and no child level could fill them in.
        var bef = ppgp.BugEnteringFieldInfos;
        bef.ForEach(x =>
        {
            x.DefaultValue = null;
            x.ListValues = [];
        });

        iterateDynamicSettings(settings =>
        {
            // MergeBugEnteringFieldInfos only fills fields that are still empty. The first level
            // that gives a field a value keeps it, and later levels are ignored for that field.
            bef = MergeBugEnteringFieldInfos(bef, ReadBugEnteringChildFieldInfos(settings));
            return true;
        });
        // Gives the merged collection a link back to the provider it was looked up from.
        bef.CurrentProvider = this;
        return bef;
    }

    /// <summary>
    /// Merges two BugEnteringFieldInfo collections.
    /// Entries are matched by SymbolicName. DefaultValue and ListValues are only taken over if not yet set.
    /// </summary>
    /// <param name="current">Current configuration</param>
    /// <param name="add">Entries to merge</param>
    /// <returns>Merged configuration</returns>
    internal static ConfigureBugEnteringFieldInfoCollection MergeBugEnteringFieldInfos(ConfigureBugEnteringFieldInfoCollection current, ConfigureBugEnteringFieldInfoCollection add)
    {
        // The target must be a non-child collection, such as the project list here, and the
        // entries added to it must be in child mode. Mixing them up throws instead of merging.
        if (current.IsChildMode)
        {
            throw new ArgumentOutOfRangeException(nameof(current), "Can only add to bug entering field infos that are in non-child mode.");
        }

        var result = current;

        // A null or empty add returns current unchanged, without checking its mode.
        if (add is {Count: > 0})
        {
            // guard against potential programming faults
            if (!add.IsChildMode)
            {
                throw new ArgumentOutOfRangeException(nameof(add), "Can only add bug entering field infos that are in child mode.");
            }

            foreach (var c in current)
            {
                foreach (var a in add)
                {
                    // Matching is by SymbolicName alone. Entries in add with no counterpart in
                    // current are dropped, so only fields known at project level can get values.
                    if (a.SymbolicName == c.SymbolicName)
                    {
                        if (string.IsNullOrEmpty(c.DefaultValue) && !string.IsNullOrEmpty(a.DefaultValue))
                        {
                            c.DefaultValue = a.DefaultValue;
                        }

                        // A null ListValues on the target is always replaced, even with null from
                        // add. An empty array is only replaced by a non-empty one.
                        if (c.ListValues == null || (c.ListValues.Length == 0 && (a.ListValues?.Length ?? 0) > 0))
                        {
                            c.ListValues = a.ListValues;
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Merges two advanced settings dictionaries. Never overwrites existing key-value pairs.
    /// </summary>
    /// <param name="current">Current advanced settings configuration</param>
    /// <param name="add">Entries to merge</param>
    /// <returns>Merged configuration</returns>
    internal static Dictionary<string, string> MergeAdvancedSettings(IDictionary<string, string> current, Dictionary<string, string> add)
    {
        // Copies current, so the caller's dictionary is never changed. If a key is in both, the
        // value in current is kept.
        var result = new Dictionary<string, string>(current);

        if (add is {Count: > 0})
        {
            foreach (var c in add.Keys)
            {
                if (!result.ContainsKey(c))
                {
                    result.Add(c, add[c]);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Deserializes settings Dictionary from raw text.
    /// </summary>
    /// <param name="raw">Raw text serialized using <see cref="SerializeDictionary"/>.</param>
    /// <returns>Settings dictionary</returns>
    internal static Dictionary<string, string> DeserializeDictionary(string raw)
    {
        var result = new Dictionary<string, string>();

        // Null, empty or whitespace-only text gives an empty dictionary.
        if (!string.IsNullOrEmpty(raw) && raw.Trim().Length > 0)
        {
            foreach (var s in raw.Split(["--pairsep--"], StringSplitOptions.RemoveEmptyEntries))
            {
                // An entry like "key..entrysep..value" gives the pair key=value. "key" alone gives
                // key with an empty value. Keys and values are trimmed.
                var parts = s.Split(["..entrysep.."], StringSplitOptions.RemoveEmptyEntries);
                // With more than two parts, the switch reads result[key] before assigning it. That
                // read throws KeyNotFoundException unless an earlier pair already held the same
                // key. When the key is already there, the earlier value is kept. When several
                // pairs repeat a key with one or two parts, the last one wins.
                result[parts[0].Trim()] = parts.Length switch
                {
                    1 => string.Empty,
                    2 => parts[1].Trim(),
                    _ => result[parts[0].Trim()]
                };
            }
        }

        return result;
    }

    /// <summary>
    /// Serializes settings Dictionary to raw text.
    /// </summary>
    /// <param name="raw">Settings to serialize</param>
    /// <returns>Raw text</returns>
    internal static string SerializeDictionary(Dictionary<string, string> raw)
    {
        var sb = new StringBuilder();

        if (raw is {Count: > 0})
        {
            foreach (var s in raw.Keys)
            {
                if (sb.Length > 0)
                {
                    sb.Append("--pairsep--");
                }

                // Keys and values are written as they are. Text inside them that contains a
                // separator, or spaces at either end, will not read back the same way through
                // DeserializeDictionary.
                sb.Append($"{s}..entrysep..{raw[s]}");
            }
        }

        // Null or empty input gives "", which DeserializeDictionary reads back as an empty
        // dictionary.
        return sb.ToString();
    }

    #endregion // Non-public members
}
