/*
 * Builds icon lists for the main tree from SVG files embedded in the assembly and from bitmaps
 * added at run time. Parsed vectors are cached by name and rendered lists by pixel size; main
 * lists are also cached by skin and palette. Run-time bitmaps are appended to every main list, so
 * each key keeps one index across all lists. The bind methods re-fetch the lists whenever a
 * control gets its handle or changes DPI, and on theme changes for trees. All caches share one
 * lock; nested calls re-enter it on the same thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Design;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using ExtendedControlsLibrary.Skinning;

namespace SybeNix.Main.Main.LeftTree.TreeImages;

/// <summary>
/// Provides skin-aware vector images and raster caches for the main tree.
/// </summary>
internal static class TreeImageResourceHelper
{
    private static readonly Lock SyncRoot = new();
    /// <summary>
    /// One list per pixel size, skin and SVG palette, because main icons are tinted with the active
    /// palette.
    /// </summary>
    private static readonly Dictionary<(int Pixels, string Skin, string Palette), ImageCollection> MainImages =
        new();
    /// <summary>
    /// Keyed by pixel size only: state icons are rendered without a palette, so the skin does not
    /// change them.
    /// </summary>
    private static readonly Dictionary<int, ImageCollection> StateImages = new();
    private static readonly Dictionary<string, SvgImage> Vectors = new(StringComparer.Ordinal);
    /// <summary>
    /// Run-time images in the order they were added; each image's position here, offset by the
    /// number of main keys, is its index in every main list.
    /// </summary>
    private static readonly List<(string Key, Bitmap Image)> IndividualImages = new();

    /// <summary>
    /// The order is the image index: "workbook" is 0 and "req-chapter" is 25, so the first run-time
    /// image gets 26.
    /// </summary>
    private static readonly string[] MainKeys =
    [
        "workbook", "project", "testplan-root", "testplan", "testtemplate", "testunit-root", "testunit",
        "testcase", "testcase-with-variant", "testcontainer", "testcontainer-inactive", "testcontainer-archive",
        "testenvironment", "plannedtestunit", "plannedtestcase", "plannedtestcase-with-variant", "testrun",
        "testrun-finished", "testrun-running", "testrun-unstarted", "variant", "testcontainer-package",
        "req-root", "req-folder", "req-document", "req-chapter"
    ];

    /// <summary>
    /// Each key's position is its index in the state list, which the switch at the end of the class
    /// relies on.
    /// </summary>
    private static readonly string[] StateKeys =
        ["failure", "partially", "success", "none", "empty", "failure-none", "partially-none", "success-none"];

    /// <summary>Gets a skin-aware main-tree image list at one physical pixel size.</summary>
    public static ImageCollection GetMainImageList(int dpi = 96)
    {
        using var _ = SyncRoot.EnterScope();
        var pixels = ImagePixels(dpi);
        var key = (pixels, UserLookAndFeel.Default.ActiveSkinName, UserLookAndFeel.Default.ActiveSvgPaletteName);
        if (MainImages.TryGetValue(key, out var cached)) return cached;
        // Vectors come first, then every run-time image already known, so a list created late has
        // the same indices as older ones.
        var collection = CreateVectors(MainKeys, pixels);
        foreach (var image in IndividualImages) collection.Images.Add(RenderRaster(image.Image, pixels), image.Key);
        MainImages.Add(key, collection);
        return collection;
    }

    /// <summary>Gets the neutral state-image list for column and record-status editors.</summary>
    public static ImageCollection GetMainStateImageList(int dpi = 96)
    {
        using var _ = SyncRoot.EnterScope();
        var pixels = ImagePixels(dpi);
        if (StateImages.TryGetValue(pixels, out var cached)) return cached;
        var collection = CreateVectors(StateKeys, pixels, "state-");
        StateImages.Add(pixels, collection);
        return collection;
    }

    /// <summary>Binds the main icon list and, when requested, the state-icon list.</summary>
    public static void BindTreeImages(TreeList tree, bool includeStates = false)
    {
        void Apply(object sender, EventArgs args)
        {
            // Fetched again on each event so the tree gets the list for its current DPI and the
            // active skin.
            tree.SelectImageList = GetMainImageList(tree.DeviceDpi);
            if (includeStates) tree.StateImageList = GetMainStateImageList(tree.DeviceDpi);
        }

        tree.HandleCreated += Apply;
        tree.DpiChangedAfterParent += Apply;
        GarravioSkinHelper.ThemeChanged += Apply;
        // ThemeChanged is static, so the handler is removed on dispose; otherwise the event would
        // keep the tree alive.
        tree.Disposed += (_, _) => GarravioSkinHelper.ThemeChanged -= Apply;
        // Applied at once so the tree has images even if none of the events fires.
        Apply(tree, EventArgs.Empty);
    }

    /// <summary>Binds state images on an image combo box editor.</summary>
    public static void BindStateImages(ImageComboBoxEdit editor)
    {
        // Only handle and DPI changes are handled here, because the state list does not follow the
        // theme.
        void Apply(object sender, EventArgs args) => editor.Properties.SmallImages = GetMainStateImageList(editor.DeviceDpi);
        editor.HandleCreated += Apply;
        editor.DpiChangedAfterParent += Apply;
        Apply(editor, EventArgs.Empty);
    }

    /// <summary>Adds or reuses an individual icon and returns its shared-list index.</summary>
    public static int CheckAddIndividualImageToList(string imageHashCode, Func<Image> imageFunc)
    {
        if (string.IsNullOrEmpty(imageHashCode))
            throw new ArgumentOutOfRangeException(nameof(imageHashCode), imageHashCode, "Image hash code cannot be null or empty.");
        ArgumentNullException.ThrowIfNull(imageFunc);

        using var _ = SyncRoot.EnterScope();
        var existing = MapImageKeyToImageIndex(imageHashCode);
        // A key added before returns its old index and the factory is not called.
        if (existing >= 0) return existing;

        // The factory's image is copied into a new Bitmap that this cache keeps.
        var source = new Bitmap(imageFunc());
        IndividualImages.Add((imageHashCode, source));
        // Every main list already cached gets the new image appended at its own size, keeping the
        // indices aligned.
        foreach (var cached in MainImages)
            cached.Value.Images.Add(RenderRaster(source, cached.Key.Pixels), imageHashCode);
        // With 26 main keys, the first image added returns 26 and the second 27.
        return MainKeys.Length + IndividualImages.Count - 1;
    }

    internal static int MapImageKeyToImageIndex(string key)
    {
        using var _ = SyncRoot.EnterScope();
        var index = Array.IndexOf(MainKeys, key);
        if (index >= 0) return index;
        index = IndividualImages.FindIndex(item => item.Key == key);
        // Returns -1 when the key is neither a main key nor a run-time image.
        return index < 0 ? -1 : MainKeys.Length + index;
    }

    private static int ImagePixels(int dpi)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(dpi);
        // Scales the 16-pixel base size by dpi / 96: 96 gives 16, 144 gives 24.
        return Math.Max(1, (int) Math.Round(16d * dpi / 96d));
    }

    private static ImageCollection CreateVectors(string[] keys, int pixels, string prefix = "")
    {
        var collection = new ImageCollection { ImageSize = new Size(pixels, pixels) };
        foreach (var key in keys)
        {
            var vector = GetVector(prefix + key);
            // State icons get no palette, so their own colours stay the same under every skin.
            ISvgPaletteProvider palette = prefix == "state-"
                ? null
                : SvgPaletteHelper.GetSvgPalette(UserLookAndFeel.Default, ObjectState.Normal);
            collection.Images.Add(
                new SvgBitmap(vector).Render(new Size(pixels, pixels), palette, DefaultBoolean.False, DefaultBoolean.False),
                key);
        }
        return collection;
    }

    /// <summary>Returns one embedded vector state icon, or null for unknown keys.</summary>
    public static SvgImage GetMainStateVector(string key) =>
        key is null || Array.IndexOf(StateKeys, key.ToLowerInvariant()) < 0
            ? null
            : GetVector($"state-{key.ToLowerInvariant()}");

    private static SvgImage GetVector(string name)
    {
        using var _ = SyncRoot.EnterScope();
        if (Vectors.TryGetValue(name, out var cached)) return cached;
        var stream = typeof(TreeImageResourceHelper).Assembly.GetManifestResourceStream(
                         $"SybeNix.Main.ModernTreeIcons.{name}.svg")
                     ?? throw new InvalidOperationException($"The embedded tree vector '{name}' is missing.");
        // The stream is only needed to parse; the parsed image is cached and the stream disposed.
        using (stream)
        {
            cached = SvgImage.FromStream(stream);
            Vectors.Add(name, cached);
            return cached;
        }
    }

    private static Bitmap RenderRaster(Image source, int pixels)
    {
        var bitmap = new Bitmap(pixels, pixels);
        using var graphics = Graphics.FromImage(bitmap);
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
        // Fits the source into the square without distortion: a 32 by 16 source at 16 pixels
        // scales by 0.5 to 16 by 8.
        var scale = Math.Min(pixels / (float) source.Width, pixels / (float) source.Height);
        var width = source.Width * scale;
        var height = source.Height * scale;
        // Centres the scaled image; in the 16 by 8 case it starts 4 pixels down.
        graphics.DrawImage(source, new RectangleF((pixels - width) / 2f, (pixels - height) / 2f, width, height));
        return bitmap;
    }

    /// <summary>
    /// Null and empty become "" and map to -1, as "empty" does, for no image; the other keys return
    /// their StateKeys position, and an unknown key throws.
    /// </summary>
    internal static int MapStateImageKeyToImageIndex(string key) =>
        (key ?? "").ToLowerInvariant() switch
        {
            "empty" or "" => -1,
            "failure" => 0,
            "partially" => 1,
            "success" => 2,
            "none" => 3,
            "failure-none" => 5,
            "partially-none" => 6,
            "success-none" => 7,
            _ => throw new ArgumentOutOfRangeException(nameof(key))
        };
}
