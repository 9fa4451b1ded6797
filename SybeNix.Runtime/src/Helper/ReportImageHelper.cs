using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace SybeNix.Runtime.Code.Helper;

/// <summary>
/// Keeps images as Base64 text (PNG), the form in which they are stored and put into reports.
/// </summary>
public static class ReportImageHelper
{
	/// <summary>
	/// A new image that the caller owns; null for empty text.
	/// </summary>
	public static Image GetImageFromBase64(string base64)
	{
		if (string.IsNullOrEmpty(base64))
			return null;
		using var stream = new MemoryStream(Convert.FromBase64String(base64));
		using var image = Image.FromStream(stream);
		return new Bitmap(image);
	}

	public static string GetBase64FromImage(Image image)
	{
		if (image == null)
			return null;
		using var stream = new MemoryStream();
		image.Save(stream, ImageFormat.Png);
		return Convert.ToBase64String(stream.ToArray());
	}
}
