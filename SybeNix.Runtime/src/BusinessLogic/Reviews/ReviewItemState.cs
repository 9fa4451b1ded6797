/*
 * Lists an item's review states from 0 to 3, each with a localized description, and adds hidden
 * aliases. Editing, at 0, is the default.
 */
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews
{
    public enum ReviewItemState
    {
        [LocalizableDescription("SR_ReviewEditState_Editing", typeof(global::SybeNix.Runtime.Properties.Resources))]
        Editing = 0,

        [LocalizableDescription("SR_ReviewEditState_ForReview", typeof(global::SybeNix.Runtime.Properties.Resources))]
        ForReview = 1,

        [LocalizableDescription("SR_ReviewEditState_ReadyToTest", typeof(global::SybeNix.Runtime.Properties.Resources))]
        ReadyToTest = 2,

        [LocalizableDescription("SR_ReviewEditState_Archived", typeof(global::SybeNix.Runtime.Properties.Resources))]
        Archived = 3,

        /// <summary>
        /// NotInReview shares 0 with Editing, so the two cannot be told apart by value.
        /// </summary>
        [Browsable(false)]
        NotInReview = Editing,

        // The desktop client's names for a case whose review passed.
        [Browsable(false)]
        Ok = ReadyToTest,

        /// <summary>
        /// Accepted and Ok both equal ReadyToTest, which is 2, so a switch may have a case for only
        /// one of the three names.
        /// </summary>
        [Browsable(false)]
        Accepted = ReadyToTest
    }
}
