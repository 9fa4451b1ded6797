/*
 * Renders Markdown to HTML with Markdig, using the advanced extensions and SmartyPants quote
 * characters taken from resources. The HTML then passes through SimpleSanitizer.SanitizeSimple
 * before it is returned.
 */
using Markdig;
using Markdig.Extensions.SmartyPants;
using SybeNix.Runtime.Code.Helper.Sanitization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.Helper;

public static class MarkdownToHtmlConverter
{
	/// <summary>
	/// doFormat returns null or whitespace input unchanged, so this maps null to empty text and
	/// keeps whitespace as it is.
	/// </summary>
	public static string Convert(string content) => doFormat(content) ?? string.Empty;

	private static string doFormat(string content)
	{
		if (string.IsNullOrWhiteSpace(content))
		{
			return content;
		}

		content = content.Trim();

		SmartyPantOptions smartyPantOptions = new()
		{
			Mapping =
					{
						[SmartyPantType.Quote] = Resources.SmartyPantType_Quote,
						[SmartyPantType.LeftQuote] = Resources.SmartyPantType_LeftQuote,
						[SmartyPantType.RightQuote] = Resources.SmartyPantType_RightQuote,
						[SmartyPantType.DoubleQuote] = Resources.SmartyPantType_DoubleQuote,
						[SmartyPantType.LeftDoubleQuote] = Resources.SmartyPantType_LeftDoubleQuote,
						[SmartyPantType.RightDoubleQuote] = Resources.SmartyPantType_RightDoubleQuote
					}
		};
		// The pipeline is built again on every call.
		MarkdownPipeline pipeline = new MarkdownPipelineBuilder().UseSmartyPants(smartyPantOptions).UseAdvancedExtensions().Build();
		string htmlContent = Markdig.Markdown.ToHtml(content, pipeline);
		string html = SimpleSanitizer.SanitizeSimple(htmlContent);
		return html;
	}
}
