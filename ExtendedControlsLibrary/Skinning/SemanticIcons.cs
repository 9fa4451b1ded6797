using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace ExtendedControlsLibrary.Skinning;

/// <summary>
/// The icons that carry a meaning (information, warning, stop), drawn from the system's icons.
/// </summary>
public static class SemanticIcons
{
    private static readonly Dictionary<(string, int), Image> Cache = new();

    /// <summary>
    /// The icon at 16 logical pixels for an image collection of vector pictures: an SVG that holds the drawn icon.
    /// </summary>
    public static SvgImage Get(string name)
    {
        using var png = new MemoryStream();
        Get(name, 16).Save(png, ImageFormat.Png);
        var svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"16\" height=\"16\">"
                  + "<image width=\"16\" height=\"16\" xlink:href=\"data:image/png;base64," + Convert.ToBase64String(png.ToArray()) + "\"/></svg>";
        return SvgImage.FromStream(new MemoryStream(Encoding.UTF8.GetBytes(svg)));
    }

    private static Image Get(string name, int size)
    {
        lock (Cache)
        {
            if (Cache.TryGetValue((name, size), out var image)) return image;
            var icon = name switch
            {
                "sign_warning" => SystemIcons.Warning,
                "sign_stop" => SystemIcons.Error,
                "information" => SystemIcons.Information,
                _ => throw new ArgumentException($"Unknown semantic icon '{name}'.", nameof(name)),
            };
            var bitmap = new Bitmap(size, size);
            using (var graphics = Graphics.FromImage(bitmap)) graphics.DrawIcon(icon, new Rectangle(0, 0, size, size));
            return Cache[(name, size)] = bitmap;
        }
    }

    /// <summary>
    /// Shows the icon at the given logical size, scaled to the control's DPI.
    /// </summary>
    public static void Apply(PictureEdit pictureEdit, string name, int size)
    {
        ConfigureIndicator(pictureEdit);
        pictureEdit.Image = Get(name, pictureEdit.LogicalToDeviceUnits(size));
    }

    /// <summary>
    /// Makes a picture box a plain, transparent indicator that shows its image unscaled.
    /// </summary>
    public static void ConfigureIndicator(PictureEdit pictureEdit)
    {
        pictureEdit.Properties.ShowMenu = false;
        pictureEdit.Properties.SizeMode = PictureSizeMode.Clip;
        pictureEdit.Properties.Appearance.BackColor = Color.Transparent;
        pictureEdit.Properties.Appearance.Options.UseBackColor = true;
        pictureEdit.Properties.BorderStyle = BorderStyles.NoBorder;
        pictureEdit.BackColor = Color.Transparent;
    }
}
