/*
 * Resolves which language the current thread should use by checking names against
 * ProductLanguageTags and the configured active languages. Lookups read the thread's UI culture;
 * unmatched names fall back to "en". The active list is built from the supported tags, and
 * SetCurrentLanguage accepts only entries from that list. EnsureCurrentLanguage checks the
 * thread's culture and switches it to the default language when the culture is not supported.
 */
using RuntimeWebMain.Services;
using System.Globalization;
using ZetaShortPaths;
using SybeNix.RuntimeBase.Code.Sys;

namespace RuntimeWebMain.BusinessLogic.Internationalization;

public sealed class LanguageHelper(
    IInternationalizationSettings settings)
{
    public LanguageHelper(IAppSettings settings)
        : this(settings.Internationalization)
    {
    }

    private readonly IInternationalizationSettings _settings = settings;

    private static CultureInfo CurrentCulture => Thread.CurrentThread.CurrentUICulture;

    public string CurrentLanguage => SupportedLanguageOrEnglish(CurrentCulture.Name);

    public CultureInfo DefaultCulture => new(DefaultLanguage);

    /// <summary>
    /// A stable sort that moves "de" to the front and keeps the other tags in their order. That
    /// order becomes the active order when no active languages are configured.
    /// </summary>
    private static IEnumerable<string> SupportedLanguages =>
        ProductLanguageTags.SupportedLanguageTags.OrderByDescending(tag => tag == "de");

    private static string DefaultDefaultLanguage => "en";

    public static string SupportedLanguageOrEnglish(string language) =>
        ProductLanguageTags.Match(language) ?? DefaultDefaultLanguage;

    public static string GetDevExtremeResourceLanguage(CultureInfo culture) =>
        SupportedLanguageOrEnglish(culture.Name);

    public IEnumerable<string> GetAllActiveLanguages()
    {
        var activeLanguages = _settings.ActiveLanguages;
        // Each configured entry is swapped for the supported tag's own spelling, or dropped when
        // no tag matches ignoring case. Case-only duplicates keep the first, so ["EN", "en"]
        // yields one entry.
        var result = (activeLanguages ?? SupportedLanguages)
            .Select(language => SupportedLanguages.FirstOrDefault(tag =>
                tag.Equals(language, StringComparison.OrdinalIgnoreCase)))
            .OfType<string>()
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
        // Falls back to ["de", "en"] when nothing matches, so callers never see an empty list.
        return result.Length > 0 ? result : ["de", "en"];
    }

    public CultureInfo[] GetAllActiveCultures() =>
        GetAllActiveLanguages().Select(l => new CultureInfo(l)).ToArray();

    public string NormalizeLanguage(string? language)
    {
        if (string.IsNullOrEmpty(language))
        {
            return DefaultLanguage;
        }

        // Returns the active tag's spelling; inactive input gives DefaultLanguage.
        return GetAllActiveLanguages().FirstOrDefault(tag => tag.EqualsNoCase(language))
               ?? DefaultLanguage;
    }

    public void EnsureCurrentLanguage()
    {
        // Checks product tags, not the active list, so a supported but inactive culture is kept.
        // The switch throws if DefaultLanguage is not active.
        if (!IsCurrentCultureSupported)
        {
            SetCurrentLanguage(DefaultLanguage);
        }
    }

    public bool IsCurrentCultureSupported => ProductLanguageTags.Match(CurrentCulture.Name) is not null;

    /// <summary>
    /// The configured default is not checked against the active list.
    /// </summary>
    public string DefaultLanguage => _settings.DefaultLanguage ?? DefaultDefaultLanguage;

    public void SetCurrentLanguage(string languageCode)
    {
        if (string.IsNullOrEmpty(languageCode))
        {
            return;
        }

        if (!GetAllActiveLanguages().Any(l => l.EqualsNoCase(languageCode)))
        {
            throw new Exception(string.Format(Localization.Resources.LanguageNotSupported, languageCode));
        }

        // Uses the active list's spelling, and sets both the formatting culture and the resource
        // (UI) culture.
        var culture = new CultureInfo(GetAllActiveLanguages().First(l => l.EqualsNoCase(languageCode)));
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
    }

    public string GetLanguageName(string languageCode) => new CultureInfo(languageCode).DisplayName;
}
