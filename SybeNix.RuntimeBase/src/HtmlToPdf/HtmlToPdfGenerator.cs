/*
 * Renders HTML into a PDF file with the HiQPdf converter on 595 by 842 point portrait pages.
 * GeneratePdf stores the settings in a field and builds the converter. setHeader and setFooter
 * then read those stored settings to add an optional centred title and an optional right-aligned
 * page-number footer. The HTML comes from the Html string, else the file at SourceHtmlFilePath,
 * else a download of Url. The returned result carries no data.
 */
using System.Drawing;
using System.IO;
using System.Text;
using HiQPdf;
using SybeNix.RuntimeBase.Properties;

namespace SybeNix.RuntimeBase.Code.HtmlToPdf
{
	public sealed class HtmlToPdfGenerator
	{
		private HiQPdf.HtmlToPdf _htmlToPdfConverter;
		private HtmlToPdfGeneratorInformation _information;
		private const float FontSize = 11f;

		public HtmlToPdfGeneratorResult GeneratePdf(HtmlToPdfGeneratorInformation information)
		{
			HtmlToPdfGeneratorResult result = new HtmlToPdfGeneratorResult();
			_information = information;
			HtmlToPdfGenerator htmlToPdfGenerator = this;
			HiQPdf.HtmlToPdf val = new HiQPdf.HtmlToPdf();
			val.SerialNumber = "YOUR-HIQPDF-SERIAL-NUMBER".Trim();
			val.Document.PageOrientation = PdfPageOrientation.Portrait;
			val.Document.PageSize = new PdfPageSize(595f, 842f);
			val.Document.Margins = new PdfMargins(information.MarginLeft, information.MarginRight, information.MarginTop, information.MarginBottom);
			htmlToPdfGenerator._htmlToPdfConverter = val;
			// calcBrowserWidth reads the converter's page size and margins, so it must run after
			// the converter is assigned above.
			int num = calcBrowserWidth();
			if (num > 0)
			{
				_htmlToPdfConverter.BrowserWidth = num;
			}
			if (!string.IsNullOrWhiteSpace(information.MediaType))
			{
				_htmlToPdfConverter.MediaType = information.MediaType;
			}
			setHeader(_htmlToPdfConverter.Document);
			setFooter(_htmlToPdfConverter.Document);
			// Html wins even when SourceHtmlFilePath is also set; a source file is read as UTF-8.
			if (!string.IsNullOrEmpty(information.Html))
			{
				_htmlToPdfConverter.ConvertHtmlToFile(information.Html, information.Url, information.DestinationPdfFilePath);
			}
			else if (!string.IsNullOrEmpty(information.SourceHtmlFilePath))
			{
				string text = File.ReadAllText(information.SourceHtmlFilePath, Encoding.UTF8);
				_htmlToPdfConverter.ConvertHtmlToFile(text, information.Url, information.DestinationPdfFilePath);
			}
			else
			{
				_htmlToPdfConverter.ConvertUrlToFile(information.Url, information.DestinationPdfFilePath);
			}
			return result;
		}

		private int calcBrowserWidth()
		{
			// Converts the printable width from points to 96-per-inch pixels by multiplying by
			// 1/72 and then by 96. With default margins, (595 - 40 - 40) / 72 * 96 = 686.67, which
			// truncates to 686. A non-positive result returns 0, so the converter's own width is
			// left as it is.
			int browserWidth = (int)(((_htmlToPdfConverter?.Document?.PageSize?.Width ?? 0f) - (_htmlToPdfConverter?.Document?.Margins?.Left ?? 0f) - (_htmlToPdfConverter?.Document?.Margins?.Right ?? 0f)) * 0.013888889f * 96f);
			if (browserWidth > 0)
			{
				return browserWidth;
			}
			return 0;
		}

		private void setHeader(PdfDocumentControl htmlToPdfDocument)
		{
			if (string.IsNullOrWhiteSpace(_information?.HeaderTitle))
			{
				htmlToPdfDocument.Header.Enabled = false;
				return;
			}
			htmlToPdfDocument.Header.Enabled = true;
			htmlToPdfDocument.Header.Height = 22f;
			// The text box spans the page between the left and right margins; in landscape the
			// page height is used instead of the width.
			float width = ((htmlToPdfDocument.PageOrientation == PdfPageOrientation.Portrait) ? htmlToPdfDocument.PageSize.Width : htmlToPdfDocument.PageSize.Height) - htmlToPdfDocument.Margins.Left - htmlToPdfDocument.Margins.Right;
			float height = htmlToPdfDocument.Header.Height;
			Font font = new Font("Arial", FontSize, GraphicsUnit.Point);
			PdfText text = new PdfText(0f, 0f, width, height, _information.HeaderTitle, font);
			text.HorizontalAlign = PdfTextHAlign.Center;
			text.EmbedSystemFont = true;
			htmlToPdfDocument.Header.Layout(text);
		}

		private void setFooter(PdfDocumentControl htmlToPdfDocument)
		{
			if (_information?.PrintFooterPageNumbers != true)
			{
				htmlToPdfDocument.Footer.Enabled = false;
				return;
			}
			htmlToPdfDocument.Footer.Enabled = true;
			// The footer is made taller by the bottom margin and its text is placed that far down.
			// With the default 25, the box is 47 high and the text starts at 25.
			htmlToPdfDocument.Footer.Height = 22f + _information.MarginBottom;
			float width = ((htmlToPdfDocument.PageOrientation == PdfPageOrientation.Portrait) ? htmlToPdfDocument.PageSize.Width : htmlToPdfDocument.PageSize.Height) - htmlToPdfDocument.Margins.Left - htmlToPdfDocument.Margins.Right;
			float height = htmlToPdfDocument.Footer.Height;
			Font font = new Font("Arial", FontSize, GraphicsUnit.Point);
			PdfText text = new PdfText(0f, _information.MarginBottom, width, height, Resources.PageCountFooter, font);
			text.HorizontalAlign = PdfTextHAlign.Right;
			text.EmbedSystemFont = true;
			htmlToPdfDocument.Footer.Layout(text);
		}
	}
}
