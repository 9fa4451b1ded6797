/*
 * Sanitizes a string only when it contains HTML, and it also allows data URIs on top of the
 * schemes that HtmlSanitizer allows by default.
 */
using Ganss.Xss;

namespace SybeNix.Runtime.Code.Helper.Sanitization;

public static class SimpleSanitizer
{
    public static string SanitizeSimple(this string input)
    {
        if (string.IsNullOrWhiteSpace(input))
            return input;

        if (!input.ContainsHtml())
            return input;

        var sanitizer = new HtmlSanitizer();
        sanitizer.AllowedSchemes.Add("data");   // http, https, mailto, file 외에는 package에서 막음.
        return sanitizer.Sanitize(input);
    }
}
