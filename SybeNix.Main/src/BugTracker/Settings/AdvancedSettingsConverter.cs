/*
 * Supplies the property grid's text for an advanced settings value: the value's own ToString, or a
 * resource string when the value is null. It offers no standard values and accepts no conversion
 * from other types, so the entry cannot be typed in.
 */
using System.ComponentModel;
using System.Globalization;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;

namespace SybeNix.Main.BugTracker.Settings;

public class AdvancedSettingsConverter : TypeConverter
{
    public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value,
                                     Type destinationType) =>
        ((AdvancedSettingsInformation?)value)
       ?.ToString() ?? Resources.AdvancedSettingsConverter_ConvertTo_Advanced_settings;

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context) => false;

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context) => false;

    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) =>
        false;
}
