/*
 * Sanitizes HTML through Ganss.Xss's HtmlSanitizer, but keeps an img src that holds an inline
 * base64 image once it passes the checks in IsSafeDataImage. Those checks parse the data URI,
 * decode it and compare it against DesktopResourceStore's content sniffing.
 */
using System;
using Ganss.Xss;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering
{
    public static class DesktopHtmlSanitizer
    {
        public static string Sanitize(string html)
        {
            if (string.IsNullOrWhiteSpace(html)) return html;
            var sanitizer = new HtmlSanitizer();
            // Setting Cancel keeps an attribute the sanitizer would otherwise strip. Every other
            // removal goes ahead unchanged.
            sanitizer.RemovingAttribute += (_, args) =>
            {
                if (args.Tag.LocalName == "img" && args.Attribute.LocalName == "src" && IsSafeDataImage(args.Attribute.Value))
                    args.Cancel = true;
            };
            return sanitizer.Sanitize(html);
        }

        private static bool IsSafeDataImage(string source)
        {
            int comma = source.IndexOf(',');
            // For "data:image/png;base64,..." the comma sits at index 21, inside the accepted
            // 5..40 window.
            if (comma < 5 || comma > 40) return false;
            var contentType = source[..comma].ToLowerInvariant() switch
            {
                "data:image/png;base64" => "image/png",
                "data:image/jpeg;base64" => "image/jpeg",
                "data:image/gif;base64" => "image/gif",
                "data:image/bmp;base64" => "image/bmp",
                "data:image/webp;base64" => "image/webp",
                _ => null,
            };
            if (contentType is null) return false;
            ReadOnlySpan<char> encoded = source.AsSpan(comma + 1);
            // The character cap bounds the allocation. The decoded cap of 8,388,608 bytes (8 MiB)
            // is checked after decoding.
            if (encoded.Length == 0 || encoded.Length > 11_184_812) return false;
            var buffer = new byte[(encoded.Length / 4) * 3 + 3];
            if (!Convert.TryFromBase64Chars(encoded, buffer, out int bytes) || bytes > 8_388_608)
                return false;
            Array.Resize(ref buffer, bytes);
            // The declared type must match the type sniffed from the bytes, so a PNG labelled as
            // GIF is rejected.
            return DesktopResourceStore.ImageContentType(buffer) == contentType && DesktopResourceStore.IsBoundedImage(buffer);
        }
    }
}
