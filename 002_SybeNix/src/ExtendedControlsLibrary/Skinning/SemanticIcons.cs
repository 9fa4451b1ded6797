using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace ExtendedControlsLibrary.Skinning;

/// <summary>
/// The icons that carry a meaning (information, warning, stop), drawn from the system's icons.
/// </summary>
public static class SemanticIcons
{
    private static readonly Dictionary<(string, int), Image> Cache = new();

    public static Image Get(string name) => Get(name, 16);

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
