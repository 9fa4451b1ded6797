/*
 * Maps a Quick Style field to the .NET type its values take. GetNetTypeIntelligent decides by the
 * field's main type: checkbox results are bool, drop-down results are string, and the two generic
 * main types fall through to NetType, which maps the field's own control type. Both methods throw
 * ArgumentOutOfRangeException for any enum value they do not list, so a new enum member needs a
 * case here.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
    /// <summary>
    /// Extension methods for QuickStyleField.
    /// </summary>
    public static class QuickStyleFieldExtensions
    {
        /// <summary>
        /// Determines the NET-Type based on review- and edit mode.
        /// </summary>
        public static Type GetNetTypeIntelligent(this QuickStyleField field)
        {
            switch (field.FieldMainType)
            {
                case QuickStyleFieldMainType.ResultAsCheckBox:
                    return typeof(bool);
                case QuickStyleFieldMainType.ResultAsDropDownList:
                    return typeof(string);
                // Both generic main types use FieldType, so a DatePicker field yields DateTime in
                // result mode and in input mode alike.
                case QuickStyleFieldMainType.ResultGeneric:
                    return field.FieldType.NetType();
                case QuickStyleFieldMainType.InputGeneric:
                    return field.FieldType.NetType();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the NetType() associated with the QuickStyleFieldType enum.
        /// </summary>
        /// <returns>NetType()</returns>
        public static Type NetType(this QuickStyleFieldType type)
        {
            // Four of the seven listed types map to string; only NumericIntegerUpDown, DatePicker
            // and CheckBox map to value types.
            switch (type)
            {
                case QuickStyleFieldType.TextBoxSingleLine:
                    return typeof (string);
                case QuickStyleFieldType.NumericIntegerUpDown:
                    return typeof (int);
                case QuickStyleFieldType.TextBoxMultiLine:
                    return typeof (string);
                case QuickStyleFieldType.DatePicker:
                    return typeof (DateTime);
                case QuickStyleFieldType.CheckBox:
                    return typeof (bool);
                case QuickStyleFieldType.DropDownList:
                    return typeof (string);
                case QuickStyleFieldType.EditableHyperLink:
                    return typeof(string);
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
    }
}
