using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Review
{
    /// <summary>
    /// The project's review settings, kept beside the others under "Reviews.".
    /// </summary>
    public class ProjectReviewSettings(ProjectSettings owner) : ProjectSettings.SettingsGroup(owner, "Reviews")
    {
        public bool EnableReview
        {
            get => ConvertHelper.ToBoolean(this[nameof(EnableReview)], false);
            set => this[nameof(EnableReview)] = value;
        }

        public bool AllowUsageOfUnreviewedItems
        {
            get => ConvertHelper.ToBoolean(this[nameof(AllowUsageOfUnreviewedItems)], true);
            set => this[nameof(AllowUsageOfUnreviewedItems)] = value;
        }

        /// <summary>
        /// Name of the user group new reviews are assigned to; empty for none.
        /// </summary>
        public string DefaultReviewUserGroup
        {
            get => ConvertHelper.ToString(this[nameof(DefaultReviewUserGroup)], string.Empty);
            set => this[nameof(DefaultReviewUserGroup)] = value;
        }

        public int ReviewCommentMinCharacters
        {
            get => ConvertHelper.ToInt32(this[nameof(ReviewCommentMinCharacters)], 0);
            set => this[nameof(ReviewCommentMinCharacters)] = value;
        }

        /// <summary>
        /// The e-mails sent when a review item changes from one state to another.
        /// </summary>
        public ReviewTriggerEMailInfo[] TriggerEMailInfos
        {
            get
            {
                var json = ConvertHelper.ToString(this[nameof(TriggerEMailInfos)], null);
                return string.IsNullOrEmpty(json) ? [] : JsonConvert.DeserializeObject<ReviewTriggerEMailInfo[]>(json);
            }
            set => this[nameof(TriggerEMailInfos)] = JsonConvert.SerializeObject(value ?? []);
        }
    }
}
