/*
 * Adds a Focus() option to DevExtreme text box, select box and text area builders. Each one
 * registers an onInitialized script that focuses the widget from a zero-delay timeout, so the
 * focus call runs after the current initialization has finished.
 */
using DevExtreme.AspNet.Mvc.Builders;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class DevExtremeExtensions
	{
		public static TextBoxBuilder Focus(this TextBoxBuilder builder)
		{
			builder.OnInitialized(@"function (e) {
    setTimeout(function () {
        e.component.focus();
    }, 0)
}");
			return builder;
		}

		public static SelectBoxBuilder Focus(this SelectBoxBuilder builder)
		{
			builder.OnInitialized(@"function (e) {
    setTimeout(function () {
        e.component.focus();
    }, 0)
}");
			return builder;
		}

		public static TextAreaBuilder Focus(this TextAreaBuilder builder)
		{
			builder.OnInitialized(@"function (e) {
    setTimeout(function () {
        e.component.focus();
    }, 0)
}");
			return builder;
		}
	}
}
