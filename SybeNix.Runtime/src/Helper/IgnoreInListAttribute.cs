/*
 * Marks fields to hide from lists. GetAttribute finds the field named by a value's text, such as
 * an enum member, and returns its mark, or null when the mark is absent.
 */
using System;

namespace SybeNix.Runtime.Code.Helper;

[AttributeUsage(AttributeTargets.Field)]
public sealed class IgnoreInListAttribute : Attribute
{
    public static IgnoreInListAttribute GetAttribute(object value)
    {
        IgnoreInListAttribute[] attributes = (IgnoreInListAttribute[])value.GetType().GetField(value.ToString() ?? string.Empty).GetCustomAttributes(typeof(IgnoreInListAttribute), false);

        if (attributes.Length == 0)
        {
            return null;
        }

        return attributes[0];
    }
}
