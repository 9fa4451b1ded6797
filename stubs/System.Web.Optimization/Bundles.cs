// Stand-in for ASP.NET Web Optimization (System.Web.Optimization), written from SybeNix.WebMain's callers: named bundles of
// script and style files, rendered as one tag per file (no minification).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace System.Web.Optimization
{
    public class Bundle
    {
        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; }

        public List<string> Files { get; } = new List<string>();

        public Bundle Include(params string[] virtualPaths)
        {
            // The paths are kept as given, unlike System.Web.Optimization, which expands wildcards
            // such as *.js and the {version} token against files on disk; here a pattern is
            // rendered as a literal path.
            Files.AddRange(virtualPaths);
            return this;
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath) { }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath) { }
    }

    public class BundleCollection : List<Bundle>
    {
        public Bundle GetBundleFor(string virtualPath) => this.FirstOrDefault(b => string.Equals(b.Path, virtualPath, StringComparison.OrdinalIgnoreCase));
    }

    public static class BundleTable
    {
        public static BundleCollection Bundles { get; } = new BundleCollection();
    }

    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths) => BundleRenderer.Render(paths, "<script src=\"{0}\"></script>");
    }

    public static class Styles
    {
        public static IHtmlString Render(params string[] paths) => BundleRenderer.Render(paths, "<link href=\"{0}\" rel=\"stylesheet\"/>");
    }

    internal static class BundleRenderer
    {
        public static IHtmlString Render(string[] paths, string format)
        {
            var html = new StringBuilder();
            foreach (var path in paths)
            {
                var bundle = BundleTable.Bundles.GetBundleFor(path);
                foreach (var file in bundle != null ? bundle.Files : new List<string> { path })
                    html.AppendFormat(format, HttpUtility.HtmlAttributeEncode(VirtualPathUtility.ToAbsolute(file))).AppendLine();
            }

            return new HtmlString(html.ToString());
        }
    }
}
