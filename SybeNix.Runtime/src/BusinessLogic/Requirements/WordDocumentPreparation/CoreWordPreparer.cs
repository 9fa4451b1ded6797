/*
 * Collects every heading paragraph of the loaded document, in document order, as an array; a
 * document without headings yields an empty array. The cancel token is checked before each
 * paragraph is inspected, not only before headings.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordExporting;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.Helper;
using SybeNix.Runtime.Code.ThreadPooling;
using Document = DevExpress.XtraRichEdit.API.Native.Document;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordDocumentPreparation
{
    internal static class CoreWordPreparer
    {
        public static Paragraph[] GetAllHeadlines(RichEditDocumentServer server,
            Cancelable cancelable)
        {
            List<Paragraph> list = new List<Paragraph>();

            foreach (Paragraph paragraph in server.Document.Paragraphs)
            {
                CancelHelper.CheckThrowCancel(cancelable);

                if (paragraph.IsHeadingParagraph())
                {
                    list.Add(paragraph);
                }
            }

            return list.ToArray();
        }
    }
}
