namespace Ralvenor.VoyagerLibrary.Core.Common.IO
{
    public static class MimeHelper
    {
        /// <summary>
        /// The content type of a file extension (with or without its dot); application/octet-stream for an
        /// unknown one.
        /// </summary>
        public static string MapFileExtensionToMimeType(string extension)
            => MimeTypes.TryGetMimeType("file" + (extension != null && extension.StartsWith(".") ? extension : "." + extension), out var mimeType) ? mimeType : MimeTypes.FallbackMimeType;
    }
}
