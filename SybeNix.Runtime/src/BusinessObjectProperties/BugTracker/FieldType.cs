/*
 * Lists the kinds of field a bug tracker form can hold. Each value carries a
 * LocalizableDescription resource key from which its localized display text is taken.
 */
using System;
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker
{
    /// <summary>
    /// The explicit numbers 0 to 7 fix each member's integer value, so a stored number keeps its
    /// meaning if the members are reordered.
    /// </summary>
    public enum FieldType
    {
        [LocalizableDescription("SR_FieldType_BugTitle", typeof(SybeNix.Runtime.Properties.Resources))]
        BugTitle = 0,       // BasicTitle (anonymous)
        [LocalizableDescription("SR_FieldType_BugDescription", typeof(SybeNix.Runtime.Properties.Resources))]
        BugDescription = 1, // BasicDescription (anonymous)
        [LocalizableDescription("SR_FieldType_Attachments", typeof(SybeNix.Runtime.Properties.Resources))]
        Attachments = 2,    // Attachments (anonymous)
        [LocalizableDescription("SR_FieldType_String", typeof(SybeNix.Runtime.Properties.Resources))]
        String = 3,         // simple TextBox
        [LocalizableDescription("SR_FieldType_DropDownList", typeof(SybeNix.Runtime.Properties.Resources))]
        DropDownList = 4,   // simple DropDown with keys & values
        [LocalizableDescription("SR_FieldType_MultiSelectDropDownList", typeof(SybeNix.Runtime.Properties.Resources))]
        MultiSelectDropDownList = 5, // multiple select dropdown list
        [LocalizableDescription("SR_FieldType_Integer", typeof(SybeNix.Runtime.Properties.Resources))]
        Integer = 6,        // Integer box
        /// <summary>
        /// Holds a date and time value, but per its note it is not shown with a date-time picker.
        /// </summary>
        [LocalizableDescription("SR_FieldType_DateTime", typeof(SybeNix.Runtime.Properties.Resources))]
        DateTime = 7,       // DateTime-Feld, jedoch kein DateTimePicker
    }
}
