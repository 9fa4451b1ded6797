// Stand-in for the vendor's presentation document API: reads the slides of a .pptx through
// DocumentFormat.OpenXml and exports their text as a plain PDF, one page per slide.
using DevExpress.Pdf.Native;
using DocumentFormat.OpenXml.Packaging;

namespace DevExpress.Docs.Presentation
{
	public sealed class Presentation : IDisposable
	{
		private readonly List<string[]> _slides = new();

		public Presentation(byte[] content)
		{
			using var document = PresentationDocument.Open(new MemoryStream(content, false), false);
			var part = document.PresentationPart;
			var ids = part?.Presentation?.SlideIdList?.Elements<DocumentFormat.OpenXml.Presentation.SlideId>() ?? [];
			foreach (var id in ids)
			{
				var slide = (SlidePart)part!.GetPartById(id.RelationshipId!.Value!);
				_slides.Add(slide.Slide.Descendants<DocumentFormat.OpenXml.Drawing.Paragraph>().Select(p => string.Concat(p.Descendants<DocumentFormat.OpenXml.Drawing.Text>().Select(t => t.Text))).ToArray());
			}
			Slides = new SlideCollection(_slides.Count);
		}

		public SlideCollection Slides { get; }

		public void ExportToPdf(Stream stream) => PdfText.Write(stream, _slides.SelectMany((lines, index) => index == 0 ? lines : new[] { "\f" }.Concat(lines)));

		public void Dispose() { }
	}

	public sealed class SlideCollection
	{
		internal SlideCollection(int count) => Count = count;
		public int Count { get; }
	}
}
