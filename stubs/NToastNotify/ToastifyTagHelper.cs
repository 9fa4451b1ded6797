// Stand-in for NToastNotify's view part: <toastify /> writes the pending messages as calls of
// the toastr client library (served from wwwroot/lib/toastr) and removes them from TempData.
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;

namespace NToastNotify;

[HtmlTargetElement("toastify", TagStructure = TagStructure.WithoutEndTag)]
public sealed class ToastifyTagHelper : TagHelper
{
	[HtmlAttributeNotBound, ViewContext]
	public ViewContext ViewContext { get; set; }

	public override void Process(TagHelperContext context, TagHelperOutput output)
	{
		output.TagName = null;
		var messages = ToastNotification.Read(ViewContext.TempData);
		ViewContext.TempData.Remove(ToastNotification.TempDataKey);
		if (messages.Count == 0)
			return;

		// The toastr script is not added here, so the page must include it, unlike NToastNotify,
		// which adds it by default.
		var script = new System.Text.StringBuilder("<script>(function(){if(!window.toastr)return;");
		foreach (var message in messages)
			script.Append("toastr.").Append(message.Type).Append('(')
				.Append(JsonSerializer.Serialize(message.Message, encoderOptions)).Append(',')
				.Append(JsonSerializer.Serialize(message.Title ?? "", encoderOptions)).Append(");");
		output.Content.SetHtmlContent(script.Append("})();</script>").ToString());
	}

	private static readonly JsonSerializerOptions encoderOptions = new() { Encoder = JavaScriptEncoder.Default };
}
