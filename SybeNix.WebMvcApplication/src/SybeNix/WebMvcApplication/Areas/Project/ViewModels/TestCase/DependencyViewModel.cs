/*
 * Holds one dependency entry for a test case view: id, position, titles, rule text and an optional
 * base64 image with its size.
 */
using System.Drawing;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase
{
	public sealed class DependencyViewModel
	{
		public int ID { get; set; }

		public int Index { get; set; }

		public string Title { get; set; }

		public string TitleIntelligent { get; set; }

		public string RuleText { get; set; } = string.Empty;

		public bool HasDepImage { get; set; }

		public string ImageSrcAsBase64 { get; set; }

		public Size ImageSize { get; set; }
	}
}
