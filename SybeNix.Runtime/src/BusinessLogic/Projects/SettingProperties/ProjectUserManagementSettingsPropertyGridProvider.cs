/*
 * Exposes the four password rules of PasswordSettings to a property grid. Each property reads and
 * writes Project.Settings.UserManagementSettings directly on every access, so an edit lands in the
 * project-wide settings cache under a key prefixed with "UserManagement.".
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties
{
    /// <summary>
    /// Wraps a project so the user management's settings grid can show and edit its password rules, as
    /// ProjectReviewSettingsPropertyGridProvider does for the review settings; saving is left to the caller.
    /// </summary>
    public class ProjectUserManagementSettingsPropertyGridProvider(Project project)
    {
        /// <summary>
        /// Hidden from the grid. The wrapped project is the only state, and every property below
        /// goes through it on each access, so the grid always shows the current cached value.
        /// </summary>
        [Browsable(false)]
        public Project Project { get; } = project;

        /// <summary>
        /// All four properties use the same category key, so the grid groups them together. Each
        /// DefaultValue matches the fallback PasswordSettings gives for an unset key, so an unset
        /// rule shows as the default.
        /// </summary>
        [LocalizableCategory("SR_IsUserManagementDisabled_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_EnforcePasswordComplexity_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_EnforcePasswordComplexity_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool EnforcePasswordComplexity
        {
            get => Project.Settings.UserManagementSettings.EnforcePasswordComplexity;
            // Only marks the cached value dirty. It is written as the row
            // UserManagement.EnforcePasswordComplexity at the next flush of the project-wide
            // store.
            set => Project.Settings.UserManagementSettings.EnforcePasswordComplexity = value;
        }

        [LocalizableCategory("SR_IsUserManagementDisabled_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_MinNumberOfDigits_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_MinNumberOfDigits_Description", typeof(Resources))]
        [DefaultValue(0)]
        public int MinNumberOfDigits
        {
            get => Project.Settings.UserManagementSettings.MinNumberOfDigits;
            // Any int is passed on unchecked, including zero and negative numbers.
            set => Project.Settings.UserManagementSettings.MinNumberOfDigits = value;
        }

        [LocalizableCategory("SR_IsUserManagementDisabled_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_PasswordCriteriaRegex_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_PasswordCriteriaRegex_Description", typeof(Resources))]
        [DefaultValue(null)]
        public string PasswordCriteriaRegex
        {
            get => Project.Settings.UserManagementSettings.PasswordCriteriaRegex;
            // The pattern text is stored exactly as typed. It is neither compiled nor checked
            // here.
            set => Project.Settings.UserManagementSettings.PasswordCriteriaRegex = value;
        }

        [LocalizableCategory("SR_IsUserManagementDisabled_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ErrorMessageForNonMatchingPasswordCriteriaRegex_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ErrorMessageForNonMatchingPasswordCriteriaRegex_Description", typeof(Resources))]
        [DefaultValue(null)]
        public string ErrorMessageForNonMatchingPasswordCriteriaRegex
        {
            get => Project.Settings.UserManagementSettings.ErrorMessageForNonMatchingPasswordCriteriaRegex;
            set => Project.Settings.UserManagementSettings.ErrorMessageForNonMatchingPasswordCriteriaRegex = value;
        }
    }
}
