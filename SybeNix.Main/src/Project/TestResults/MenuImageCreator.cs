using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace SybeNix.Main.Project.TestResults;

/// <summary>
/// Draws and caches small colour swatches for menu items, one image per distinct colour.
/// </summary>
internal class MenuImageCreator
{
  #region Private Fields

  /// <summary>
  /// Static and never cleared, so images live for the process and are shared; not synchronized, so
  /// callers should stay on one thread.
  /// </summary>
  private static readonly Dictionary<Color, Image> PercentageImages = new();
  private const int ImageSize = 16;
  private const int ColorSize = 8;

  #endregion

  #region Object Model

  /// <summary>
  /// Returns null for null, blank, empty or transparent input, so the menu item shows no image.
  /// </summary>
  public static Image? MakeColor(object? html)
  {
    var color = getColor(html);
    if (color == null || color == Color.Empty || color == Color.Transparent)
    {
      return null;
    }

    // If the image for the given color is already known ...
    if (PercentageImages.TryGetValue((Color)color, out var result))
    {
      // ... the return the known image ...
      return result;
    }
    // ... else (if the image for the given color is not known) ...
    // ... create the image ...
    result = createImage((Color)color);
    // ... keep the image ...
    PercentageImages[(Color)color] = result;
    // ... return the image
    return result;
  }

  /// <summary>
  /// Creates an <see cref="Image"/> for the <see cref="Color"/>.
  /// </summary>
  private static Image createImage(Color color)
  {
    // Premultiplied ARGB; untouched pixels stay fully transparent around the swatch.
    var result = new Bitmap(ImageSize, ImageSize, PixelFormat.Format32bppPArgb);
    if (color != Color.Transparent)
    {
      using Graphics graphics = Graphics.FromImage(result);

      // Compose icon (with 16x16)
      using SolidBrush errorBrush = new(color);
      // Centres the 8x8 square in the 16x16 image: (16 - 8) / 2 = 4 on each side.
      graphics.FillRectangle(errorBrush, new Rectangle(4, 4, ColorSize, ColorSize));
      graphics.SmoothingMode = SmoothingMode.AntiAlias;
    }

    // Return the result
    return result;
  }

  private static Color? getColor(object? html)
  {
    if (html == null || string.IsNullOrWhiteSpace(html as string))
    {
      return null;
    }

    // Strips any leading hashes and adds one, so "ff0000" and "##ff0000" both parse as "#ff0000";
    // malformed text throws.
    return ColorTranslator.FromHtml("#" + ((string)html).TrimStart('#'));
  }

  #endregion
}
