/*
 * Prepares a field value for display: HTML in the Description and VariantTexts fields becomes
 * plain text, with a null conversion result becoming empty.
 */
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Standards
{
	public static class StandardDifferenceText
	{
		public static string Display(string field, string value)
		{
			if (
				(field == "Description" || field == "VariantTexts") &&
				SybeNixHtmlHelper.DoesContainHtml(value)
			)
			{
				return SybeNixHtmlHelper.ConvertHtmlToPlainText(value) ?? "";
			}

			return value;
		}
	}
}
