using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace SybeNix.RuntimeBase.Code.Sys
{
	/// <summary>
	/// The UI languages the program supports and applying one of them to the running code.
	/// </summary>
	public static class CultureHelper
	{
		/// <summary>
		/// English first: it is the fallback for every unsupported language.
		/// </summary>
		public static CultureInfo[] SupportedUICultures { get; } = { new CultureInfo("en-US"), new CultureInfo("de-DE") };

		/// <summary>
		/// The culture of <paramref name="cultures"/> with the same language as
		/// <paramref name="culture"/>, else the first one.
		/// </summary>
		public static CultureInfo GetMatchingCulture(CultureInfo[] cultures, CultureInfo culture)
		{
			return cultures.FirstOrDefault(c => string.Equals(c.TwoLetterISOLanguageName, culture?.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase)) ?? cultures[0];
		}

		/// <summary>
		/// The supported UI culture of a two-letter language name such as "de" (a region such as
		/// "de-AT" is ignored); null when the language is not supported.
		/// </summary>
		public static CultureInfo GetSupportedUICultureFromTwoLetterWindowsLanguageName(string language2)
		{
			if (string.IsNullOrEmpty(language2) || language2.Length < 2)
			{
				return null;
			}
			string language = language2.Substring(0, 2);
			return SupportedUICultures.FirstOrDefault(c => string.Equals(c.TwoLetterISOLanguageName, language, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The two-letter name of the supported language that matches the culture.
		/// </summary>
		public static string GetSupportedLanguage2(CultureInfo culture)
		{
			return GetMatchingCulture(SupportedUICultures, culture).TwoLetterISOLanguageName;
		}

		public static void ApplyCultureToAllUIElements(string language2)
		{
			ApplyCultureToAllUIElements(GetSupportedUICultureFromTwoLetterWindowsLanguageName(language2) ?? SupportedUICultures[0]);
		}

		/// <summary>
		/// Sets the culture on the current thread and as the default of every thread started
		/// later. A null culture changes nothing.
		/// </summary>
		public static void ApplyCultureToAllUIElements(CultureInfo culture)
		{
			if (culture == null)
			{
				return;
			}
			CultureInfo.DefaultThreadCurrentCulture = culture;
			CultureInfo.DefaultThreadCurrentUICulture = culture;
			ApplyCultureToCurrentThread(culture);
		}

		public static void ApplyCultureToCurrentThread(CultureInfo culture)
		{
			if (culture == null)
			{
				return;
			}
			Thread.CurrentThread.CurrentCulture = culture;
			Thread.CurrentThread.CurrentUICulture = culture;
		}
	}
}
