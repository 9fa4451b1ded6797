/*
 * Converts HTML into an OpenXml word-processing document using a rich-edit document server. The
 * HTML comes from either a local file or a URL downloaded through a proxy-aware HTTP client. When
 * both sources are set, the file takes precedence.
 */
using System.Net.Http;
using DevExpress.XtraRichEdit;
using ZetaShortPaths;

namespace SybeNix.Main.HtmlConverter
{
    // The OpenXml package's DocumentFormat namespace would hide the rich-edit formats here.
    using DocumentFormat = DevExpress.XtraRichEdit.DocumentFormat;

    public sealed class HtmlToDocConverter : IHtmlConverter
    {
        /// <summary>
        /// Each field is set by its own SetHtmlText overload; ConvertToFile checks the file path
        /// first.
        /// </summary>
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
			// An existing destination is deleted first, so a later failure leaves no stale output
			// behind.
			if (destinationFilePath.Exists)
			{ ZspSafeFileOperations.SafeDeleteFile(destinationFilePath.FullName); }

            using (var server = new RichEditDocumentServer())
            {
                if (_htmlFilePath != null)
                {
                    server.LoadDocument(_htmlFilePath.FullName, DocumentFormat.Html);
                }
                else if(_htmlUrl!=null)
                {
                    byte[] htmlAsBytes;
                    using (var httpClient = SybeNix.Main.WebAccess.ProxyAwareHttpClientFactory.CreateForCurrentProxy())
                    {
                        // The download blocks the calling thread until every byte has arrived;
                        // HTTP errors propagate to the caller.
                        htmlAsBytes = httpClient.GetByteArrayAsync(_htmlUrl).GetAwaiter().GetResult();
                    }

                    using var ms = new System.IO.MemoryStream(htmlAsBytes);
                    server.LoadDocument(ms, DocumentFormat.Html);
                }
                else
                {
                    // This is thrown when neither SetHtmlText overload supplied a source.
                    throw new System.Exception("Unknown way to generate DOC from HTML.");
                }
                    
                // The output is always OpenXml, whatever extension the destination has.
                server.SaveDocument(destinationFilePath.FullName, DocumentFormat.OpenXml);
            }
        }
    }
}
