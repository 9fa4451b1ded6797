namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic;

/// <summary>Canonicalizes license numbers at the Admin boundary.</summary>
public static class AdminLicenseNumberNormalizer
{
    /// <summary>Removes spaces, tabs and line breaks from a license number.</summary>
    public static string? Normalize(string? licenseNumber)
    {
        // Only tab, CR, LF and ASCII space are removed, inside the value as well; e.g. " AB
        // 12\r\n" becomes "AB12". Other whitespace, such as non-breaking space, survives the
        // Replace calls.
        return licenseNumber?
            .Trim()
            .Replace("\t", string.Empty, System.StringComparison.Ordinal)
            .Replace("\r", string.Empty, System.StringComparison.Ordinal)
            .Replace("\n", string.Empty, System.StringComparison.Ordinal)
            .Replace(" ", string.Empty, System.StringComparison.Ordinal);
    }
}
