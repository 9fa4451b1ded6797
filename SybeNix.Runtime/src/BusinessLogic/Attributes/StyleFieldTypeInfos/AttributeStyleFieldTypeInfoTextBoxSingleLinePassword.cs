/*
 * Describes a password attribute field whose values are strings but are never shown: FormatValue
 * ignores the value, the context and the encoding flag and returns the same resource text for
 * every input.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Properties;


namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;

public class AttributeStyleFieldTypeInfoTextBoxSingleLinePassword : AttributeStyleFieldTypeInfoBase
{
    public AttributeStyleFieldTypeInfoTextBoxSingleLinePassword(AttributeStyleField associatedStyleField):base(associatedStyleField, AttributeStyleFieldType.TextBoxSingleLinePassword)
    {
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override Type NetType
    {
        get { return typeof(string); }
    }

    public override String FormatValue(string value, Code.BusinessLogic.Base.DBObjectBase contextObject, bool htmlEncodeIfApplicable)
    {
        // Null and empty values are masked the same way, so the output does not show whether a
        // password is set.
        return Resources.AttributeStyleFieldTypeInfoTextBoxSingleLinePassword_FormatValue__hidden_;
    }
}
