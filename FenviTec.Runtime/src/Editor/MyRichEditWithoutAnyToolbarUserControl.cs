using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit.Export;
using FenviTec.Runtime.Configuration;

namespace FenviTec.Runtime.Editor
{
    /// <summary>
    /// The rich-text editor as a user control. Texts are HTML whose images lie in a folder: they name the
    /// folder by MyRichEditControlConfiguration.ImagesFolderPathPlaceHolder, the editor shows them from
    /// the folder's URL, and saving writes each image as a new file into the folder.
    /// </summary>
    public class MyRichEditWithoutAnyToolbarUserControl : XtraUserControl, IMyUriProviderHolder
    {
        private static readonly Regex PlaceHolderReference =
            new(Regex.Escape(MyRichEditControlConfiguration.ImagesFolderPathPlaceHolder) + "/([^\"'\\s)<>]+)");

        private HashSet<string> _oldImageFiles = new(StringComparer.OrdinalIgnoreCase);
        private HashSet<string> _writtenImageFiles = new(StringComparer.OrdinalIgnoreCase);
        private bool _canDeleteOldImages;
        private string _setText;
        private string _shownText;

        public MyRichEditWithoutAnyToolbarUserControl()
        {
            Editor = new MyRichEditControl { Dock = DockStyle.Fill };
            Controls.Add(Editor);
        }

        protected MyRichEditControl Editor { get; }

        public MyRichEditControlConfiguration Configuration => Editor.Configuration;

        public virtual void Configure(MyRichEditControlConfiguration configuration)
        {
            Editor.Configure(configuration);
        }

        /// <summary>
        /// Shows the HTML text; the images it names by the placeholder are the text's old images, which
        /// a later DeleteOldImages may remove once the saved text no longer uses them.
        /// </summary>
        public void SetDocumentText(string text, string externalImagesFolderPath, string externalImagesFolderUrl, bool canDeleteOldImages)
        {
            text ??= string.Empty;
            _canDeleteOldImages = canDeleteOldImages;
            _oldImageFiles = new HashSet<string>(referencedImageFiles(text, externalImagesFolderPath), StringComparer.OrdinalIgnoreCase);
            _writtenImageFiles.Clear();

            var shown = string.IsNullOrEmpty(externalImagesFolderUrl)
                ? text
                : text.Replace(MyRichEditControlConfiguration.ImagesFolderPathPlaceHolder, externalImagesFolderUrl.TrimEnd('/'));
            var document = Editor.Document;
            document.Delete(document.Range);
            document.InsertHtmlText(document.Range.Start, shown);
            _setText = text;
            _shownText = document.GetText(document.Range);
        }

        /// <summary>
        /// The HTML text, with every image written as a new file into the folder and named by the
        /// placeholder.
        /// </summary>
        public string GetDocumentText(string externalImagesFolderPath)
        {
            if (!string.IsNullOrEmpty(externalImagesFolderPath))
            {
                Directory.CreateDirectory(externalImagesFolderPath);
            }

            var document = Editor.Document;
            // A document that was not edited gives back the text it was set to, which still names its images.
            if (_setText != null && document.GetText(document.Range) == _shownText)
            {
                _writtenImageFiles.UnionWith(_oldImageFiles);
                return _setText;
            }

            return document.GetHtmlText(
                document.Range,
                new MyUriProvider(this, () => externalImagesFolderPath),
                new HtmlDocumentExporterOptions { ExportRootTag = DevExpress.XtraRichEdit.Export.Html.ExportRootTag.Body });
        }

        /// <summary>
        /// Deletes the text's old images that the last saved text did not write again, if both the
        /// caller and the text's owner allow it. The saved images are the old ones from then on.
        /// </summary>
        public void DeleteOldImages(bool canDelete)
        {
            if (canDelete && _canDeleteOldImages)
            {
                foreach (var filePath in _oldImageFiles.Where(file => !_writtenImageFiles.Contains(file) && File.Exists(file)))
                {
                    File.Delete(filePath);
                }
            }

            _oldImageFiles = _writtenImageFiles;
            _writtenImageFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        public void ManuallySetFocus()
        {
            Editor.Focus();
        }

        void IMyUriProviderHolder.NotifyFileWritten(string filePath)
        {
            _writtenImageFiles.Add(filePath);
        }

        private static IEnumerable<string> referencedImageFiles(string text, string imagesFolderPath) =>
            string.IsNullOrEmpty(imagesFolderPath)
                ? []
                : PlaceHolderReference.Matches(text).Cast<Match>().Select(match => Path.Combine(imagesFolderPath, match.Groups[1].Value));
    }
}
