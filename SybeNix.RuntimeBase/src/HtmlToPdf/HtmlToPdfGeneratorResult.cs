/*
 * Empty result type returned by GeneratePdf; it carries no data.
 */
namespace SybeNix.RuntimeBase.Code.HtmlToPdf
{
	public sealed class HtmlToPdfGeneratorResult
	{
	}
}
