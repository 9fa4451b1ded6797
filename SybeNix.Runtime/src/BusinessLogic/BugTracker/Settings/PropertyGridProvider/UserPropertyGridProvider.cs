/*
 * Exposes per-user bug-tracker credentials in a property grid and decides which credentials are
 * actually used. Two pairs are kept in the user's dynamic settings, a web-service login and an
 * author login. Their passwords are written through CryptoHelper.Encrypt and read back through
 * PasswordHelper. The lookup methods first check flags in the root settings provider; when a flag
 * is set, they use the user's own login name and password instead of the stored pair. Each lookup
 * passes its answer through MakeEmptyToNull.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
    /// <summary>
    /// Provides the dynamic settings for the <see cref="User"/> class's property grid.
    /// </summary>
    public class UserPropertyGridProvider : BugTrackerPropertyGridProviderBase
    {
        public UserPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
            : base(module, settings)
        {
			
        }
		
		
        [LocalizableCategory("SR_WebService_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_BugTrackerUserName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_BugTrackerUserName_Description", typeof(Resources))]
        [DefaultValue("")]
        public string BugTrackerUserName
        {
            get { return Settings.DynamicSettings[SettingsKeyUserName] as string; }
            set { Settings.DynamicSettings[SettingsKeyUserName] = value; }
        }

        [LocalizableCategory("SR_WebService_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_BugTrackerPassword_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_BugTrackerPassword_Description", typeof(Resources))]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        public string BugTrackerPassword
        {
            // Decrypts on read and encrypts on write, so after a set the settings hold only the
            // encrypted text; the grid masks the field as a password.
            get { return SybeNix.Runtime.Code.Helper.PasswordHelper.SafeDecryptPassword(Settings.DynamicSettings[SettingsKeyPassword] as string); }
            set { Settings.DynamicSettings[SettingsKeyPassword] = CryptoHelper.Encrypt(value); }
        }

        [LocalizableCategory("SR_General_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_BugTrackerAuthorUserName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_BugTrackerAuthorUserName_Description", typeof(Resources))]
        [DefaultValue("")]
        public string BugTrackerAuthorUserName
        {
            get { return Settings.DynamicSettings[SettingsKeyAuthorUserName] as string; }
            set { Settings.DynamicSettings[SettingsKeyAuthorUserName] = value; }
        }

        [LocalizableCategory("SR_General_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_BugTrackerAuthorPassword_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_BugTrackerAuthorPassword_Description", typeof(Resources))]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        public string BugTrackerAuthorPassword
        {
            get { return SybeNix.Runtime.Code.Helper.PasswordHelper.SafeDecryptPassword(Settings.DynamicSettings[SettingsKeyAuthorPassword] as string); }
            set { Settings.DynamicSettings[SettingsKeyAuthorPassword] = CryptoHelper.Encrypt(value); }
        }

        /// <summary>
        /// When the root author flag is set, the user's login name replaces the stored author name;
        /// the cast requires the settings provider to be a User.
        /// </summary>
        public string LookupBugTrackerAuthorUserName()
        {
            if (ConvertHelper.ToBoolean(Settings.RootSettingsProvider.DynamicSettings[SettingsKeyUseUserLoginNameAsAuthorName]))
            {
                return MakeEmptyToNull(((User)Settings).SamName);
            }
            return MakeEmptyToNull(BugTrackerAuthorUserName);
        }

        /// <summary>
        /// Reads the same flag as LookupBugTrackerAuthorUserName, so name and password come from
        /// the same source for a given flag value.
        /// </summary>
        public string LookupBugTrackerAuthorPassword()
        {
            if (ConvertHelper.ToBoolean(Settings.RootSettingsProvider.DynamicSettings[SettingsKeyUseUserLoginNameAsAuthorName]))
            {
                return MakeEmptyToNull(((User)Settings).Password);
            }
            return MakeEmptyToNull(BugTrackerAuthorPassword);
        }

        /// <summary>
        /// Uses a separate root flag for the web-service login, read from the root settings
        /// provider rather than the user's own settings; with it unset, the base class value is
        /// used.
        /// </summary>
        internal override string LookupBugTrackerUserName()
        {
            if (ConvertHelper.ToBoolean(Settings.RootSettingsProvider.DynamicSettings[SettingsKeyUseUserLoginNameAsUserName]))
            {
                return MakeEmptyToNull(((User)Settings).SamName);
            }
            return MakeEmptyToNull(base.LookupBugTrackerUserName());
        }

        /// <summary>
        /// Mirrors LookupBugTrackerUserName and returns the user's own password when the same flag
        /// is set.
        /// </summary>
        internal override string LookupBugTrackerPassword()
        {
            if (ConvertHelper.ToBoolean(Settings.RootSettingsProvider.DynamicSettings[SettingsKeyUseUserLoginNameAsUserName]))
            {
                return MakeEmptyToNull(((User)Settings).Password);
            }
            return MakeEmptyToNull(base.LookupBugTrackerPassword());
        }
    }
}
