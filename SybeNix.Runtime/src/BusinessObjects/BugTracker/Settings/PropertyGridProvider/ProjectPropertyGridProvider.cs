/*
 * Exposes the bug tracker settings of one project as properties for a property grid. Each property
 * reads and writes one key in the inherited Settings.DynamicSettings store, and the Localizable
 * attributes supply its category, name and description. Simple values are converted on read, while
 * the password and token are stored encrypted and decrypted when read. The compound properties
 * build BugTrackerApi instances from two settings objects. CreateDummyBtas uses placeholder
 * credentials and only asks which advanced settings exist or how they are described.
 * TryToGetRealisticBtas combines the current user's credentials with the project's and is handed
 * to the returned editor objects. Every getter builds its objects again, and each setter stores
 * only the part that persists: an int, a serialized dictionary or XML.
 */
using System.ComponentModel;
using System;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.PlugIn;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.Modules.BugTracker.FormFields;
using SybeNix.Runtime.Code.Helper;
using Ralvenor.VoyagerLibrary.Tools;

using BugTrackerApi.Common;

using BTA = BugTrackerApi.Common.Params;
using SybeNix.Runtime.Code.Modules.BugTracker.BugEnteringFields;
using SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider
{
  /// <summary>
  /// data transfer class to encapsulate the settings for the single project.
  /// </summary>
  public class ProjectPropertyGridProvider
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
    public ProjectPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
      : base(module, settings)
    {
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Used Bugtracker use formular to enter a bug.
    /// </summary>
    [DefaultValue(false)]
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_BugTrackerUseFormToEnterBug_DisplayName", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableDescription("SR_BugTrackerUseFormToEnterBug_Description", typeof(Resources))]
    public bool BugTrackerUseFormToEnterBug
    {
      get
      {
        // The stored value is an untyped object, so it goes through ConvertHelper.ToBoolean. The
        // DefaultValue(false) attribute only tells the property grid which value counts as
        // unchanged and is not applied here.
        return ConvertHelper.ToBoolean(Settings.DynamicSettings["BugTracker-UseFormToEnterBug"]);
      }
      set
      {
        // The bool is stored boxed under the same literal key the getter reads, so both accessors
        // must keep that string identical or writes will not be seen on read.
        Settings.DynamicSettings["BugTracker-UseFormToEnterBug"] = value;
      }
    }


    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_BugTrackerIsActive_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_BugTrackerIsActive_Description", typeof(Resources))]
    public bool BugTrackerIsActive
    {
      get
      {
        return ConvertHelper.ToBoolean(Settings.DynamicSettings["BugTracker-IsActive"]);
      }
      set
      {
        Settings.DynamicSettings["BugTracker-IsActive"] = value;
      }
    }



    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableDisplayName("SR_UseTheUserLoginNameAsAuthorName_DisplayName", typeof(Resources))]
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDescription("SR_UseTheUserLoginNameAsAuthorName_Description", typeof(Resources))]
    public bool UseUserLoginNameAsAuthorName
    {
      get
      {
        // This key comes from the inherited constant rather than a literal, so any other code
        // using SettingsKeyUseUserLoginNameAsAuthorName reads the same stored value.
        return ConvertHelper.ToBoolean(Settings.DynamicSettings[SettingsKeyUseUserLoginNameAsAuthorName]);
      }
      set
      {
        Settings.DynamicSettings[SettingsKeyUseUserLoginNameAsAuthorName] = value;
      }
    }



    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [DefaultValue(false)]
    [LocalizableDisplayName("SR_UseTheUserLoginNameAsUserName_DisplayName", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableDescription("SR_UseTheUserLoginNameAsUserName_Description", typeof(Resources))]
    public bool UseUserLoginNameAsUserName
    {
      get
      {
        return ConvertHelper.ToBoolean(Settings.DynamicSettings[SettingsKeyUseUserLoginNameAsUserName]);
      }
      set
      {
        Settings.DynamicSettings[SettingsKeyUseUserLoginNameAsUserName] = value;
      }
    }


    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    [LocalizableDisplayName("SR_BugtrackerType_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_BugtrackerType_Description", typeof(Resources))]
    [DefaultValue(default(BugTrackerType))]
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    public BugTrackerType BugtrackerType
    {
      get
      {
        // The enum is kept as an int. A C# cast to an enum accepts any int, so a stored number
        // with no matching member comes back as an undefined enum value. The 0 passed here equals
        // default(BugTrackerType), the value named in DefaultValue.
        return (BugTrackerType)ConvertHelper
          .ToInt32(Settings.DynamicSettings["BugTracker-BugtrackerType"], 0);
      }
      set
      {
        // The value is written as an int so that the getter's ToInt32 reads back the same number.
        Settings.DynamicSettings["BugTracker-BugtrackerType"] = (int)value;
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [DefaultValue(false)]
    [LocalizableDescription("SR_AllowMultipleBugsPerTestCase_Description", typeof(Resources))]
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_AllowMultipleBugsPerTestCase_DisplayName", typeof(Resources))]
    public bool AllowMultipleBugsPerTestCase
    {
      get
      {
        return ConvertHelper.ToBoolean(Settings.DynamicSettings["BugTracker-AllowMultipleBugsPerTestCase"]);
      }
      set
      {
        Settings.DynamicSettings["BugTracker-AllowMultipleBugsPerTestCase"] = value;
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [DefaultValue(false)]
    [LocalizableDescription("SR_EnableImportFromBugTracker_Description", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_EnableImportFromBugTracker_DisplayName", typeof(Resources))]
    public bool EnableImportFromBugTracker
    {
      get
      {
        return ConvertHelper.ToBoolean(Settings.DynamicSettings["BugTracker-EnableImportFromBugTracker"]);
      }
      set
      {
        Settings.DynamicSettings["BugTracker-EnableImportFromBugTracker"] = value;
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [DefaultValue("")]
    [LocalizableDisplayName("SR_BugTrackerRootUrl_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_BugTrackerRootUrl_Description", typeof(Resources))]
    [LocalizableCategory("SR_URLs_Category", typeof(Resources))]
    public string BugTrackerRootUrl
    {
      get
      {
        // The `as string` cast yields null when the key is absent or holds a non-string, so
        // callers can get null even though the grid's DefaultValue is "".
        return Settings.DynamicSettings["BugTracker-RootUrl"] as string;
      }
      set
      {
        Settings.DynamicSettings["BugTracker-RootUrl"] = value;
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableCategory("SR_WebService_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_BugTrackerWebServiceUrl_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_BugTrackerWebServiceUrl_Description", typeof(Resources))]
    [DefaultValue("")]
    public string BugTrackerWebServiceUrl
    {
      get
      {
        return Settings.DynamicSettings["BugTracker-WebServiceUrl"] as string;
      }
      set
      {
        Settings.DynamicSettings["BugTracker-WebServiceUrl"] = value;
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [DefaultValue("")]
    [LocalizableDisplayName("SR_BugTrackerRawTicketUrl_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_BugTrackerRawTicketUrl_Description", typeof(Resources))]
    [LocalizableCategory("SR_URLs_Category", typeof(Resources))]
    public string BugTrackerRawTicketUrl
    {
      get
      {
        return Settings.DynamicSettings["BugTracker-RawTicketUrl"] as string;
      }
      set
      {
        Settings.DynamicSettings["BugTracker-RawTicketUrl"] = value;
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableDisplayName("SR_BugTrackerRawProjectUrl_DisplayName", typeof(Resources))]
    [LocalizableCategory("SR_URLs_Category", typeof(Resources))]
    [LocalizableDescription("SR_BugTrackerRawProjectUrl_Description", typeof(Resources))]
    [DefaultValue("")]
    public string BugTrackerRawProjectUrl
    {
      get
      {
        return Settings.DynamicSettings["BugTracker-RawProjectUrl"] as string;
      }
      set
      {
        Settings.DynamicSettings["BugTracker-RawProjectUrl"] = value;
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableDescription("SR_BugTrackerUserName_Description", typeof(Resources))]
    [DefaultValue("")]
    [LocalizableCategory("SR_WebService_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_BugTrackerUserName_DisplayName", typeof(Resources))]
    public string BugTrackerUserName
    {
      get
      {
        return Settings.DynamicSettings[SettingsKeyUserName] as string;
      }
      set
      {
        Settings.DynamicSettings[SettingsKeyUserName] = value;
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_ProjectBugTrackerProjectID_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_ProjectBugTrackerProjectID_Description", typeof(Resources))]
    public virtual ProjectIDInformation BugTrackerProjectID
    {
      // Each read constructs a new BugTrackerApi from TryToGetRealisticBtas, which itself builds a
      // user-level provider, so the delay warned about below applies to every access.
      get
      {
        // This call sometimes needs more than 10 seconds.
        // Only use it in a context, where it's OK, if it takes a while.
        // E.g. in a form that's shown when an external program finishes.

        var bta = new BugTrackerApi.Common.BugTrackerApi(TryToGetRealisticBtas());
        // The ID is stored as a plain int under the inherited SettingsKeyProjectID key.
        int intProjectId = ConvertHelper.ToInt32(Settings.DynamicSettings[SettingsKeyProjectID]);
        // The result bundles the API instance, the stored ID and this provider. Only ProjectID is
        // written back by the setter; the other two members exist for whoever edits the object.
        return new ProjectIDInformation
        {
          BugTrackerApi = bta,
          ProjectID = intProjectId,
          ProjectPropertyGridProvider = this,
        };
      }
      set
      {
        // A null value stores 0 instead of null, so after any write the key holds an int.
        Settings.DynamicSettings[SettingsKeyProjectID] =
          (value == null) ? 0 : value.ProjectID;
      }
    }
    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_AdvancedSettings_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_AdvancedSettings_Description", typeof(Resources))]
    public virtual AdvancedSettingsInformation BugTrackerAdvancedSettings
    {
      get
      {
        // This call sometimes needs more than 10 seconds.
        // Only use it in a context, where it's OK, if it takes a while.
        // E.g. in a form that's shown when an external program finishes.

        // need the dummy for the supported settings !!!
        var btaDummy = new BugTrackerApi.Common.BugTrackerApi(CreateDummyBtas());
        // The realistic API goes into the returned object for later calls. The dummy API is used
        // only to learn which setting names are supported.
        var bta = new BugTrackerApi.Common.BugTrackerApi(TryToGetRealisticBtas());
        // The supported names are asked of the dummy instance, whose credentials are placeholders,
        // so this list is obtained without the user's or project's login data.
        var result = btaDummy.GetSupportedAdvancedSettingsNames(
          new BTA.AdvancedSettingsNamesInformation());
        // This provider is passed as the parent, which TestContainerPropertyGridProvider mirrors
        // by passing a project provider in the same position.
        var info = new AdvancedSettingsInformation(
          this, // the parent provider (type of a ProjectPropertyGridProvider)
          bta,
          Module,
          result.Names)
        {
          // at least this property needs to be set
          AdvancedSettings = DeserializeDictionary(Settings
            .DynamicSettings[SettingsKeyAdvancedSettings] as string)
        };
        // AdvancedSettings is filled from the string stored under SettingsKeyAdvancedSettings, and
        // a missing or non-string value reaches DeserializeDictionary as null.
        return info;
      }
      set
      {
        // Only the dictionary is persisted. A null value passes null into SerializeDictionary, and
        // whatever it returns is stored.
        Settings.DynamicSettings[SettingsKeyAdvancedSettings] =
          SerializeDictionary(value == null ? null : value.AdvancedSettings);
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableDescription("SR_Information_Description", typeof(Resources))]
    [LocalizableDisplayName("SR_Information_DisplayName", typeof(Resources))]
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    public virtual AdvancedSettingsDescription BugTrackerInformation
    {
      get
      {
        // This read-only property uses only the dummy settings, so it never consults user or
        // project credentials.
        var btaDummy = new BugTrackerApi.Common.BugTrackerApi(CreateDummyBtas());
        // need the dummy for the description !!!
        var result = btaDummy.GetAdvancedSettingValuesDescription(new BTA.AdvancedSettingValuesDescriptionInformation());
        // A null or empty description from the API is replaced by the localized fallback text from
        // Resources.
        return new AdvancedSettingsDescription(Module,
          string.IsNullOrEmpty(result.Description)
          ? Resources.ProjectPropertyGridProvider_BugTrackerInformation__No_additional_information_available_
          : result.Description
          );
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableDescription("SR_BugTrackerPassword_Description", typeof(Resources))]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [LocalizableCategory("SR_WebService_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_BugTrackerPassword_DisplayName", typeof(Resources))]
    public string BugTrackerPassword
    {
      get
      {
        // The stored string is handed to PasswordHelper.SafeDecryptPassword, and
        // PasswordPropertyText(true) makes the grid mask the returned text.
        return PasswordHelper.SafeDecryptPassword(Settings.DynamicSettings[SettingsKeyPassword] as string);
      }
      set
      {
        // What lands in the store is the output of CryptoHelper.Encrypt, not the entered text. The
        // getter's decrypt call has to stay matched to this encryption.
        Settings.DynamicSettings[SettingsKeyPassword] = CryptoHelper.Encrypt(value);
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableDisplayName("SR_BugTrackerSecurityToken_DisplayName", typeof(Resources))]
    [LocalizableCategory("SR_WebService_Category", typeof(Resources))]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [LocalizableDescription("SR_BugTrackerSecurityToken_Description", typeof(Resources))]
    public string BugTrackerSecurityToken
    {
      get
      {
        // The decrypted token is also what TryToGetRealisticBtas passes as TokenString.
        return PasswordHelper.SafeDecryptPassword(
          Settings.DynamicSettings["BugTracker-BugTrackerSecurityToken"] as string);
      }
      set
      {
        // The token is stored the same way as the password, but under a literal key instead of a
        // SettingsKey constant.
        Settings.DynamicSettings["BugTracker-BugTrackerSecurityToken"] =
          CryptoHelper.Encrypt(value);
      }
    }

    /// <summary>
    /// Description for the UI property.
    /// </summary>
    [LocalizableCategory("SR_General_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_BugEnteringFieldInfos_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_BugEnteringFieldInfos_Description", typeof(Resources))]
    public virtual ConfigureBugEnteringFieldInfoCollection BugEnteringFieldInfos
    {
      get
      {
        // The dummy instance only serves the GetSupportedAdvancedSettingsNames call two lines
        // below.
        var btaDummy = new BugTrackerApi.Common.BugTrackerApi(CreateDummyBtas());
        var bta = new BugTrackerApi.Common.BugTrackerApi(TryToGetRealisticBtas());
        var result = btaDummy.GetSupportedAdvancedSettingsNames(new BTA.AdvancedSettingsNamesInformation());

        // this collection reads it's data out of settings
        var xml = Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos];
        // This provider is passed twice, once as the owning provider and once as the project
        // provider. The final false marks the collection as belonging to a project, whereas the
        // test container version passes true.
        var collection = new ConfigureBugEnteringFieldInfoCollection(
          this,
          this,
          bta,
          Module,
          result.Names,
          false);
        // When the key is missing or holds a non-string, LoadFromXml receives null.
        collection.LoadFromXml(xml as string);
        return collection;
      }
      set
      {
        // The collection's SaveToXml output is stored as is, and a null value clears the key to
        // null.
        Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos] =
          value == null ? null : value.SaveToXml();
      }
    }
    #endregion

    internal BugTrackerApiSettings CreateDummyBtas()
    {
      var btas = new BugTrackerApiSettings
      {
        UserName = "dummy",
        Password = "dummy",
        AuthorUserName = "dummy",
        AuthorPassword = "dummy",
        WebServiceUrl = string.IsNullOrEmpty(BugTrackerWebServiceUrl) ? "http://dummy" : BugTrackerWebServiceUrl,
        Type = BugtrackerType,
        TokenString = Guid.NewGuid().ToString(),
        Logging = delegate(string msg)
        {
          ((Logger)LogCentral.Current).LogInfo(string.Format("[BT-API CDB] {0}", msg));
        },
      };
      return btas;
    } // CreateDummyBtas

    /// <summary>
    /// Credentials are resolved user first, project second. If the user-level lookup, after
    /// MakeEmptyToNull, gives a name, that name is used. If it gives null, the project-level
    /// LookupBugTrackerUserName result is used. If that is empty too, the name becomes "dummy"
    /// below. The password follows the same chain.
    /// </summary>
    internal BugTrackerApiSettings TryToGetRealisticBtas()
    {
      // The user-level provider is built over Module.Project.Settings.CurrentUser, so this method
      // needs a module whose project and current user are reachable.
      var ppgpUser = new UserPropertyGridProvider(
        Module, Module.Project.Settings.CurrentUser);
      // first, try to use the dummy with corrected user name/password.
      var btas = new BugTrackerApiSettings
      {
        UserName = MakeEmptyToNull(ppgpUser.LookupBugTrackerUserName())
          ?? LookupBugTrackerUserName(),
        Password = MakeEmptyToNull(ppgpUser.LookupBugTrackerPassword())
          ?? LookupBugTrackerPassword(),
        AuthorUserName = "dummy",
        AuthorPassword = "dummy",
        WebServiceUrl = BugTrackerWebServiceUrl,
        Type = BugtrackerType,
        TokenString = BugTrackerSecurityToken,
        Logging = delegate(string msg)
        {
          ((Logger)LogCentral.Current).LogInfo(string.Format("[BT-API TTGRB] {0}", msg));
        },
      };
      // If empty, use the dummy values.
      if (string.IsNullOrEmpty(btas.UserName)) { btas.UserName = "dummy"; }
      // Only a null password is replaced, so an empty password from the lookups is passed on as
      // empty. The user name, by contrast, is replaced when either null or empty.
      if (btas.Password == null) { btas.Password = "dummy"; }
      // This is the same URL fallback as in CreateDummyBtas, so neither builder hands a null or
      // empty URL to BugTrackerApi.
      if (string.IsNullOrEmpty(btas.WebServiceUrl)) { btas.WebServiceUrl = "http://dummy"; }
      // The token is the decrypted security token as stored, with no placeholder substitution, and
      // the author fields are "dummy" in both builders.
      return btas;
    } // TryToGetRealisticBtas
  } // ProjectPropertyGridProvider
} // ns
