using System.ComponentModel;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;

namespace SybeNix.Main.BugTracker.Settings;

/// <summary>
/// Shows a bug-tracker property in the property grid as the value's own text, read-only: the value
/// changes only through the property's modal editor.
/// </summary>
public abstract class ReadOnlyGridTextConverter : TypeConverter
{
    public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType) =>
        destinationType == typeof(string) ? GetText(value) ?? string.Empty : base.ConvertTo(context, culture, value, destinationType);

    protected virtual string GetText(object? value) => value?.ToString();

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context) => false;

    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) => false;
}

/// <summary>The tracker project the settings point at.</summary>
public class ProjectIDConverter : ReadOnlyGridTextConverter;

/// <summary>The tracker's own extra settings.</summary>
public class CustomSettingsConverter : ReadOnlyGridTextConverter;

/// <summary>The tracker's help text.</summary>
public class ReadOnlyDescriptionTextConverter : ReadOnlyGridTextConverter
{
    protected override string GetText(object? value) => (value as AdvancedSettingsDescription)?.Text;
}

/// <summary>The fields asked for when a bug is entered.</summary>
public class ConfigureBugEnteringConverter : ReadOnlyGridTextConverter;
