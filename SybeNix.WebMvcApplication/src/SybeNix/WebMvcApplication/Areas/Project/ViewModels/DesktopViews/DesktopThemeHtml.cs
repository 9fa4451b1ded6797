/*
 * Adds marker classes to elements in description, preview and colored-box HTML whose inline colors
 * match fixed default text, white paper or link colors. Colors come from style, color and bgcolor
 * attributes parsed by ExCSS and compacted before comparison, and parsed style declarations are
 * cached per element so the ancestor walks of the background check reuse them. The document is
 * reserialized with a doctype.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using ExCSS;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.DesktopViews;

public static class DesktopThemeHtml
{
    public static string Prepare(string html)
    {
        var document = new HtmlParser().ParseDocument(html);
        var parser = new StylesheetParser();
        var styles = new Dictionary<IElement, StyleDeclaration>();
        foreach (var element in document.QuerySelectorAll(".description, .description [style], .description font[color], .description [bgcolor], .bluebox [style], .greenbox [style], .yellowbox [style], .desktop-preview [style], .desktop-preview font[color], .desktop-preview [bgcolor]"))
        {
            // Inline style color wins; the color attribute is read only when style gives none.
            var color = Compact(Style(element)?.Color);
            if (color.Length == 0) color = ExplicitColor(element.GetAttribute("color"));
            var hasBackground = HasBackground(element);
            if (!hasBackground && (color == "rgb(0,0,0)" || color == "rgba(0,0,0,1)" || color == "rgb(59,59,59)" || color == "rgba(59,59,59,1)"))
                element.ClassList.Add("garravio-neutral-ink");
            if (IsWhite(BackgroundColor(element)))
                element.ClassList.Add("garravio-neutral-paper");
            // Closest includes the element itself, so an anchor qualifies as well as anything
            // inside one.
            if (!hasBackground && element.Closest("a") is not null && (color == "rgb(0,0,255)" || color == "rgba(0,0,255,1)" || color == "rgb(77,129,183)" || color == "rgba(77,129,183,1)"))
                element.ClassList.Add("garravio-default-link");
        }
        return "<!doctype html>" + document.DocumentElement.OuterHtml;
        string Compact(string? value) => (value ?? string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
        static bool IsWhite(string color) => color is "rgb(255,255,255)" or "rgba(255,255,255,1)";
        StyleDeclaration? Style(IElement element)
        {
            if (!styles.TryGetValue(element, out var declaration))
            {
                var style = element.GetAttribute("style");
                // ExCSS parses stylesheets, so the attribute is wrapped in a dummy rule; blank
                // styles cache null and are not parsed again.
                declaration = string.IsNullOrWhiteSpace(style) ? null : parser.Parse("x{" + style + "}").StyleRules.FirstOrDefault()?.Style;
                styles[element] = declaration;
            }
            return declaration;
        }
        string ExplicitColor(string? value) => string.IsNullOrWhiteSpace(value) ? string.Empty :
            Compact(parser.Parse("x{color:" + value + "}").StyleRules.FirstOrDefault()?.Style.Color);
        string BackgroundColor(IElement element)
        {
            var value = Compact(Style(element)?.BackgroundColor);
            return value.Length > 0 ? value : ExplicitColor(element.GetAttribute("bgcolor"));
        }
        // The first white background means none and the first other non-transparent color means
        // one; the walk stops after the description or preview container, so text in a cell with a
        // yellow bgcolor counts as on a background.
        bool HasBackground(IElement element)
        {
            for (var current = element; current is not null; current = current.ParentElement)
            {
                var value = BackgroundColor(current);
                if (IsWhite(value)) return false;
                if (value.Length > 0 && value is not ("transparent" or "rgba(0,0,0,0)")) return true;
                if (current.ClassList.Contains("description") || current.ClassList.Contains("desktop-preview")) break;
            }
            return false;
        }
    }
}
