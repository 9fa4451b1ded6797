/*
 * Each property reads and writes Project.Settings.ReviewSettings directly, so an edit in the grid
 * changes the live settings at once, with no copy to cancel. The Localizable attributes pull each
 * category, name and description from Resources by key, and DefaultValue gives the value that the
 * grid treats as unchanged and that Reset restores.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties
{
    /// <summary>
    /// Wraps a project so a settings grid can show and edit its review settings, as
    /// ProjectSettingsPropertyGridProvider does for the others; saving is left to the caller.
    /// </summary>
    public class ProjectReviewSettingsPropertyGridProvider(Project project)
    {
        /// <summary>
        /// Browsable(false) keeps the wrapped project out of the grid, so only the review settings
        /// are listed.
        /// </summary>
        [Browsable(false)]
        public Project Project { get; } = project;

        [LocalizableCategory("SR_Review_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_EnableReview_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_EnableReview_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool EnableReview
        {
            get => Project.Settings.ReviewSettings.EnableReview;
            set => Project.Settings.ReviewSettings.EnableReview = value;
        }

        [LocalizableCategory("SR_Review_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowUsageOfUnreviewedItems_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowUsageOfUnreviewedItems_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowUsageOfUnreviewedItems
        {
            get => Project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems;
            set => Project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems = value;
        }

        /// <summary>
        /// This group name is free text with no standard-values converter, and nothing here checks
        /// that the group exists.
        /// </summary>
        [LocalizableCategory("SR_Review_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_DefaultReviewUserGroup_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_DefaultReviewUserGroup_Description", typeof(Resources))]
        [DefaultValue("")]
        public string DefaultReviewUserGroup
        {
            get => Project.Settings.ReviewSettings.DefaultReviewUserGroup;
            set => Project.Settings.ReviewSettings.DefaultReviewUserGroup = value;
        }

        /// <summary>
        /// No range is enforced here, so any int, including a negative one, is passed to the
        /// settings unchanged.
        /// </summary>
        [LocalizableCategory("SR_Review_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ReviewCommentMinCharacters_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ReviewCommentMinCharacters_Description", typeof(Resources))]
        [DefaultValue(0)]
        public int ReviewCommentMinCharacters
        {
            get => Project.Settings.ReviewSettings.ReviewCommentMinCharacters;
            set => Project.Settings.ReviewSettings.ReviewCommentMinCharacters = value;
        }
    }
}
