using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.Helper.Sanitization;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.LibraryBaselines;

/// <summary>Presentation-only view model helpers for immutable baseline pages.</summary>
public static class LibraryBaselinePresentation
{
    /// <summary>
    /// Rewrites links and captured inline image references without changing the frozen baseline payload.
    /// </summary>
    public static string Html(string html, LibraryBaselineItem item, string context, string assetBaseUrl, bool attribute = false)
    {
        // The stored html is never modified; only this parsed copy gets rewritten.
        var doc = new HtmlAgilityPack.HtmlDocument();
        doc.LoadHtml(html ?? "");
        // The node list is copied first because images can be removed during the loop, which would
        // disturb a live enumeration.
        foreach (var node in doc.DocumentNode.Descendants().ToArray())
        {
            // Clipboard HTML may carry source presentation and links, but not usable external references.
            node.Attributes.Remove("style");
            node.Attributes.Remove("srcset");
            if (node.Name.Equals("a", StringComparison.OrdinalIgnoreCase))
            {
                // The link text stays but the link target is dropped, so captured links never
                // leave the page.
                node.Attributes.Remove("href");
            }

            if (!node.Name.Equals("img", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            // Entities are decoded before the reference is compared, so an encoded src still
            // matches its stored reference.
            var reference = HtmlAgilityPack.HtmlEntity.DeEntitize(node.GetAttributeValue("src", ""));
            // Only captured assets from the same context and kind match, either by their original
            // reference, by the pseudo folder path plus file name, or by a file URL of the image
            // folder that ends with the original reference (texts captured with their placeholder
            // expanded); the first match wins.
            var asset = item.Assets.FirstOrDefault(a => a.Availability == "captured" && a.Context == context
                && a.Kind == (attribute ? "attribute-inline" : "inline")
                && (reference.Equals(a.OriginalReference, StringComparison.OrdinalIgnoreCase)
                    || reference.Equals("http://pseudo-image-folder-path/" + a.FileName, StringComparison.OrdinalIgnoreCase)
                    || reference.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && reference.EndsWith("/" + a.OriginalReference, StringComparison.OrdinalIgnoreCase)));
            if (asset is null)
            {
                // An image with no captured asset is dropped so no external or unresolved source
                // stays in the output.
                node.Remove();
                continue;
            }
            // Example: a base of /assets becomes /assets?inline=true&assetID=7.
            node.SetAttributeValue("src", QueryHelpers.AddQueryString(
                QueryHelpers.AddQueryString(assetBaseUrl, "inline", "true"), "assetID", asset.ID));
            node.SetAttributeValue("loading", "lazy");
        }
        // The source document was HTML, so parser-produced markup must still pass
        // the same active-content and URL gates the editors/imports use.
        return SanitizeHelper.SanitizeHtml(doc.DocumentNode.InnerHtml, SanitizeAllows.Images);
    }

    public static string Kind(string value) => LibraryBaselineLocalization.Get("Kind_" + value);

    public static IEnumerable<LibraryBaselineFieldDifference> VisibleDifferences(
        LibraryBaselineFieldDifference[] fields)
    {
        // Hides a test case title difference when a plain Title difference has the same before and
        // after values, so one change is not shown twice.
        return fields.Where(field => field.Field != "Content.TestCase.Title" || !fields.Any(
            other => other.Field == "Title" && other.Before == field.Before && other.After == field.After));
    }

    /// <summary>Presents captured settings as checked-server-DTO pairs, without executable JavaScript syntax.</summary>
    public static IReadOnlyList<System.Collections.Generic.KeyValuePair<string, string>> Definition(string json)
    {
        // Null or blank JSON gives an empty list; malformed JSON makes JObject.Parse throw.
        if (string.IsNullOrWhiteSpace(json)) return Array.Empty<System.Collections.Generic.KeyValuePair<string, string>>();
        var root = JObject.Parse(json);
        // A missing or non-array Settings gives no pairs, and a missing name or value becomes an
        // empty string.
        return [.. (root["Settings"] as JArray ?? []).Select(setting =>
            new System.Collections.Generic.KeyValuePair<string, string>(Field(setting.Value<string>("Name") ?? ""), setting.Value<string>("Value") ?? ""))];
    }

    /// <summary>
    /// Each identifier-like word is replaced by its localized label when one exists, and otherwise
    /// kept as it is; the one-second timeout limits the regex running time.
    /// </summary>
    public static string Field(string path) => Regex.Replace(
        path, "[A-Za-z][A-Za-z0-9]*", match => LibraryBaselineLocalization.Get("Field_" + match.Value) is var label
            && label != LibraryBaselineLocalization.Get("Unknown") ? label : match.Value,
        RegexOptions.CultureInvariant, TimeSpan.FromSeconds(1));
}
