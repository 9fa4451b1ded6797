/*
 * Presents a project's bug tracker configuration as editable properties, each backed by one entry
 * in the project's dynamic settings, and turns that data into connection settings for
 * BugTrackerApi. Flags are written as bools and read back through ConvertHelper with a fixed
 * fallback, the tracker type is kept as an int, and the URL and name strings are read with "as
 * string". TryToGetRealisticBtas is the main assembly point: it layers optional personal
 * credentials over project values and fills gaps with placeholders. CreateProjectConnection,
 * IsUsable, BugTrackerInformation and the BugTrackerApi property all call it afresh on every use,
 * so none of them caches a connection. Turning on either login-name reuse flag passes through
 * SetProjectCredentialReuse, which rejects it for projects with password verifiers.
 */
using System;
using System.ComponentModel;
using System.Linq;

using BugTrackerApi.Common;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;

using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

using ServiceInformation = SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.AdvancedSettingsDescription;
using BugTrackerProperties = SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using BugTrackerApi.Common.Params;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
   /// <summary>
   /// Project-level bug tracker settings shown in a property grid; values live in the project's
   /// dynamic settings under "BugTracker-" keys, and the password and token are stored encrypted.
   /// </summary>
   public class ProjectPropertyGridProvider : BugTrackerPropertyGridProviderBase
   {
      /// <summary>
      /// Hidden from the grid and from designer serialization because it has no key of its own and
      /// is only read out of the advanced settings.
      /// </summary>
      [Browsable( false )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public Guid? AzureDevOpsProjectId
      {
         get
         {
            // Only the Value part of what BugTrackerHelper.SplitValue returns for the stored entry
            // is parsed, so the rest of the raw entry plays no part in the id.
            string rawValue;
            // Returns null when the key is missing, the value part does not parse as a Guid, or it
            // parses to Guid.Empty, so callers never see an all-zero id.
            if ( !LookupBugTrackerAdvancedSettings().TryGetValue( "AzureDevOps.ProjectId", out rawValue )
               || !Guid.TryParse( BugTrackerHelper.SplitValue( rawValue ).Value, out var projectId )
               || projectId == Guid.Empty )
            {
               return null;
            }

            return projectId;
         }
      }

      /// <summary>
      /// Builds settings filled with placeholder credentials and a fresh random token, for use when
      /// only the tracker type and address matter; the real URL is kept when one is set.
      /// </summary>
      internal BugTrackerApiSettings CreateDummyBtas()
      {
         // Reads no stored credentials, token or advanced settings, and always attaches logging
         // with a "CDB" tag. Backend storage and proxy settings are wired exactly as for a real
         // connection, so only the tracker type, URL and module wiring carry real data. Each call
         // gets a new random token string.
         return new BugTrackerApiSettings
         {
            UserName = "dummy",
            Password = "dummy",
            AuthorUserName = "dummy",
            AuthorPassword = "dummy",
            WebServiceUrl = String.IsNullOrEmpty( BugTrackerWebServiceUrl ) ? "http://dummy" : BugTrackerWebServiceUrl,
            Type = BugtrackerType,
            TokenString = Guid.NewGuid().ToString(),
            Logging = ( x, s ) => LogCentral.Current.LogInfo( String.Format( "[BT-API CDB - {1}] {0}", x, s ) ),
            BackendStorage = (IBugTrackerApiSettingsBackendStorage)Module.Project.Settings.DynamicSettings,
            BugTrackerHttpProxyProtector =
               new BugTrackerHttpProxyProtector { Proxy = Module.Proxy, DoProxyProtect = Module.DoProxyProtect }
         };
      }

      /// <summary>
      /// Gives a result that depends only on project-level values, so it is the same whichever user
      /// is logged in. Each call creates a new API object that the caller owns.
      /// </summary>
      public BugTrackerApi.Common.BugTrackerApi CreateProjectConnection()
      {
         // Always uses the project credentials, never the current user's, and skips logging.
         var btas = TryToGetRealisticBtas( withLogging: false, preferPersonalCredentials: false );
         // Returns null rather than an API object when the settings are not usable.
         if ( !btas.IsUseAble )
         {
            return null;
         }

         return new BugTrackerApi.Common.BugTrackerApi( btas );
      }

      /// <summary>
      /// Builds settings from stored values, with the current user's own credentials taking
      /// precedence when preferPersonalCredentials is true; missing values get placeholders so the
      /// object is never left with an empty user name or URL.
      /// </summary>
      internal BugTrackerApiSettings TryToGetRealisticBtas(
         bool withLogging = true,
         bool preferPersonalCredentials = true )
      {
         // Personal lookup is skipped entirely when preferPersonalCredentials is false, so the ?.
         // chains below yield null and fall back to project values.
         var userPgp = preferPersonalCredentials
            ? new UserPropertyGridProvider( Module, Module.GetUser() )
            : null;
         // A personal value is passed through MakeEmptyToNull before ??. A null personal value, or
         // no lookup at all when userPgp is null, falls through to the project's lookup. For
         // example, with preferPersonalCredentials false, UserName is just
         // LookupBugTrackerUserName(). Author credentials are always the placeholders here.
         var result = new BugTrackerApiSettings
         {
            UserName = MakeEmptyToNull( userPgp?.LookupBugTrackerUserName() ) ?? LookupBugTrackerUserName(),
            Password = MakeEmptyToNull( userPgp?.LookupBugTrackerPassword() ) ?? LookupBugTrackerPassword(),
            AuthorUserName = "dummy",
            AuthorPassword = "dummy",
            WebServiceUrl = BugTrackerWebServiceUrl,
            Type = BugtrackerType,
            TokenString = BugTrackerSecurityToken,
            AdvancedSettings = BugtrackerType == BugTrackerType.AzureDevOps
               ? LookupBugTrackerAdvancedSettings().ToDictionary( item => item.Key,
                  item => item.Value,
                  StringComparer.OrdinalIgnoreCase )
               : null,
            BackendStorage = (IBugTrackerApiSettingsBackendStorage)Module.Project.Settings.DynamicSettings,
            BugTrackerHttpProxyProtector =
               new BugTrackerHttpProxyProtector { Proxy = Module.Proxy, DoProxyProtect = Module.DoProxyProtect }
         };

         // When withLogging is false, Logging is left unset, so CreateProjectConnection and the
         // BugTrackerApi property yield silent connections.
         if ( withLogging )
         {
            // The format puts the second argument in the tag and the first after it. A message
            // "connected" with "Init" gives "[BT-API TTGRB - Init] connected".
            result.Logging = ( x, s ) => LogCentral.Current.LogInfo( String.Format( "[BT-API TTGRB - {1}] {0}", x, s ) );
         }

         // An empty user name becomes the placeholder, but a password is replaced only when null,
         // so an empty password is kept as entered.
         if ( String.IsNullOrEmpty( result.UserName ) )
         {
            result.UserName = "dummy";
         }

         if ( result.Password == null )
         {
            result.Password = "dummy";
         }

         if ( String.IsNullOrEmpty( result.WebServiceUrl ) )
         {
            result.WebServiceUrl = "http://dummy";
         }

         return result;
      }

      /// <summary>
      /// The module is handed to the base unchanged and storage comes from settings.
      /// ReusesProjectCredentials passes null for module and a Project as settings when it only
      /// needs to read flags.
      /// </summary>
      public ProjectPropertyGridProvider( IBugTrackerModuleBase module, Projects.Settings.IDynamicSettingsProvider settings )
         : base( module, settings )
      {
      }

      #region SR: Settings for the connection to the bug tracker

      /// <summary>
      /// Uses the base class's static TryToGetRealisticBtas overload, with the provider as
      /// argument, instead of this class's instance method.
      /// </summary>
      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerCustomSettings_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerCustomSettings_Description", typeof( Resources ) )]
      public virtual BugTrackerProperties.CustomSettingsInformation BugTrackerCustomSettings
      {
         get
         {
            // For this class GetProjectPropertyGridProvider returns this instance.
            var projectBugTrackerSettingsProvider = GetProjectPropertyGridProvider();

            // A new API object is built on every read of this property.
            var bugTrackerApi = new BugTrackerApi.Common.BugTrackerApi(
               BugTrackerPropertyGridProviderBase.TryToGetRealisticBtas( projectBugTrackerSettingsProvider ) );

            // Pairs the fresh API object with the project provider in one value that the grid
            // shows as a single entry.
            return new BugTrackerProperties.CustomSettingsInformation
            {
               BugTrackerApi = bugTrackerApi,
               ProjectPropertyGridProvider = projectBugTrackerSettingsProvider,
            };
         }
      }

      /// <summary>
      /// DefaultValue(false) matches the getter's fallback, so a property grid treats a missing key
      /// as the default and does not show it as changed.
      /// </summary>
      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerUseFormToEnterBug_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerUseFormToEnterBug_Description", typeof( Resources ) )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      [DefaultValue( false )]
      public bool BugTrackerUseFormToEnterBug
      {
         // A missing or unconvertible value reads as false.
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings["BugTracker-UseFormToEnterBug"] ); }
         set { Settings.DynamicSettings["BugTracker-UseFormToEnterBug"] = value; }
      }

      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerUploadAttachmentsWithoutBugEnterForm_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerUploadAttachmentsWithoutBugEnterForm_Description", typeof( Resources ) )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      [DefaultValue( false )]
      public bool BugTrackerUploadAttachmentsWithoutBugEnterForm
      {
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings["BugTracker-UploadAttachmentsWithoutBugEnterForm"] ); }
         set { Settings.DynamicSettings["BugTracker-UploadAttachmentsWithoutBugEnterForm"] = value; }
      }

      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerIsActive_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerIsActive_Description", typeof( Resources ) )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      [DefaultValue( false )]
      public bool BugTrackerIsActive
      {
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings["BugTracker-IsActive"] ); }
         set { Settings.DynamicSettings["BugTracker-IsActive"] = value; }
      }

      /// <summary>
      /// MyEnumDescriptionConverter, below, offers the choices sorted alphabetically rather than in
      /// declaration order.
      /// </summary>
      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugtrackerType_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugtrackerType_Description", typeof( Resources ) )]
      [TypeConverter( typeof( MyEnumDescriptionConverter ) )]
      public BugTrackerType BugtrackerType
      {
         // A missing value reads as 0 cast to BugTrackerType; the value is stored as its int.
         get { return (BugTrackerType)ConvertHelper.ToInt32( Settings.DynamicSettings["BugTracker-BugtrackerType"], 0 ); }
         // Storing the int means ToInt32 restores the same member on read. Renaming a member keeps
         // stored values valid, but renumbering the enum would change what they mean.
         set { Settings.DynamicSettings["BugTracker-BugtrackerType"] = (int)value; }
      }

      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_AllowMultipleBugsPerTestCase_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_AllowMultipleBugsPerTestCase_Description", typeof( Resources ) )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      [DefaultValue( false )]
      public bool AllowMultipleBugsPerTestCase
      {
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings["BugTracker-AllowMultipleBugsPerTestCase"] ); }
         set { Settings.DynamicSettings["BugTracker-AllowMultipleBugsPerTestCase"] = value; }
      }

      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_UseTitleFromTestCase_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_UseTitleFromTestCase_Description", typeof( Resources ) )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      [DefaultValue( true )]
      public bool UseTitleFromTestCase
      {
         // Unlike most flags here, a missing value reads as true, matching DefaultValue(true).
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings["BugTracker-UseTitleFromTestCase"], true ); }
         set { Settings.DynamicSettings["BugTracker-UseTitleFromTestCase"] = value; }
      }

      /// <summary>
      /// Same true fallback as UseTitleFromTestCase, kept in step with DefaultValue(true).
      /// </summary>
      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_UseDescriptionFromTestCase_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_UseDescriptionFromTestCase_Description", typeof( Resources ) )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      [DefaultValue( true )]
      public bool UseDescriptionFromTestCase
      {
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings["BugTracker-UseDescriptionFromTestCase"], true ); }
         set { Settings.DynamicSettings["BugTracker-UseDescriptionFromTestCase"] = value; }
      }

      /// <summary>
      /// Missing value reads as false, matching DefaultValue(false).
      /// </summary>
      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_EnableImportTestRunCommentsFromBugTracker_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_EnableImportTestRunCommentsFromBugTracker_Description", typeof( Resources ) )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      [DefaultValue( false )]
      public bool EnableImportTestRunCommentsFromBugTracker
      {
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings["BugTracker-EnableImportTestRunCommentsFromBugTracker"] ); }
         set { Settings.DynamicSettings["BugTracker-EnableImportTestRunCommentsFromBugTracker"] = value; }
      }

      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_EnableTestCaseImportFromBugTracker_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_EnableTestCaseImportFromBugTracker_Description", typeof( Resources ) )]
      [DefaultValue( true )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      public bool EnableTestCaseImportFromBugTracker
      {
         // A missing value reads as true, matching DefaultValue(true).
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings["BugTracker-EnableTestCaseImportFromBugTracker"], true ); }
         set { Settings.DynamicSettings["BugTracker-EnableTestCaseImportFromBugTracker"] = value; }
      }

      [LocalizableCategory( "SR_URLs_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerRootUrl_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerRootUrl_Description", typeof( Resources ) )]
      [DefaultValue( "" )]
      public string BugTrackerRootUrl
      {
         // Returns null when the key is absent or the stored value is not a string.
         get { return Settings.DynamicSettings["BugTracker-RootUrl"] as string; }
         set { Settings.DynamicSettings["BugTracker-RootUrl"] = value; }
      }

      [LocalizableCategory( "SR_WebService_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerWebServiceUrl_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerWebServiceUrl_Description", typeof( Resources ) )]
      [DefaultValue( "" )]
      public string BugTrackerWebServiceUrl
      {
         get { return Settings.DynamicSettings["BugTracker-WebServiceUrl"] as string; }
         set { Settings.DynamicSettings["BugTracker-WebServiceUrl"] = value; }
      }

      /// <summary>
      /// Stored exactly as entered. It reads as null under the same rule as BugTrackerRootUrl.
      /// </summary>
      [LocalizableCategory( "SR_URLs_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerRawTicketUrl_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerRawTicketUrl_Description", typeof( Resources ) )]
      [DefaultValue( "" )]
      public string BugTrackerRawTicketUrl
      {
         get { return Settings.DynamicSettings["BugTracker-RawTicketUrl"] as string; }
         set { Settings.DynamicSettings["BugTracker-RawTicketUrl"] = value; }
      }

      /// <summary>
      /// Same storage and null rule as BugTrackerRawTicketUrl, under its own key.
      /// </summary>
      [LocalizableCategory( "SR_URLs_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerRawProjectUrl_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerRawProjectUrl_Description", typeof( Resources ) )]
      [DefaultValue( "" )]
      public string BugTrackerRawProjectUrl
      {
         get { return Settings.DynamicSettings["BugTracker-RawProjectUrl"] as string; }
         set { Settings.DynamicSettings["BugTracker-RawProjectUrl"] = value; }
      }

      /// <summary>
      /// Uses the inherited SettingsKeyUserName key rather than a literal "BugTracker-" string like
      /// the properties around it.
      /// </summary>
      [LocalizableCategory( "SR_WebService_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerUserName_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerUserName_Description", typeof( Resources ) )]
      [DefaultValue( "" )]
      public string BugTrackerUserName
      {
         get { return Settings.DynamicSettings[SettingsKeyUserName] as string; }
         set { Settings.DynamicSettings[SettingsKeyUserName] = value; }
      }

      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_Information_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_Information_Description", typeof( Resources ) )]
      public virtual ServiceInformation BugTrackerInformation
      {
         get
         {
            // Uses the user's personal credentials and logging, and asks the tracker for its
            // capabilities on every read; an empty description falls back to a localized "no
            // additional information" text.
            var btas = TryToGetRealisticBtas( withLogging: true, preferPersonalCredentials: true );
            // The object exists only for this one capabilities query and is dropped after the
            // getter returns.
            var deviceForGettingCapabilities = new BugTrackerApi.Common.BugTrackerApi( btas );
            // GetCapabilities receives the advanced settings as LookupBugTrackerAdvancedSettings
            // returns them, not the case-insensitive copy that TryToGetRealisticBtas builds.
            var capabilities =
               deviceForGettingCapabilities.GetCapabilities(
                  new CapabilitiesInformation { AdvancedSettings = LookupBugTrackerAdvancedSettings() } );
            string informationString = capabilities.AdvancedSettingValuesDescription;
            // ServiceInformation is the alias for AdvancedSettingsDescription declared in the
            // usings.
            return new ServiceInformation( Module, String.IsNullOrEmpty( informationString ) ? Resources.ProjectPropertyGridProvider_BugTrackerInformation__No_additional_information_available_ : informationString );
         }
      }

      [LocalizableCategory( "SR_WebService_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerPassword_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerPassword_Description", typeof( Resources ) )]
      [DefaultValue( "" )]
      [PasswordPropertyText( true )]
      public string BugTrackerPassword
      {
         // Stored encrypted; the getter decrypts through SafeDecryptPassword and the setter
         // encrypts on every write.
         get { return Helper.PasswordHelper.SafeDecryptPassword( Settings.DynamicSettings[SettingsKeyPassword] as string ); }
         // Every assigned value goes through Encrypt, including an empty or null one, so what ends
         // up stored for a cleared password depends on CryptoHelper.
         set { Settings.DynamicSettings[SettingsKeyPassword] = Helper.CryptoHelper.Encrypt( value ); }
      }

      [LocalizableCategory( "SR_WebService_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_BugTrackerSecurityToken_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_BugTrackerSecurityToken_Description", typeof( Resources ) )]
      [DefaultValue( "" )]
      [PasswordPropertyText( true )]
      public string BugTrackerSecurityToken
      {
         // Same decrypt-on-read, encrypt-on-write pair as BugTrackerPassword, under a literal key.
         get { return Helper.PasswordHelper.SafeDecryptPassword( Settings.DynamicSettings["BugTracker-BugTrackerSecurityToken"] as string ); }
         set { Settings.DynamicSettings["BugTracker-BugTrackerSecurityToken"] = Helper.CryptoHelper.Encrypt( value ); }
      }

      /// <summary>
      /// Computed rather than stored, so it is hidden from the grid, from IntelliSense and from
      /// designer serialization.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public bool IsUsable
      {
         // Builds full settings, including the user's personal credentials, each time it is read.
         get { return TryToGetRealisticBtas().IsUseAble; }
      }

      /// <summary>
      /// Hidden like IsUsable. Each read gives the caller a separate API object.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public BugTrackerApi.Common.BugTrackerApi BugTrackerApi
      {
         // A new API object is built per read, with personal credentials preferred and without
         // logging.
         get { return new BugTrackerApi.Common.BugTrackerApi( TryToGetRealisticBtas( withLogging: false ) ); }
      }

      // Workflow lists the project keeps instead of the tracker's own (semicolon-separated); null when none is stored.
      [Browsable( false )]
      public string[] OverrideStates => BugTrackerHelper.GetStringArray( Settings.DynamicSettings["BugTracker-OverrideStates"] as string );

      /// <summary>
      /// Same storage format and lookup as OverrideStates, for resolutions.
      /// </summary>
      [Browsable( false )]
      public string[] OverrideResolutions => BugTrackerHelper.GetStringArray( Settings.DynamicSettings["BugTracker-OverrideResolutions"] as string );

      /// <summary>
      /// Same as OverrideStates, for priorities.
      /// </summary>
      [Browsable( false )]
      public string[] OverridePriorities => BugTrackerHelper.GetStringArray( Settings.DynamicSettings["BugTracker-OverridePriorities"] as string );

      /// <summary>
      /// Same as OverrideStates, for severities.
      /// </summary>
      [Browsable( false )]
      public string[] OverrideSeverities => BugTrackerHelper.GetStringArray( Settings.DynamicSettings["BugTracker-OverrideSeverities"] as string );

      /// <summary>
      /// Lets shared base-class code ask any provider for its project provider. At project level,
      /// that is this instance itself.
      /// </summary>
      public override ProjectPropertyGridProvider GetProjectPropertyGridProvider()
      {
         return this;
      }

      /// <summary>
      /// Tells the base class this provider works at project level rather than as a child of one.
      /// </summary>
      protected override bool IsChildMode
      {
         get { return false; }
      }

      /// <summary>
      /// The setter goes through SetProjectCredentialReuse, so assigning true can throw, while the
      /// getter only reads the flag.
      /// </summary>
      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_UseTheUserLoginNameAsAuthorName_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_UseTheUserLoginNameAsAuthorName_Description", typeof( Resources ) )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      [DefaultValue( false )]
      public bool UseUserLoginNameAsAuthorName
      {
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings[SettingsKeyUseUserLoginNameAsAuthorName] ); }
         set { SetProjectCredentialReuse( SettingsKeyUseUserLoginNameAsAuthorName, value ); }
      }

      /// <summary>
      /// Same reuse guard as UseUserLoginNameAsAuthorName, under its own key.
      /// </summary>
      [LocalizableCategory( "SR_General_Category", typeof( Resources ) )]
      [LocalizableDisplayName( "SR_UseTheUserLoginNameAsUserName_DisplayName", typeof( Resources ) )]
      [LocalizableDescription( "SR_UseTheUserLoginNameAsUserName_Description", typeof( Resources ) )]
      [TypeConverter( typeof( BooleanLocalizedConverter ) )]
      [DefaultValue( false )]
      public bool UseUserLoginNameAsUserName
      {
         get { return ConvertHelper.ToBoolean( Settings.DynamicSettings[SettingsKeyUseUserLoginNameAsUserName] ); }
         set { SetProjectCredentialReuse( SettingsKeyUseUserLoginNameAsUserName, value ); }
      }

      internal static bool ReusesProjectCredentials( Projects.Project project )
      {
         // Constructed with a null module only to read two flags from the project settings.
         var pgp = new ProjectPropertyGridProvider( null, project );
         // True when either reuse flag is on. Both read false when their key is missing.
         return pgp.UseUserLoginNameAsUserName || pgp.UseUserLoginNameAsAuthorName;
      }

      /// <summary>
      /// Turning reuse on is refused with an error when the project uses password verifiers;
      /// turning it off is always stored.
      /// </summary>
      private void SetProjectCredentialReuse( string key, bool enabled )
      {
         // Only enabling is checked, so an enabled flag can always be switched off, even on a
         // project that uses password verifiers.
         if ( enabled )
         {
            // When RootSettingsProvider is not a Project, the cast gives null, the check is
            // skipped and the value is written.
            var project = Settings.RootSettingsProvider as Projects.Project;
            if ( project != null && project.UsesPasswordVerifiers )
            {
               // Throws before the write below, so the stored flag keeps its previous value.
               throw Projects.Compatibility.ProjectWriteProtocol.Error( "PasswordVerifierTrackerCredentials", null );
            }
         }

         Settings.DynamicSettings[key] = enabled;
      }
      
      #endregion
   }

   /// <summary>
   /// Lists the enum's standard values sorted alphabetically by their string form.
   /// </summary>
   public sealed class MyEnumDescriptionConverter : EnumDescriptionConverter 
   {
      /// <summary>
      /// Passes the enum type straight to EnumDescriptionConverter.
      /// </summary>
      public MyEnumDescriptionConverter( Type type ) : base( type ) { }
      public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
      {
         // Sorts by each value's ToString, so members declared as Zeta, Alpha are offered as
         // Alpha, Zeta. The sorted list is wrapped in a new collection, and the base collection is
         // only read.
         return new StandardValuesCollection( base.GetStandardValues( context ).Cast<Object>().OrderBy( s => s.ToString() ).ToList() );
      }
   }

}
