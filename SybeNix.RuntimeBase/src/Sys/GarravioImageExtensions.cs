/*
 * Extension methods that find an image's MIME type from its stored format and encode the image as
 * Base64, optionally as an HTML data URI.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DrawImgFormat = System.Drawing.Imaging.ImageFormat;

namespace SybeNix.RuntimeBase.Code.Sys
{
	public static class GarravioImageExtensions
	{
		public static string? GetMimeType(this Image image)
		{
			if (image == null)
			{
				return null;
			}
			return GetMimeType(image.RawFormat);
		}

		public static string GetMimeType(this DrawImgFormat? imageFormat)
		{
			// Takes the first installed decoder whose FormatID equals the format's GUID. First
			// throws if nothing matches, which includes a null format.
			return ImageCodecInfo.GetImageDecoders().First((ImageCodecInfo codec) => codec.FormatID == imageFormat?.Guid).MimeType;
		}

		public static string GetBase64String(this Image image, bool fullForHtml)
		{
			string value = coreGetBase64(image);
			if (!fullForHtml)
			{
				return value;
			}
			string mimeType = image.GetMimeType();
			// For example, a PNG becomes data:image/png;charset=utf-8;base64, followed by the
			// encoded bytes.
			return "data:" + mimeType + ";charset=utf-8;base64," + value;
		}

		private static string coreGetBase64(Image image)
		{
			using MemoryStream memoryStream = new MemoryStream();
			image.Save(memoryStream, image.RawFormat);
			return System.Convert.ToBase64String(memoryStream.ToArray());
		}
	}
}
