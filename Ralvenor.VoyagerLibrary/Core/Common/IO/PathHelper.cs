namespace Ralvenor.VoyagerLibrary.Core.Common.IO
{
    public static class PathHelper
    {
        /// <summary>
        /// The local file path of a "file://" URL (escaped characters decoded); any other text is returned as it is.
        /// </summary>
        public static string ConvertFileUrlToFilePath(string fileUrl)
            => Uri.TryCreate(fileUrl, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : fileUrl;

        /// <summary>
        /// The "file://" URL of a local path (characters escaped), the reverse of <see cref="ConvertFileUrlToFilePath"/>.
        /// </summary>
        public static string ConvertFilePathToFileUrl(string filePath)
            => new Uri(System.IO.Path.GetFullPath(filePath)).AbsoluteUri;
    }
}
