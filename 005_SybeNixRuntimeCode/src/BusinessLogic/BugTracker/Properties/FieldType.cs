using System;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties
{
    /// <summary>
    /// Members may be stored by integer value; add new types only at the end.
    /// </summary>
    public enum FieldType
    {
        #region BugTitle

        [LocalizableDescription("SR_FieldType_BugTitle", typeof(Resources))]
        BugTitle,

        #endregion

        #region BugDescription

        [LocalizableDescription("SR_FieldType_BugDescription", typeof(Resources))]
        BugDescription,

        #endregion

        #region Attachments

        [LocalizableDescription("SR_FieldType_Attachments", typeof(Resources))]
        Attachments,

        #endregion

        #region String

        [LocalizableDescription("SR_FieldType_String", typeof(Resources))]
        String,

        #endregion

        #region DropDownList

        [LocalizableDescription("SR_FieldType_DropDownList", typeof(Resources))]
        DropDownList,

        #endregion

        #region MultiSelectDropDownList

        [LocalizableDescription("SR_FieldType_MultiSelectDropDownList", typeof(Resources))]
        MultiSelectDropDownList,

        #endregion

        #region Integer

        [LocalizableDescription("SR_FieldType_Integer", typeof(Resources))]
        Integer,

        #endregion

        #region DateTime

        [LocalizableDescription("SR_FieldType_DateTime", typeof(Resources))]
        DateTime
        #endregion
    }
}
