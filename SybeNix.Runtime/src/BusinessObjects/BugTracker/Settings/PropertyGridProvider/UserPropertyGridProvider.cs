using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.UI.WindowsForms.Controls;
using SybeNix.Runtime.Code.Localization;

using Localization = SybeNix.Runtime.Properties.Resources;
using System.Windows.Forms;

using SybeNix.Runtime.Code.BusinessObjects.UserManagement;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider
{
    /// <summary>
    /// The BugTracker-setting provider for a user.
    /// </summary>
    public class UserPropertyGridProvider : BugTrackerPropertyGridProviderBase
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="module">The BugTracker module that this settings belongs to.</param>
        /// <param name="settings">The settings data that should be managed by the property grid provider.</param>
        public UserPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
            : base(module, settings)
        { }

        /// <summary>
        /// Gets/sets the bug tracker user name.
        /// </summary>
        [LocalizableCategory("SR_WebService_Category", typeof(Localization))]
        [LocalizableDescription("SR_BugTrackerUserName_Description", typeof(Localization))]
        [LocalizableDisplayName("SR_BugTrackerUserName_DisplayName", typeof(Localization))]
        [DefaultValue("")]
        public string BugTrackerUserName
        {
            get
            {
                return this.Settings.DynamicSettings[SettingsKeyUserName] as string;
            }
            set
            {
                this.Settings.DynamicSettings[SettingsKeyUserName] = value;
            }
        }

        /// <summary>
        /// Gets/sets the bug tracker password.
        /// </summary>
        [LocalizableDisplayName("SR_BugTrackerPassword_DisplayName", typeof(Localization))]
        [LocalizableDescription("SR_BugTrackerPassword_Description", typeof(Localization))]
        [LocalizableCategory("SR_WebService_Category", typeof(Localization))]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        public string BugTrackerPassword
        {
            get
            {
                // The setter writes encrypted text, so this getter decrypts before returning plain
                // text; PasswordPropertyText only masks it in the grid.
                return PasswordHelper.SafeDecryptPassword(this.Settings.DynamicSettings[SettingsKeyPassword] as string);
            }
            set
            {
                // Anything writing SettingsKeyPassword directly must store the same encrypted form
                // that this getter decrypts.
                this.Settings.DynamicSettings[SettingsKeyPassword] = CryptoHelper.Encrypt(value);
            }
        }

        /// <summary>
        /// Gets/sets the bug tracker author user name.
        /// </summary>
        [LocalizableDisplayName("SR_BugTrackerAuthorUserName_DisplayName", typeof(Localization))]
        [DefaultValue("")]
        [LocalizableDescription("SR_BugTrackerAuthorUserName_Description", typeof(Localization))]
        [LocalizableCategory("SR_General_Category", typeof(Localization))]
        public string BugTrackerAuthorUserName
        {
            get
            {
                return this.Settings.DynamicSettings[SettingsKeyAuthorUserName] as string;
            }
            set
            {
                this.Settings.DynamicSettings[SettingsKeyAuthorUserName] = value;
            }
        }

        /// <summary>
        /// Gets/sets the bug tracker author password.
        /// </summary>
        [LocalizableCategory("SR_General_Category", typeof(Localization))]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [LocalizableDisplayName("SR_BugTrackerAuthorPassword_DisplayName", typeof(Localization))]
        [LocalizableDescription("SR_BugTrackerAuthorPassword_Description", typeof(Localization))]
        public string BugTrackerAuthorPassword
        {
            get
            {
                // Same pattern as BugTrackerPassword: stored encrypted, returned decrypted.
                return PasswordHelper.SafeDecryptPassword(this.Settings.DynamicSettings[SettingsKeyAuthorPassword] as string);
            }
            set
            {
                // Anything writing SettingsKeyAuthorPassword directly must use the same encrypted
                // form.
                this.Settings.DynamicSettings[SettingsKeyAuthorPassword] = CryptoHelper.Encrypt(value);
            }
        }

        /// <summary>
        /// Looks up the effective author user name.
        /// </summary>
        /// <returns>
        /// The effective plug-in settings.
        /// </returns>
        public string LookupBugTrackerAuthorUserName()
        {
            // The switch is read from the root settings provider, not from this user's own
            // settings.
            bool useUser = ConvertHelper.ToBoolean(this.Settings.RootSettingsProvider.DynamicSettings[SettingsKeyUseUserLoginNameAsAuthorName]);
            if (useUser)
            {
                // Requires the settings object to be a User; any other type throws
                // InvalidCastException here.
                User user = (User) this.Settings;
                return MakeEmptyToNull(user.SamName);
            }
            // Otherwise the author name entered on this page is used.
            return MakeEmptyToNull(BugTrackerAuthorUserName);
        }

        /// <summary>
        /// Looks up the effective author password.
        /// </summary>
        /// <returns>
        /// The effective plug-in settings.
        /// </returns>
        public string LookupBugTrackerAuthorPassword()
        {
            // Uses the same author switch as the name lookup, so author name and password always
            // come from the same source.
            bool useUser = ConvertHelper.ToBoolean(this.Settings.RootSettingsProvider.DynamicSettings[SettingsKeyUseUserLoginNameAsAuthorName]);
            if (useUser)
            {
                User user = (User) this.Settings;
                // In this branch the User's Password is returned as is, without going through
                // SafeDecryptPassword.
                return MakeEmptyToNull(user.Password);
            }
            return MakeEmptyToNull(BugTrackerAuthorPassword);
        }

        /// <summary>
        /// Looks up the effective user name.
        /// </summary>
        /// <returns>
        /// The effective plug-in settings.
        /// </returns>
        internal override string LookupBugTrackerUserName()
        {
            // This lookup reads SettingsKeyUseUserLoginNameAsUserName, a switch separate from the
            // author one, so login and author can come from different sources.
            bool useUser = ConvertHelper.ToBoolean(this.Settings.RootSettingsProvider.DynamicSettings[SettingsKeyUseUserLoginNameAsUserName]);
            if (useUser)
            {
                User user = (User) this.Settings;
                return MakeEmptyToNull(user.SamName);
            }
            // Falls back to the base lookup, not to BugTrackerUserName on this class.
            return MakeEmptyToNull(base.LookupBugTrackerUserName());
        }

        /// <summary>
        /// Looks up the effective password.
        /// </summary>
        /// <returns>
        /// The effective plug-in settings.
        /// </returns>
        internal override string LookupBugTrackerPassword()
        {
            // Shares the login switch with LookupBugTrackerUserName, keeping the login name and
            // password paired.
            bool useUser = ConvertHelper.ToBoolean(this.Settings.RootSettingsProvider.DynamicSettings[SettingsKeyUseUserLoginNameAsUserName]);
            if (useUser)
            {
                User user = (User) this.Settings;
                // As with the author password, the User's Password is returned without decryption
                // in this branch.
                return MakeEmptyToNull(user.Password);
            }
            return MakeEmptyToNull(base.LookupBugTrackerPassword());
        }
    }
}
