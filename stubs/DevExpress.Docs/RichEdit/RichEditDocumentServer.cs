// Stand-in for the vendor's non-visual rich-edit document server: loads and saves .docx (through
// DocumentFormat.OpenXml), HTML and plain text, and exports the text as a plain PDF.
using System.Text;
using DevExpress.Pdf.Native;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export.OpenXml;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.XtraRichEdit
{
	public enum DocumentFormat { Undefined, PlainText, Rtf, Html, OpenXml, Mht, Odt, Doc, Docm, Dot, Dotx, Dotm }
	public enum RestrictedHyperlinkRemovalMode { None, Remove, ReplaceWithText }

	public class RichEditDocumentServer : IDisposable
	{
		private WordPackage? _package;

		public Document Document { get; } = new();
		public RichEditDocumentServerOptions Options { get; } = new();
		public DocumentLayout DocumentLayout { get; } = new();

		// The stand-in never fetches external content, so a replaced URI service has nothing to refuse.
		public void ReplaceService<T>(T service) where T : class { }

		public void CreateNewDocument()
		{
			_package?.Dispose();
			_package = null;
			Document.Model = new DocModel();
			Document.Styles.Clear();
			Document.Styles.AddLoaded(new ParagraphStyle { Name = "Normal", StyleId = "Normal" });
			Document.Model.Paragraphs[0].Style = Document.Styles["Normal"];
			Document.DocumentProperties = new DocumentProperties();
		}

		public void LoadDocument(string fileName) => LoadDocument(fileName, FormatOf(fileName));
		public void LoadDocument(string fileName, DocumentFormat format) => Load(File.ReadAllBytes(fileName), format);
		public void LoadDocument(Stream stream, DocumentFormat format) => Load(ReadAll(stream), format);

		public Task<bool> LoadDocumentAsync(Stream stream, DocumentFormat format, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			try { Load(ReadAll(stream), format); }
			catch (Exception exception) when (exception is not OperationCanceledException) { return Task.FromResult(false); }
			return Task.FromResult(true);
		}

		private void Load(byte[] content, DocumentFormat format)
		{
			switch (format)
			{
				case DocumentFormat.OpenXml or DocumentFormat.Docm or DocumentFormat.Dotx or DocumentFormat.Dotm:
					var package = WordPackage.Load(content, Document);
					_package?.Dispose();
					_package = package;
					break;
				case DocumentFormat.Html or DocumentFormat.PlainText:
					CreateNewDocument();
					var text = Encoding.UTF8.GetString(content);
					if (format == DocumentFormat.Html) Document.InsertHtmlText(Document.Range.Start, text);
					else Document.InsertText(Document.Range.Start, text);
					break;
				// RTF, DOC, ODT, MHT and DOT input lands here and throws, unlike the library,
				// which reads these formats.
				default:
					throw new NotSupportedException("The stand-in reads OpenXml, HTML and plain text documents only: " + format);
			}
		}

		public void SaveDocument(string fileName, DocumentFormat format)
		{
			using var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			SaveDocument(stream, format);
		}

		public void SaveDocument(Stream stream, DocumentFormat format)
		{
			switch (format)
			{
				case DocumentFormat.OpenXml or DocumentFormat.Docm or DocumentFormat.Dotx or DocumentFormat.Dotm:
					(_package ??= WordPackage.Create()).Save(Document, stream);
					break;
				case DocumentFormat.Html:
					Write(stream, Document.GetHtmlText(Document.Range, null, new Export.HtmlDocumentExporterOptions { EmbedImages = true, ExportRootTag = Export.Html.ExportRootTag.Html }));
					break;
				case DocumentFormat.PlainText:
					Write(stream, string.Join(Environment.NewLine, HtmlContent.Lines(Document.Model)));
					break;
				// RTF, DOC, ODT, MHT and DOT output also throws here, while the library writes
				// these formats.
				default:
					throw new NotSupportedException("The stand-in writes OpenXml, HTML and plain text documents only: " + format);
			}
		}

		public void ExportToPdf(string fileName)
		{
			using var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			ExportToPdf(stream);
		}

		public void ExportToPdf(Stream stream) => ExportToPdf(stream, null);

		/// <summary>
		/// Of the export options only the page range is used, unlike the library, which applies the
		/// others too.
		/// </summary>
		public void ExportToPdf(Stream stream, PdfExportOptions? options) =>
			PdfText.Write(stream, HtmlContent.Lines(Document.Model), options?.PageRange, DocumentLayout.OnPageFormatted);

		public Task ExportToPdfAsync(Stream stream, PdfExportOptions options, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			ExportToPdf(stream, options);
			return Task.CompletedTask;
		}

		public void Dispose() => _package?.Dispose();

		private static void Write(Stream stream, string text)
		{
			var bytes = Encoding.UTF8.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		private static byte[] ReadAll(Stream stream)
		{
			using var copy = new MemoryStream();
			stream.CopyTo(copy);
			return copy.ToArray();
		}

		private static DocumentFormat FormatOf(string fileName) => Path.GetExtension(fileName).ToLowerInvariant() switch
		{
			".htm" or ".html" => DocumentFormat.Html,
			".txt" => DocumentFormat.PlainText,
			".rtf" => DocumentFormat.Rtf,
			".doc" => DocumentFormat.Doc,
			".odt" => DocumentFormat.Odt,
			".docm" => DocumentFormat.Docm,
			".dotx" => DocumentFormat.Dotx,
			".dotm" => DocumentFormat.Dotm,
			_ => DocumentFormat.OpenXml,
		};
	}

	public sealed class RichEditDocumentServerOptions
	{
		public RichEditSecurityLoadingOptions SecurityLoadingOptions { get; } = new();
	}

	// The stand-in loads no macros, OLE or ActiveX content and fetches no linked pictures or
	// included content, so these switches have nothing left to remove.
	public sealed class RichEditSecurityLoadingOptions
	{
		public bool RemoveMacros { get; set; }
		public bool RemoveOleObjects { get; set; }
		public bool RemoveActiveXContent { get; set; }
		public bool RemoveDDEFields { get; set; }
		public bool RemoveIncludePictureFields { get; set; }
		public bool RemoveExternalImages { get; set; }
		public bool RemoveRestrictedLinks { get; set; }
		public RestrictedHyperlinkRemovalMode RestrictedHyperlinkRemovalMode { get; set; }
	}

	// Raises PageFormatted for each page that the PDF export lays out.
	public sealed class DocumentLayout
	{
		public event EventHandler<PageFormattedEventArgs>? PageFormatted;
		internal void OnPageFormatted(int pageIndex) => PageFormatted?.Invoke(this, new PageFormattedEventArgs(pageIndex));
	}

	public sealed class PageFormattedEventArgs : EventArgs
	{
		internal PageFormattedEventArgs(int pageIndex) => PageIndex = pageIndex;
		public int PageIndex { get; }
	}
}
