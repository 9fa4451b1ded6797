using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
    /// <summary>
    /// Members are numbered by position, from ResultAsCheckBox 0 to InputGeneric 3. Add new members
    /// at the end to keep existing numbers.
    /// </summary>
    public enum QuickStyleFieldMainType
    {
        [LocalizableDescription("SR_QuickStyleFieldMainType_ResultAsCheckBox", typeof(Resources))]
        ResultAsCheckBox,

        [LocalizableDescription("SR_QuickStyleFieldMainType_ResultAsDropDownList", typeof(Resources))]
        ResultAsDropDownList,

        [LocalizableDescription("SR_QuickStyleFieldMainType_ResultGeneric", typeof(Resources))]
        ResultGeneric,

        [LocalizableDescription("SR_QuickStyleFieldMainType_InputGeneric", typeof(Resources))]
        InputGeneric,

[Browsable(false)] Bool = ResultAsCheckBox,
        [Browsable(false)] Result = ResultAsDropDownList,
        [Browsable(false)] Input = InputGeneric,
        // The planned quick grid's names: a check box result, a drop-down list result and a text or error result.
        [Browsable(false)] Check = ResultAsCheckBox,
        [Browsable(false)] List = ResultAsDropDownList,
        [Browsable(false)] TextOrError = ResultGeneric,

        // The quick style editor's names: a check box result field, a drop-down result field, a generic result
        // field and an input field.
        [Browsable(false)] CreateOutputField = ResultAsCheckBox,
        [Browsable(false)] ProvideOutputData = ResultAsDropDownList,
        [Browsable(false)] ProvideInputData = ResultGeneric,
        [Browsable(false)] CreateInputField = InputGeneric
    }
}
