/*
 * Provides a Category attribute whose text is a resource key. The key is looked up through the
 * static ResourceManager and Culture properties of the given resources type, and the key itself is
 * shown when no usable translation exists.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace BugTrackerApi.Internals.Localization;

[AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = true)]
public sealed class LocalizableCategoryAttribute(string category, Type resourcesType) : CategoryAttribute(category)
{
	/// <summary>
	/// Both static properties are read by name through reflection on every call, so the resources
	/// type must expose them; a null Culture falls back to the current UI culture.
	/// </summary>
	protected override string GetLocalizedString(string value)
	{
		var rmProp = resourcesType.InvokeMember("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, []);

		// Respect Resource's culture as our target culture, if specified
		var cultProp = resourcesType.InvokeMember("Culture", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, []);
		var culture = cultProp as CultureInfo ?? CultureInfo.CurrentUICulture;

		if (rmProp is not ResourceManager resourceManager)
		{
			return value;
		}

		var localized = resourceManager.GetString(value, culture);
		// Empty or whitespace-only resource values count as missing, so the raw key is returned
		// instead of a blank category.
		if (!string.IsNullOrEmpty(localized) && localized.Trim().Length > 0)
		{
			return localized;
		}

		return value;
	}
}
