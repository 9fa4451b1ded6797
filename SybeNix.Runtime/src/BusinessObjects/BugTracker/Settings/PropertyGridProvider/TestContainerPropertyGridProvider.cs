using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.PlugIn;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.Modules.BugTracker.BugEnteringFields;
using SybeNix.Runtime.Code.Helper;

using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider
{
  /// <summary>
  /// data transfer class to encapsulate the settings for the single test container.
  /// </summary>
  public class TestContainerPropertyGridProvider
      : BugTrackerPropertyGridProviderBase
  {
    #region Constructor

    /// <summary>
    /// this is the constructor to use.
    /// it instantiates a new DataTransfer object and sets the
    /// properties for every setting ,which needs to be retrieved.
    /// </summary>
    /// <param name="module"></param>
    /// <param name="settings"></param>
    public TestContainerPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
      : base(module, settings)
    {
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_TestContainerBugTrackerProjectID_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_TestContainerBugTrackerProjectID_Description", typeof(Resources))]
    public virtual ProjectIDInformation BugTrackerProjectID
    {
      get
      {
        // This call sometimes needs more than 10 seconds.
        // Only use it in a context, where it's OK, if it takes a while.
        // E.g. in a form that's shown when an external program finishes.

        var ppgp = new ProjectPropertyGridProvider(
          Module, Settings.RootSettingsProvider);
        var bta = new BugTrackerApi.Common.BugTrackerApi(tryToGetRealisticBtas(ppgp));
        int intProjectId = ConvertHelper.ToInt32(Settings.DynamicSettings[SettingsKeyProjectID]);
        return new ProjectIDInformation
        {
          BugTrackerApi = bta,
          ProjectID = intProjectId,
          ProjectPropertyGridProvider = ppgp,
        };
      }
      set
      {
        // A null value stores 0, the "no project selected" value, as on the project provider.
        Settings.DynamicSettings[SettingsKeyProjectID] =
          (value == null) ? 0 : value.ProjectID;
      }
    }
    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDescription("SR_AdvancedSettings_Description", typeof(Resources))]
    [LocalizableDisplayName("SR_AdvancedSettings_DisplayName", typeof(Resources))]
    public virtual AdvancedSettingsInformation BugTrackerAdvancedSettings
    {
      get
      {
        // This call sometimes needs more than 10 seconds.
        // Only use it in a context, where it's OK, if it takes a while.
        // E.g. in a form that's shown when an external program finishes.

        var ppgp = new ProjectPropertyGridProvider(
          Module, Settings.RootSettingsProvider);

        // need the dummy for the supported settings !!!
        var btaDummy = new BugTrackerApi.Common.BugTrackerApi(createDummyBtas(ppgp));
        var bta = new BugTrackerApi.Common.BugTrackerApi(tryToGetRealisticBtas(ppgp));
        var result = btaDummy.GetSupportedAdvancedSettingsNames(
          new AdvancedSettingsNamesInformation());
        var info = new AdvancedSettingsInformation(
          ppgp, // the parent provider (type of a ProjectPropertyGridProvider)
          bta,
          Module,
          result.Names)
        {
          // at least this property needs to be set
          AdvancedSettings = DeserializeDictionary(Settings
            .DynamicSettings[SettingsKeyAdvancedSettings] as string)
        };
        return info;
      }
      set
      {
        Settings.DynamicSettings[SettingsKeyAdvancedSettings] =
          SerializeDictionary(value == null ? null : value.AdvancedSettings);
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDescription("SR_BugEnteringFieldInfos_Description", typeof(Resources))]
    [LocalizableDisplayName("SR_BugEnteringFieldInfos_DisplayName", typeof(Resources))]
    public virtual ConfigureBugEnteringFieldInfoCollection BugEnteringFieldInfos
    {
      get
      {
        var ppgp = new ProjectPropertyGridProvider(
          Module, Settings.RootSettingsProvider);
        var btaDummy = new BugTrackerApi.Common.BugTrackerApi(createDummyBtas(ppgp));
        var bta = new BugTrackerApi.Common.BugTrackerApi(tryToGetRealisticBtas(ppgp));
        var result = btaDummy.GetSupportedAdvancedSettingsNames(new AdvancedSettingsNamesInformation());

        // this collection reads it's data out of settings
        var xml = Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos];
        // This container provider is the settings owner, and ppgp supplies the connection. The
        // last argument true marks the collection as container-level.
        var collection = new ConfigureBugEnteringFieldInfoCollection(
          this,
          ppgp,
          bta,
          Module,
          result.Names,
          // this property grid provider is used to handle a test container
          // => set last parameter to true
          true);
        // The XML is null when the container has no stored fields or holds no string.
        collection.LoadFromXml(xml as string);
        return collection;
      }
      set
      {
        // Assigning null stores null for this container only. Project-level fields stay untouched.
        Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos] =
          value == null ? null : value.SaveToXml();
      }
    }
    #endregion

    /// <summary>
    /// These wrappers reuse the project provider's logic, so placeholder and fallback rules are the
    /// same at both levels.
    /// </summary>
    private static BugTrackerApiSettings createDummyBtas(ProjectPropertyGridProvider ppgp)
    {
      return ppgp.CreateDummyBtas();
    } // createDummyBtas

    private static BugTrackerApiSettings tryToGetRealisticBtas(ProjectPropertyGridProvider ppgp)
    {
      return ppgp.TryToGetRealisticBtas();
    } // tryToGetRealisticBtas
  } // TestContainerPropertyGridProvider
} // ns
