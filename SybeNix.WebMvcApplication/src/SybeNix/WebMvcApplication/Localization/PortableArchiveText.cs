namespace SybeNix.WebMvcApplication.Localization;

/// <summary>Localized texts for portable archive status and omission reasons.</summary>
public static class PortableArchiveText
{
    /// <summary>Returns the current-culture value for a portable-archive resource key.</summary>
    public static string Get(string key)
        => WebUiRes.ResourceManager.GetString("PortableArchive_" + key, System.Globalization.CultureInfo.CurrentUICulture)
            ?? WebUiRes.ResourceManager.GetString(key.StartsWith("Omit_", StringComparison.Ordinal) ? "PortableArchive_UnknownOmission" : "PortableArchive_InvalidPackage", System.Globalization.CultureInfo.CurrentUICulture)!;
}
