/*
 * Holds the input settings for one PDF render: target path, HTML source choices, header title,
 * footer switch and margins. By default the page-number footer is on and the margins are 40 left
 * and right and 25 top and bottom.
 */
namespace SybeNix.RuntimeBase.Code.HtmlToPdf
{
	public sealed class HtmlToPdfGeneratorInformation
	{
		public string DestinationPdfFilePath { get; set; }

		public string? Url { get; set; }

		public string? SourceHtmlFilePath { get; set; }

		public string? Html { get; set; }

		public string? MediaType { get; set; }

		public string HeaderTitle { get; set; }

		public bool PrintFooterPageNumbers { get; set; }

		public float MarginLeft { get; set; }

		public float MarginRight { get; set; }

		public float MarginTop { get; set; }

		public float MarginBottom { get; set; }

		public HtmlToPdfGeneratorInformation()
		{
			PrintFooterPageNumbers = true;
			MarginLeft = 40f;
			MarginRight = 40f;
			MarginTop = 25f;
			MarginBottom = 25f;
		}
	}
}
