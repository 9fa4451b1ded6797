using System;
using SybeNix.Runtime.Code.BusinessLogic.Linking;

namespace SybeNix.Runtime.Code.App
{
    /// <summary>
    /// Reads a link to a project element, as LinkingHelper builds it:
    /// "garravio://&lt;table name&gt;/&lt;project unique ID&gt;/&lt;object ID&gt;", optionally followed by
    /// "/&lt;server token&gt;". The web server hands such links on from "~/garravio/…", trimming the
    /// slashes at both ends.
    /// </summary>
    public static class UrlSchemeParserRaw
    {
        /// <summary>
        /// Null for any other text, e.g. the web server's MCP resource links of the same scheme.
        /// </summary>
        public static UriSchemaActionObjectInfo Parse(string url, string verb)
        {
            if (string.IsNullOrWhiteSpace(url) ||
                !url.Trim().StartsWith(UrlScheme.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            // The shell may pass the link with a trailing slash, which the web server also trims.
            string[] parts = url.Trim().Substring(UrlScheme.Scheme.Length).Trim('/').Split('/');
            if (parts.Length is < 3 or > 4 || parts[0].Length == 0 || parts[1].Length == 0 ||
                !int.TryParse(parts[2], out int objectID))
            {
                return null;
            }

            return new UriSchemaActionObjectInfo
            {
                Url = url,
                Verb = verb,
                ObjectType = Uri.UnescapeDataString(parts[0]),
                ProjectUnique = Uri.UnescapeDataString(parts[1]),
                ObjectID = objectID,
                ServerToken = parts.Length == 4 ? Uri.UnescapeDataString(parts[3]) : null
            };
        }
    }
}
