using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using DevExpress.Utils.Svg;

namespace SybeNix.Main;

/// <summary>
/// Provides Windows-owned action artwork. The embedded PNGs are single-resolution
/// 16 px and 32 px assets.
/// </summary>
internal static class ModernActionIcons {
    private const string ResourcePrefix = "SybeNix.Main.ModernActionIcons.";
    private static readonly Lock SyncRoot = new();
    private static readonly Dictionary<string, Image> Images = new(StringComparer.Ordinal);
    private static readonly Dictionary<string, SvgImage> Vectors = new(StringComparer.Ordinal);

    /// <summary>
    /// Returns the authored SVG master, optionally inset for use in the ribbon.
    /// </summary>
    public static SvgImage Vector(string name, bool ribbonInset = false) {
        // One lock guards both caches, so concurrent callers never load or add the same key twice.
        using var _ = SyncRoot.EnterScope();
        // Inset and plain variants of one resource are cached under separate keys.
        string key = ribbonInset ? name + "-ribbon" : name;
        if (Vectors.TryGetValue(key, out SvgImage? vector)) return vector;

        using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourcePrefix + name + ".svg")
                              ?? throw new InvalidOperationException(
                                  "The embedded Windows vector icon '" + name + "' is missing.");
        XDocument document = XDocument.Load(stream);
        if (ribbonInset && document.Root is { } root) {
            // Wraps all root children in one group so a single transform applies to the whole
            // drawing.
            XElement content = new(root.Name.Namespace + "g", root.Elements().ToArray());
            // Shrinks to 80% and centres. For example, a 256-unit canvas gives 0.1 × 256 = 25.6
            // units of margin per side, and 25.6 is used as is, since the
            // scaling is applied before the translation.
            content.SetAttributeValue("transform", "translate(25.6 25.6) scale(0.8)");
            root.ReplaceNodes(content);
        }

        using MemoryStream normalized = new();
        // The edited document is saved back to a stream because the SVG image is built from a
        // stream, not from XML.
        document.Save(normalized);
        normalized.Position = 0;
        vector = SvgImage.FromStream(normalized);
        Vectors.Add(key, vector);
        return vector;
    }

    public static Image Small(string name) => Get(name, 16);
    public static Image Large(string name) => Get(name, 32);

    private static Image Get(string name, int size) {
        // The resource name is derived from the key, so for example "open" at 16 loads
        // "open_16.png".
        string key = $"{name}_{size}";
        using var _ = SyncRoot.EnterScope();
        if (Images.TryGetValue(key, out Image? image)) return image;

        string resourceName = ResourcePrefix + key + ".png";
        using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)
                              ?? throw new InvalidOperationException(
                                  "The embedded Windows action icon '" + resourceName + "' is missing.");
        using Image source = Image.FromStream(stream);
        // Copies into a standalone bitmap because an image read from a stream needs that stream,
        // which is disposed on return. Cached bitmaps are shared and must not be disposed by
        // callers.
        Bitmap bitmap = new(source);
        Images.Add(key, bitmap);
        return bitmap;
    }
}
