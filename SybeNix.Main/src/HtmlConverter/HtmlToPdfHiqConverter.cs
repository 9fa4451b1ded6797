/*
 * Produces a PDF from HTML by filling an HtmlToPdfGenerator request from a local HTML file or a
 * URL. The file path is checked first; with neither source set, conversion throws.
 */
using SybeNix.RuntimeBase.Code.HtmlToPdf;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using ZetaShortPaths;

namespace SybeNix.Main.HtmlConverter
{
    public sealed class HtmlToPdfHiqConverter : IHtmlConverter
    {
        private System.IO.FileInfo _htmlFilePath; 
        private System.Uri _htmlUrl;

        public void SetHtmlText(System.IO.FileInfo htmlFilePath)
        {
            _htmlFilePath = htmlFilePath; 
        }
        public void SetHtmlText(System.Uri url)
        {
            _htmlUrl = url; 
        }
        public void ConvertToFile(System.IO.FileInfo destinationFilePath)
        {
			// Deleting an existing destination first means a failed generation does not leave an
			// older PDF in place.
			if (destinationFilePath.Exists)
			{ ZspSafeFileOperations.SafeDeleteFile(destinationFilePath.FullName); }

            if (_htmlFilePath != null)
            {
                var htmlToPdfGenerator = new HtmlToPdfGenerator();
                var info = new HtmlToPdfGeneratorInformation
                    {
                        DestinationPdfFilePath = destinationFilePath.FullName,
                        SourceHtmlFilePath = _htmlFilePath.FullName,
                        Url = PathHelper.ConvertFilePathToFileUrl(_htmlFilePath.Directory.FullName).TrimEnd('/') + "/",
                    };

                htmlToPdfGenerator.GeneratePdf(info);
            }
            else if (_htmlUrl != null)
            {
                var htmlToPdfGenerator = new HtmlToPdfGenerator();
                // For a remote page only the URL is passed; no source file path is set.
                var info = new HtmlToPdfGeneratorInformation
                {
                    DestinationPdfFilePath = destinationFilePath.FullName,
                    Url = _htmlUrl.ToString(),
                };

                htmlToPdfGenerator.GeneratePdf(info);
            }
            else
            {
                // This is thrown when neither SetHtmlText overload supplied a source.
                throw new System.Exception("Unknown HtmltoPdf constellation.");
            }
        }
    }
}
