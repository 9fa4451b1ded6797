/*
 * Accepts HTML from a local file or a URL and writes a conversion to a destination file.
 */
using System;
using System.IO;

namespace SybeNix.Main.HtmlConverter
{
    public interface IHtmlConverter
    {
        void SetHtmlText(FileInfo htmlFilePath);

        void SetHtmlText(Uri htmlUrl);

        void ConvertToFile(FileInfo destinationFilePath);
    }
}
