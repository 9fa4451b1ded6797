// Stand-in for the vendor's shared office services and image types: only what the program calls.
namespace DevExpress.Office.Services
{
	public interface IUriStreamProvider
	{
		Stream GetStream(string uri);
	}

	public interface IUriStreamService
	{
		Stream GetStream(string uri);
		void RegisterProvider(IUriStreamProvider provider);
		void UnregisterProvider(IUriStreamProvider provider);
	}

	// Gives the URIs that an HTML export writes for images and style sheets.
	public interface IUriProvider
	{
		string CreateCssUri(string rootUri, string styleText, string relativeUri);
		string CreateImageUri(string rootUri, DevExpress.Office.Utils.OfficeImage image, string relativeUri);
	}
}

namespace DevExpress.Office.Utils
{
	public enum OfficeImageFormat { None, Bmp, Emf, Gif, Jpeg, Png, Tiff, Wmf }

	public sealed class OfficeImage
	{
		private readonly byte[] _bytes;
		internal OfficeImage(byte[] bytes, OfficeImageFormat format) { _bytes = bytes; RawFormat = format; }

		public OfficeImageFormat RawFormat { get; }
		// The picture's drawing as read from a .docx, written back unchanged on save.
		internal DocumentFormat.OpenXml.Wordprocessing.Drawing? Source { get; init; }
		internal string ContentType => RawFormat switch { OfficeImageFormat.Png => "image/png", OfficeImageFormat.Gif => "image/gif", OfficeImageFormat.Bmp => "image/bmp", OfficeImageFormat.Tiff => "image/tiff", OfficeImageFormat.Emf => "image/x-emf", OfficeImageFormat.Wmf => "image/x-wmf", _ => "image/jpeg" };

		// The stand-in keeps the image as stored and converts no formats.
		public byte[] GetImageBytes(OfficeImageFormat format) => _bytes;
		public byte[] GetImageBytesSafe(OfficeImageFormat format) => _bytes;

		internal static OfficeImageFormat FormatOf(string contentTypeOrExtension)
		{
			var value = contentTypeOrExtension.ToLowerInvariant();
			if (value.Contains("png")) return OfficeImageFormat.Png;
			if (value.Contains("gif")) return OfficeImageFormat.Gif;
			if (value.Contains("bmp")) return OfficeImageFormat.Bmp;
			if (value.Contains("tif")) return OfficeImageFormat.Tiff;
			if (value.Contains("emf")) return OfficeImageFormat.Emf;
			if (value.Contains("wmf")) return OfficeImageFormat.Wmf;
			return OfficeImageFormat.Jpeg;
		}
	}

	public static class Units
	{
		// Documents are the vendor's 1/300 inch unit.
		public static float InchesToDocumentsF(float value) => value * 300f;
	}
}
