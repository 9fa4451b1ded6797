using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;

namespace Ralvenor.VoyagerLibrary.Core.Tools.Imaging
{
    public static class ImageHelper
    {
        private static readonly ConcurrentDictionary<string, Image> Cache = new(StringComparer.OrdinalIgnoreCase);

        public static Image LoadImage(string filePath) => LoadImage(filePath, false, null);

        /// <summary>
        /// Loads the image into memory, so the file is not kept locked; with cacheResult the same
        /// file gives the same (shared) image again. renderInformation is not used.
        /// </summary>
        public static Image LoadImage(string filePath, bool cacheResult, object renderInformation)
        {
            if (cacheResult && Cache.TryGetValue(filePath, out var cached)) return cached;
            Image image;
            using (var stream = new MemoryStream(File.ReadAllBytes(filePath)))
            using (var fromFile = Image.FromStream(stream))
            {
                image = new Bitmap(fromFile);
            }
            if (cacheResult) Cache[filePath] = image;
            return image;
        }

        public static Size GetImageDimensions(string filePath)
        {
            using var stream = File.OpenRead(filePath);
            using var image = Image.FromStream(stream, false, false);
            return image.Size;
        }

        /// <summary>
        /// ".jpg" for photos (JPEG source), ".gif" and ".ico" for those, else ".png".
        /// </summary>
        public static string SuggestFileExtension(Image image)
        {
            var format = image?.RawFormat.Guid;
            if (format == ImageFormat.Jpeg.Guid) return ".jpg";
            if (format == ImageFormat.Gif.Guid) return ".gif";
            if (format == ImageFormat.Icon.Guid) return ".ico";
            return ".png";
        }

        public static void SaveImage(Image image, string filePath) => SaveImage(image, filePath, 0);

        /// <summary>
        /// Saves in the format the file extension names; quality (1–100) applies to JPEG, 0 means
        /// the encoder's default.
        /// </summary>
        public static void SaveImage(Image image, string filePath, int quality)
        {
            var extension = Path.GetExtension(filePath).ToLowerInvariant();
            var format = extension switch
            {
                ".jpg" or ".jpeg" => ImageFormat.Jpeg,
                ".gif" => ImageFormat.Gif,
                ".bmp" => ImageFormat.Bmp,
                ".ico" => ImageFormat.Icon,
                ".tif" or ".tiff" => ImageFormat.Tiff,
                _ => ImageFormat.Png
            };
            if (format.Guid == ImageFormat.Jpeg.Guid && quality > 0)
            {
                var encoder = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                using var parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                image.Save(filePath, encoder, parameters);
            }
            else
            {
                image.Save(filePath, format);
            }
        }
    }

    public static class ImageScaler
    {
        /// <summary>
        /// A copy no larger than the given size, keeping the ratio; a smaller image is copied as
        /// it is.
        /// </summary>
        public static Image ReduceSizeProportionally(Image image, int maxWidth, int maxHeight)
        {
            var scale = Math.Min(1d, Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height));
            var width = Math.Max(1, (int)(image.Width * scale));
            var height = Math.Max(1, (int)(image.Height * scale));
            var result = new Bitmap(width, height);
            using var g = Graphics.FromImage(result);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(image, 0, 0, width, height);
            return result;
        }
    }
}
