/*
 * Supplies URIs for DevExpress export: each image is written to its own file and referenced under
 * a placeholder URL prefix, while CSS gets an empty URI.
 */
using System;
using System.IO;
using DevExpress.Office.Services;
using DevExpress.Office.Utils;
using FenviTec.Runtime.Configuration;

namespace FenviTec.Runtime.Editor
{
    internal sealed class MyUriProvider : IUriProvider
    {
        private readonly IMyUriProviderHolder _holder;
        /// <summary>
        /// Called again for every image, so the target folder can change between calls.
        /// </summary>
        private readonly Func<string> _rootDirectory;

        #region IUriProvider Members

        public MyUriProvider(IMyUriProviderHolder holder, Func<string> rootDirectory)
        {
            _holder = holder;
            // The holder may be null and is then skipped; the root directory is required.
            _rootDirectory = rootDirectory ?? throw new ArgumentNullException(nameof(rootDirectory));
        }

        public string CreateCssUri(string rootUri, string styleText, string relativeUri)
        {
            return string.Empty;
        }

        public string CreateImageUri(string rootUri, OfficeImage image, string relativeUri)
        {
            // The file name is a bare GUID with no extension.
            var fileName = Guid.NewGuid().ToString();
            var filePath = Path.Combine(_rootDirectory(), fileName);

            var rawFormat = image.RawFormat;
            var imageBytes = image.GetImageBytesSafe(rawFormat);

            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                fileStream.Write(imageBytes, 0, imageBytes.Length);
            }

            // Notified only after the stream is closed, so the file is complete.
            _holder?.NotifyFileWritten(filePath);

            // Trailing slashes on the placeholder are trimmed before one is added, giving exactly
            // one slash before the file name.
            return MyRichEditControlConfiguration.ImagesFolderPathPlaceHolder.TrimEnd('/') + "/" + fileName;
        }

        #endregion
    }
}
