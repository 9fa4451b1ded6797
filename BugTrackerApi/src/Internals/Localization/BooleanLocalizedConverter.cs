/*
 * Maps bool values to the localized true and false resource strings and back, and hands any other
 * value or target type to BooleanConverter.
 */
using System.ComponentModel;
using System.Globalization;

namespace BugTrackerApi.Internals.Localization;

public class BooleanLocalizedConverter : BooleanConverter
{
	public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
	{
		if (value is bool b && destinationType == typeof(string))
		{
			return GetLocalized(b);
		}

		// A string value is parsed with bool.TryParse before localizing, so "True" or "false" map
		// to the matching resource text, while an unparsable string such as "yes" becomes the
		// localized false text.
		return value is string s && destinationType == typeof(string) ? GetLocalized(convertToBoolean(s)) : base.ConvertTo(context, culture, value, destinationType);
	}

	public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
	{
		if (value is string s)
		{
			// Only an exact, case-sensitive match of the localized true text yields true; any
			// other string, including the invariant "True", converts to false.
			return s == Properties.Resources.SR_BooleanLocalizedConverter_True;
		}

		return value is bool b ? b : base.ConvertFrom(context, culture, value);
	}

	private static bool convertToBoolean(object? o)
	{
		if (o == null)
		{
			return false;
		}

		return o is bool b ? b : bool.TryParse(o.ToString(), out var b1) && b1;
	}

	private static object GetLocalized(bool b) => b ? Properties.Resources.SR_BooleanLocalizedConverter_True : Properties.Resources.SR_BooleanLocalizedConverter_False;
}
