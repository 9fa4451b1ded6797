// Stand-in for DevExtreme.AspNet.Mvc's widget builders: each builder collects the widget's
// options and writes a <div> with the jQuery call that creates the DevExtreme widget on it.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using DevExtreme.AspNet.Mvc.Builders;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace DevExtreme.AspNet.Mvc
{
	public static class HtmlHelperExtensions
	{
		public static WidgetFactory DevExtreme(this IHtmlHelper html) => new();
	}

	public sealed class WidgetFactory
	{
		public TextBoxBuilder TextBox() => new();
		public SelectBoxBuilder SelectBox() => new();
		public TextAreaBuilder TextArea() => new();
	}
}

namespace DevExtreme.AspNet.Mvc.Builders
{
	public abstract class WidgetBuilder<TBuilder>(string widgetName) : IHtmlContent where TBuilder : WidgetBuilder<TBuilder>
	{
		private readonly Dictionary<string, object> _options = new();
		private string _id = "dx-" + Guid.NewGuid().ToString("N");

		public TBuilder ID(string id)
		{
			_id = id;
			return (TBuilder)this;
		}

		public TBuilder Option(string name, object value)
		{
			_options[name] = value;
			return (TBuilder)this;
		}

		// Event handlers are JavaScript (a function or the name of one) and are written as they are.
		public TBuilder OnInitialized(string handler) => Option("onInitialized", new JS(handler));

		public void WriteTo(TextWriter writer, HtmlEncoder encoder)
		{
			var script = new StringBuilder("{");
			foreach (var (name, value) in _options)
				script.Append(JsonSerializer.Serialize(name)).Append(':')
					.Append(value is JS js ? js.Code : JsonSerializer.Serialize(value, jsonOptions)).Append(',');
			var id = encoder.Encode(_id);
			writer.Write($"<div id=\"{id}\"></div><script>jQuery(function($){{$(\"#{id}\").{widgetName}({script.ToString().TrimEnd(',')}}});}});</script>");
		}

		private sealed record JS(string Code);

		private static readonly JsonSerializerOptions jsonOptions = new() { Encoder = JavaScriptEncoder.Default, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
	}

	public sealed class TextBoxBuilder() : WidgetBuilder<TextBoxBuilder>("dxTextBox");

	public sealed class SelectBoxBuilder() : WidgetBuilder<SelectBoxBuilder>("dxSelectBox");

	public sealed class TextAreaBuilder() : WidgetBuilder<TextAreaBuilder>("dxTextArea");
}
