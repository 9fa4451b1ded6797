/*
 * Turns an enum value into display text: the Description attribute on the value's field if it has
 * one, otherwise the value's name from ToString.
 */
using System;
using System.ComponentModel;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    static class EnumExtensions
    {
        public static string GetDescription(this Enum enumValue)
        {
            var fi = enumValue.GetType().GetField(enumValue.ToString());

            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length == 0)
            {
                return enumValue.ToString();
            }

            return attributes[0].Description;
        }
    }
}
