/*
 * Returns the text of an enum member's Description attribute, or the member name when the field
 * has none.
 */
using System;
using System.ComponentModel;

namespace SybeNix.Runtime.Code.Helper;

public class EnumHelper
{
    public static string GetEnumDescription(Enum value)
    {
        DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

        if (attributes.Length == 0)
        {
            return value.ToString();
        }
        return attributes[0].Description;
    }
}
