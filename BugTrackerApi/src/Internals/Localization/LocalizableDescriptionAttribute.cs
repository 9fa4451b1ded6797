/*
 * Provides a Description attribute whose text is a resource key, translated on first read. The
 * translation uses the static ResourceManager and Culture properties of the given resources type,
 * and the result replaces the stored description, so later reads are cached.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace BugTrackerApi.Internals.Localization;

[AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = true)]
public sealed class LocalizableDescriptionAttribute(string description, Type resourcesType) : DescriptionAttribute(description)
{
	/// <summary>
	/// Guards the one-time lookup, so a UI culture change after the first read does not
	/// re-translate the description.
	/// </summary>
	private bool _isLocalized;

	public override string Description
	{
		get
		{
			if (!_isLocalized)
			{
				var rmProp = resourcesType.InvokeMember("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, []);

				// Respect Resource's culture as our target culture, if specified
				var cultProp = resourcesType.InvokeMember("Culture", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, []);
				var culture = cultProp as CultureInfo ?? CultureInfo.CurrentUICulture;

				// Set before the lookup, so a missing or blank translation is not retried and the
				// key stays as the description.
				_isLocalized = true;
				if (rmProp is ResourceManager resourceManager)
				{
					var localized = resourceManager.GetString(DescriptionValue, culture);
					if (!string.IsNullOrEmpty(localized) && localized.Trim().Length > 0)
					{
						// Overwrites the base value, so the resource key is no longer available
						// after the first successful read.
						DescriptionValue = localized;
					}
				}
			}

			return DescriptionValue;
		}
	}
}
