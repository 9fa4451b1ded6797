/*
 * Converts enum values to and from strings, using a member's DescriptionAttribute text when it has
 * one and the member name otherwise. ConvertTo and ConvertFrom work as a pair: a description
 * written by ConvertTo is matched back to its member by ConvertFrom. String is the only source or
 * destination type accepted.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// An enum type converter providing descriptions and conversions.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
  {
        private readonly Type _enumType;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">The enum-tyoe.</param>
        public EnumTypeConverter(Type type)
        : base(type)
        {
        _enumType = type;
    }

    /// <summary>
    /// See base-class.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
    {
        return destType == typeof(string);
    }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
    {
            // The value must be a named member of the enum; Enum.GetName returns null otherwise,
            // and that null is passed straight to GetField.
            var fi = _enumType.GetField(Enum.GetName(_enumType, value));
            var dna = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

            if (dna != null)
                return dna.Description;
            return value.ToString();
    }

    /// <summary>
    /// See base-class.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
    {
        return (srcType == typeof(string));
    }

    /// <summary>
    /// See base-class.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
            // The loop also visits the enum's value__ field, which carries no description and is
            // skipped; the first field whose description equals the string exactly, with case,
            // wins.
            foreach (var fi in _enumType.GetFields())
            {
                var dna = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

                if ((dna != null) && ((string)value == dna.Description))
                    return Enum.Parse(_enumType, fi.Name);
            }

            // If no description matches, the string is parsed as a member name, and Enum.Parse
            // throws when it is not one.
            return Enum.Parse(_enumType, (string)value);
        }
    }
}
