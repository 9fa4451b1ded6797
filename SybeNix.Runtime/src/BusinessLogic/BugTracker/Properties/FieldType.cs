/*
 * Types of bug-tracker fields; each browsable member has a localized description. Each
 * Browsable(false) alias assigned from a member shares that member's value, so parsing any alias
 * name yields the same field type.
 */
using System;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties
{
    public enum FieldType
    {
        #region BugTitle

        [LocalizableDescription("SR_FieldType_BugTitle", typeof(Resources))]
        BugTitle,
        // Names callers use as constants (case labels, patterns), so they stay members. On Mono, ToString() may
        // return one of these for its member.
        [System.ComponentModel.Browsable(false)] Summary = BugTitle,

        #endregion

        #region BugDescription

        /// <summary>
        /// An implicit value is the previous member's value plus one, and aliases count as previous
        /// members. Summary is 0, so BugDescription is 1, and the same chain gives Attachments 2,
        /// String 3, DropDownList 4, MultiSelectDropDownList 5, Integer 6 and DateTime 7. A new
        /// member placed after an alias is therefore numbered from that alias's value.
        /// </summary>
        [LocalizableDescription("SR_FieldType_BugDescription", typeof(Resources))]
        BugDescription,
        [System.ComponentModel.Browsable(false)] Description = BugDescription,
        [System.ComponentModel.Browsable(false)] TextArea = BugDescription,
        [System.ComponentModel.Browsable(false)] MultilineText = BugDescription,
        [System.ComponentModel.Browsable(false)] TextMultiline = BugDescription,

        #endregion

        #region Attachments

        [LocalizableDescription("SR_FieldType_Attachments", typeof(Resources))]
        Attachments,
        [System.ComponentModel.Browsable(false)] Attachment = Attachments,

        #endregion

        #region String

        [LocalizableDescription("SR_FieldType_String", typeof(Resources))]
        String,
        [System.ComponentModel.Browsable(false)] Text = String,
        [System.ComponentModel.Browsable(false)] TextSingleline = String,

        #endregion

        #region DropDownList

        [LocalizableDescription("SR_FieldType_DropDownList", typeof(Resources))]
        DropDownList,
        [System.ComponentModel.Browsable(false)] List = DropDownList,
        [System.ComponentModel.Browsable(false)] ChoiceUserDefinedString = DropDownList,
        [System.ComponentModel.Browsable(false)] ComboBox = DropDownList,
        [System.ComponentModel.Browsable(false)] Type = DropDownList,

        #endregion

        #region MultiSelectDropDownList

        [LocalizableDescription("SR_FieldType_MultiSelectDropDownList", typeof(Resources))]
        MultiSelectDropDownList,
        [System.ComponentModel.Browsable(false)] List_MultiSelect = MultiSelectDropDownList,
        [System.ComponentModel.Browsable(false)] ChoiceMultipleValues = MultiSelectDropDownList,
        [System.ComponentModel.Browsable(false)] MultiSelect = MultiSelectDropDownList,

        #endregion

        #region Integer

        [LocalizableDescription("SR_FieldType_Integer", typeof(Resources))]
        Integer,
        [System.ComponentModel.Browsable(false)] Number = Integer,

        #endregion

        #region DateTime

        [LocalizableDescription("SR_FieldType_DateTime", typeof(Resources))]
        DateTime,

        #endregion

        // Types of older trackers' fields, edited as text.
        [System.ComponentModel.Browsable(false)] Boolean,
        /// <summary>
        /// Boolean follows DateTime as 8 and Date is 9, so the form types below run from 10 to 14.
        /// </summary>
        [System.ComponentModel.Browsable(false)] Date,

        // Types of the desktop's bug-entering form: fixed texts, check boxes and a choice shown as radio buttons.
        ReadOnlyText,
        ReadOnlyTextMultiline,
        WorkaroundCheckBox,
        RadioButtons,
        WorkTimeCheckBox
    }
}
