/*
 * Converts enum values to and from text through their Description attributes. ConvertTo looks up
 * the public static field holding the value and returns its description, or its name when none is
 * set. ConvertFrom matches text against descriptions. Anything else goes to EnumConverter, which
 * handles member names.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Ralvenor.VoyagerLibrary.Core.Tools
{
    /// <summary>
    /// Shows the members of an enum by their Description attribute (the member name where there is none).
    /// </summary>
    public class EnumDescriptionConverter : EnumConverter
    {
        private readonly Type _enumType;

        public EnumDescriptionConverter(Type type) : base(type)
        {
            _enumType = type;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) =>
            destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only values of this enum take the description path; other values and targets go to
            // the base converter.
            if (destinationType == typeof(string) && value != null && _enumType.IsInstanceOfType(value))
            {
                // Of a value's names (Mono's GetName may give an alias), the one with a description.
                var field = _enumType.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => Equals(f.GetValue(null), value))
                    .OrderBy(f => f.GetCustomAttribute<DescriptionAttribute>() == null).FirstOrDefault();
                if (field != null)
                {
                    return field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? field.Name;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (var field in _enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // Exact, case-sensitive match; fields without a description never match, so
                    // member names fall through to the base converter below.
                    if (field.GetCustomAttribute<DescriptionAttribute>()?.Description == text)
                    {
                        return field.GetValue(null);
                    }
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
