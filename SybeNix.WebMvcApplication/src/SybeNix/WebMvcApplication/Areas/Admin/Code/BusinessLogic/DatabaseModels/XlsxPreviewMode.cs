/*
 * Names the two ways an xlsx preview can be rendered.
 */
using Newtonsoft.Json;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseModels;

public enum XlsxPreviewMode
{
	HtmlTable,
	DevExpressPdf
}
