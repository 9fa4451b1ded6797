/*
 * Validates an uploaded screenshot by fully decoding it with SkiaSharp and re-encoding the pixels
 * in the same format. Only a freshly encoded JPEG or PNG is returned, together with its media
 * type, and every failed check throws the same conflict exception.
 */
using System;
using System.IO;
using SkiaSharp;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
namespace SybeNix.WebMvcApplication.Code.GuestTesting;

internal static class GuestTesterImage
{
	internal static (byte[] Bytes, string MediaType) Decode(byte[] input)
	{
		using var source = new MemoryStream(input, false);
		using var codec = SKCodec.Create(source);
		// The long cast keeps the pixel area from overflowing int: 4000 x 4000 = 16,000,000
		// passes, while 4001 x 4000 is rejected.
		if (codec == null || codec.Info.Width < 1 || codec.Info.Height < 1 || (long)codec.Info.Width * codec.Info.Height > 16_000_000) throw Invalid();
		// Any decodable format other than JPEG or PNG is rejected here, before pixels are decoded.
		var mediaType = codec.EncodedFormat switch { SKEncodedImageFormat.Jpeg => "image/jpeg", SKEncodedImageFormat.Png => "image/png", _ => throw Invalid() };
		using var bitmap = new SKBitmap(codec.Info);
		var pixels = bitmap.GetPixels();
		if (pixels == IntPtr.Zero || codec.GetPixels(bitmap.Info, pixels) != SKCodecResult.Success) throw Invalid();
		using var encoded = bitmap.Encode(codec.EncodedFormat, 92);
		// The 5 MiB cap applies to the re-encoded output, not to the uploaded bytes.
		if (encoded == null || encoded.Size <= 0 || encoded.Size > 5 * 1024 * 1024) throw Invalid();
		return (encoded.ToArray(), mediaType);
	}
	private static ReleaseReviewConflictException Invalid() => new("GuestTesterImageInvalid");
}
