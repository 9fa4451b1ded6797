// Stand-in for DevExtreme.AspNet.Mvc's widget builders: each builder collects the widget's options (named as the
// client library names them, from the builder's method names) and writes a <div> with the jQuery call that creates
// the DevExtreme widget on it. Razor templates are written as <script type="text/html"> blocks that DevExtreme's
// ASP.NET template engine (dx.aspnet.mvc.js) compiles; a widget written inside a template is created by that engine.
using System.Collections;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using DevExtreme.AspNet.Mvc.Builders;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace DevExtreme.AspNet.Mvc
{
	public static class HtmlHelperExtensions
	{
		public static WidgetFactory DevExtreme(this IHtmlHelper html) => new(html);
	}

	public sealed class WidgetFactory(IHtmlHelper html)
	{
		public TextBoxBuilder TextBox() => new() { Html = html };
		public SelectBoxBuilder SelectBox() => new() { Html = html };
		public TextAreaBuilder TextArea() => new() { Html = html };
		public PopupBuilder Popup() => new() { Html = html };
		public DataGridBuilder<object> DataGrid() => new() { Html = html };
		public DataGridBuilder<T> DataGrid<T>() => new() { Html = html };
		public TreeListBuilder<T> TreeList<T>() => new() { Html = html };
	}

	/// <summary>JavaScript written as it is: a function, the name of one, or an expression.</summary>
	public sealed class JS(string code)
	{
		public string Code { get; } = code;
	}

	/// <summary>A Razor template (a lambda that writes markup for an item).</summary>
	public sealed class RazorBlock(Func<object, object> template)
	{
		internal Func<object, object> Template { get; } = template;
	}

	public static class CollectionFactoryExtensions
	{
		public static DataGridColumnBuilder<T> AddFor<T, TProperty>(this CollectionFactory<DataGridColumnBuilder<T>> columns, Expression<Func<T, TProperty>> property)
		{
			var member = property.Body is UnaryExpression { Operand: MemberExpression inner } ? inner : (MemberExpression)property.Body;
			return columns.Add().DataField(member.Member.Name);
		}
	}

	public enum ColumnResizingMode { NextColumn, Widget }
	public enum TreeListDataStructure { Plain, Tree }
	public enum TreeListScrollingMode { Standard, Virtual, Infinite }
	public enum GridScrollingMode { Standard, Virtual, Infinite }
	public enum SelectionMode { None, Single, Multiple }
	public enum GridSortingMode { None, Single, Multiple }
	public enum GridEditMode { Batch, Cell, Row, Form, Popup }
	public enum StateStoringType { LocalStorage, SessionStorage, Custom }
	public enum GridSelectionShowCheckBoxesMode { None, OnClick, OnLongTap, Always }
	public enum GridCommandColumnType { Adaptive, Buttons, DetailExpand, Selection, Drag }
	public enum HorizontalAlignment { Center, Left, Right }
	public enum Toolbar { Top, Bottom }
	public enum ToolbarItemLocation { After, Before, Center }
	public enum GridColumnDataType { String, Number, Date, Boolean, Object, DateTime }
}

namespace DevExtreme.AspNet.Mvc.Builders
{
	/// <summary>Options of a widget or of one of its parts; each method sets the option its name gives.</summary>
	public abstract class OptionsBuilder<TBuilder> : IOptionsSource where TBuilder : OptionsBuilder<TBuilder>
	{
		public Dictionary<string, object> Options { get; } = new();

		public TBuilder Option(string name, object value)
		{
			Options[name] = value;
			return (TBuilder)this;
		}

		private TBuilder set(object value, [CallerMemberName] string name = "") =>
			Option(char.ToLowerInvariant(name[0]) + name[1..], value);

		private TBuilder handler(string function, [CallerMemberName] string name = "") => set(new JS(function), name);

		private TBuilder part<TPart>(Action<TPart> configure, [CallerMemberName] string name = "") where TPart : new()
		{
			var builder = new TPart();
			configure(builder);
			return set(builder, name);
		}

		private TBuilder template(object template, [CallerMemberName] string name = "") => set(template switch
		{
			RazorBlock block => new TemplateOption(block.Template),
			Func<object, object> razor => new TemplateOption(razor),
			_ => template
		}, name);

		// Values.
		public TBuilder Title(string value) => set(value);
		public TBuilder Visible(bool value) => set(value);
		public TBuilder Enabled(bool value) => set(value);
		public TBuilder Width(double value) => set(value);
		public TBuilder Width(string value) => set(value);
		public TBuilder Height(double value) => set(value);
		public TBuilder Height(string value) => set(value);
		public TBuilder MinWidth(double value) => set(value);
		public TBuilder MaxWidth(string value) => set(value);
		public TBuilder MaxHeight(string value) => set(value);
		public TBuilder DeferRendering(bool value) => set(value);
		public TBuilder Value(object value) => set(value);
		public TBuilder AcceptCustomValue(bool value) => set(value);
		public TBuilder ShowClearButton(bool value) => set(value);
		public TBuilder ShowDataBeforeSearch(bool value) => set(value);
		public TBuilder ValueExpr(string value) => set(value);
		public TBuilder DisplayExpr(string value) => set(value);
		public TBuilder KeyExpr(string value) => set(value);
		public TBuilder ParentIdExpr(string value) => set(value);
		public TBuilder DataStructure(TreeListDataStructure value) => set(value);
		public TBuilder NoDataText(string value) => set(value);
		public TBuilder Placeholder(string value) => set(value);
		public TBuilder HoverStateEnabled(bool value) => set(value);
		public TBuilder FocusedRowEnabled(bool value) => set(value);
		public TBuilder AllowColumnReordering(bool value) => set(value);
		public TBuilder AllowColumnResizing(bool value) => set(value);
		public TBuilder ColumnResizingMode(ColumnResizingMode value) => set(value);
		public TBuilder ColumnAutoWidth(bool value) => set(value);
		public TBuilder ColumnHidingEnabled(bool value) => set(value);
		public TBuilder CellHintEnabled(bool value) => set(value);
		public TBuilder WordWrapEnabled(bool value) => set(value);
		public TBuilder AutoExpandAll(bool value) => set(value);
		public TBuilder ContextMenuEnabled(bool value) => set(value);
		public TBuilder ShowBorders(bool value) => set(value);
		public TBuilder ShowColumnLines(bool value) => set(value);
		public TBuilder ShowRowLines(bool value) => set(value);
		public TBuilder ShowColumnHeaders(bool value) => set(value);
		public TBuilder Mode(object value) => set(value);
		public TBuilder Recursive(bool value) => set(value);
		public TBuilder ShowCheckBoxesMode(GridSelectionShowCheckBoxesMode value) => set(value);
		public TBuilder PageSize(int value) => set(value);
		public TBuilder AllowedPageSizes(int[] value) => set(value);
		public TBuilder ShowPageSizeSelector(bool value) => set(value);
		public TBuilder ShowInfo(bool value) => set(value);
		public TBuilder Type(object value) => set(value);
		public TBuilder CustomLoad(string function) => handler(function);
		public TBuilder CustomSave(string function) => handler(function);
		public TBuilder AllowReordering(bool value) => set(value);
		public TBuilder AllowDropInsideItem(bool value) => set(value);
		public TBuilder ShowDragIcons(bool value) => set(value);
		public TBuilder AllowUpdating(bool value) => set(value);
		public TBuilder AllowDeleting(bool value) => set(value);
		public TBuilder AllowAdding(bool value) => set(value);
		public TBuilder Toolbar(Toolbar value) => set(value);
		public TBuilder Location(ToolbarItemLocation value) => set(value);
		public TBuilder Hint(string value) => set(value);
		public TBuilder Icon(string value) => set(value);

		// Columns.
		public TBuilder DataField(string value) => set(value);
		public TBuilder Name(string value) => set(value);
		public TBuilder Caption(string value) => set(value);
		public TBuilder CssClass(string value) => set(value);
		public TBuilder DataType(GridColumnDataType value) => set(value);
		public TBuilder AllowEditing(bool value) => set(value);
		public TBuilder AllowFiltering(bool value) => set(value);
		public TBuilder AllowSorting(bool value) => set(value);
		public TBuilder AllowHiding(bool value) => set(value);
		public TBuilder AllowResizing(bool value) => set(value);
		public TBuilder HidingPriority(int value) => set(value);
		public TBuilder Fixed(bool value) => set(value);
		public TBuilder Alignment(HorizontalAlignment value) => set(value);

		// Templates: a JavaScript function (or its name), a RazorBlock or a Razor template.
		public TBuilder Template(JS value) => template(value);
		public TBuilder Template(RazorBlock value) => template(value);
		public TBuilder Template(Func<object, object> value) => template(value);
		public TBuilder ContentTemplate(JS value) => template(value);
		public TBuilder ContentTemplate(RazorBlock value) => template(value);
		public TBuilder ContentTemplate(Func<object, object> value) => template(value);
		public TBuilder CellTemplate(JS value) => template(value);
		public TBuilder CellTemplate(RazorBlock value) => template(value);
		public TBuilder CellTemplate(Func<object, object> value) => template(value);
		public TBuilder EditCellTemplate(JS value) => template(value);
		public TBuilder EditCellTemplate(RazorBlock value) => template(value);
		public TBuilder EditCellTemplate(Func<object, object> value) => template(value);

		// Data: a JavaScript store, an array of items, or a data source built by the factory.
		public TBuilder DataSource(JS value) => set(value);
		public TBuilder DataSource(IEnumerable items) => set(items);
		public TBuilder DataSource(Func<DataSourceFactory, DataSourceBuilder> configure) => set(configure(new DataSourceFactory()));
		public TBuilder Data(JS value) => set(value);
		public TBuilder Key(string value) => set(value);

		// Parts.
		public TBuilder Buttons(Action<CollectionFactory<OptionsPart>> configure) => part(configure);
		public TBuilder ToolbarItems(Action<CollectionFactory<OptionsPart>> configure) => part(configure);
		public TBuilder Lookup(Action<OptionsPart> configure) => part(configure);
		public TBuilder Editing(Action<OptionsPart> configure) => part(configure);
		public TBuilder Selection(Action<OptionsPart> configure) => part(configure);
		public TBuilder Sorting(Action<OptionsPart> configure) => part(configure);
		public TBuilder Paging(Action<OptionsPart> configure) => part(configure);
		public TBuilder Pager(Action<OptionsPart> configure) => part(configure);
		public TBuilder Scrolling(Action<OptionsPart> configure) => part(configure);
		public TBuilder RowDragging(Action<OptionsPart> configure) => part(configure);
		public TBuilder FilterRow(Action<OptionsPart> configure) => part(configure);
		public TBuilder HeaderFilter(Action<OptionsPart> configure) => part(configure);
		public TBuilder SearchPanel(Action<OptionsPart> configure) => part(configure);
		public TBuilder GroupPanel(Action<OptionsPart> configure) => part(configure);
		public TBuilder Grouping(Action<OptionsPart> configure) => part(configure);
		public TBuilder ColumnChooser(Action<OptionsPart> configure) => part(configure);
		public TBuilder ColumnFixing(Action<OptionsPart> configure) => part(configure);
		public TBuilder StateStoring(Action<OptionsPart> configure) => part(configure);
		public TBuilder LoadPanel(Action<OptionsPart> configure) => part(configure);

		// Events: JavaScript, a function or the name of one.
		public TBuilder OnInitialized(string function) => handler(function);
		public TBuilder OnClick(string function) => handler(function);
		public TBuilder OnContentReady(string function) => handler(function);
		public TBuilder OnSelectionChanged(string function) => handler(function);
		public TBuilder OnRowClick(string function) => handler(function);
		public TBuilder OnRowDblClick(string function) => handler(function);
		public TBuilder OnRowPrepared(string function) => handler(function);
		public TBuilder OnKeyDown(string function) => handler(function);
		public TBuilder OnToolbarPreparing(string function) => handler(function);
		public TBuilder OnEditorPreparing(string function) => handler(function);
		public TBuilder OnOptionChanged(string function) => handler(function);
		public TBuilder OnSaved(string function) => handler(function);
		public TBuilder OnDragChange(string function) => handler(function);
		public TBuilder OnReorder(string function) => handler(function);
	}

	/// <summary>A part of a widget's options (its selection, paging, a toolbar item …).</summary>
	public sealed class OptionsPart : OptionsBuilder<OptionsPart>;

	public sealed class DataGridColumnBuilder<T> : OptionsBuilder<DataGridColumnBuilder<T>>;

	internal interface IOptionsSource
	{
		Dictionary<string, object> Options { get; }
	}

	public sealed class CollectionFactory<TItem> : IEnumerable where TItem : new()
	{
		private readonly List<TItem> _items = [];

		public TItem Add()
		{
			var item = new TItem();
			_items.Add(item);
			return item;
		}

		public IEnumerator GetEnumerator() => _items.GetEnumerator();
	}

	public sealed class DataSourceFactory
	{
		public DataSourceBuilder Mvc() => new("mvc");
		public DataSourceBuilder Array() => new("array");
	}

	/// <summary>A store on the controller actions of the page's area (DevExpress.data.AspNet.createStore), or an array store.</summary>
	public sealed class DataSourceBuilder(string kind)
	{
		internal readonly string Kind = kind;
		internal string ControllerName, KeyName, LoadActionName, DeleteActionName;
		internal JS DataValue;

		public DataSourceBuilder Controller(string name) { ControllerName = name; return this; }
		public DataSourceBuilder LoadAction(string name) { LoadActionName = name; return this; }
		public DataSourceBuilder DeleteAction(string name) { DeleteActionName = name; return this; }
		public DataSourceBuilder Key(string name) { KeyName = name; return this; }
		public DataSourceBuilder Data(JS data) { DataValue = data; return this; }
	}

	internal sealed record TemplateOption(Func<object, object> Template);

	/// <summary>
	/// Set while a template's markup is written: widgets inside it are then created by the template engine. One for all
	/// widget types (a static field of the generic builder would be one per widget type).
	/// </summary>
	internal static class TemplateScope
	{
		internal static readonly AsyncLocal<int> Depth = new();
	}

	public abstract class WidgetBuilder<TBuilder>(string widgetName) : OptionsBuilder<TBuilder>, IHtmlContent where TBuilder : WidgetBuilder<TBuilder>
	{
		private string _id = "dx-" + Guid.NewGuid().ToString("N");

		internal IHtmlHelper Html { get; init; }

		public TBuilder ID(string id)
		{
			_id = id;
			return (TBuilder)this;
		}

		public void WriteTo(TextWriter writer, HtmlEncoder encoder)
		{
			var templates = new StringBuilder();
			var options = new StringBuilder();
			writeValue(options, Options, templates, encoder);
			var call = $"DevExpress.aspnet.createComponent({JsonSerializer.Serialize(widgetName)},{options},{JsonSerializer.Serialize(_id)});";
			if (TemplateScope.Depth.Value > 0)
			{
				// Inside a template the engine writes the element, and creates the widget once the template is rendered.
				writer.Write($"<div id=\"{encoder.Encode(_id)}\"></div>[% {call} %]");
				return;
			}
			writer.Write($"<div id=\"{encoder.Encode(_id)}\"></div>{templates}<script>jQuery(function(){{DevExpress.aspnet.setTemplateEngine();{call}DevExpress.templateRendered.fire();}});</script>");
		}

		private void writeValue(StringBuilder json, object value, StringBuilder templates, HtmlEncoder encoder)
		{
			switch (value)
			{
				case null:
					json.Append("null");
					break;
				case JS js:
					json.Append(js.Code);
					break;
				case string or bool or int or long or double or decimal or float:
					json.Append(JsonSerializer.Serialize(value));
					break;
				case Enum enumValue:
					var name = enumValue.ToString();
					json.Append(JsonSerializer.Serialize(enumValue is GridColumnDataType ? name.ToLowerInvariant() : char.ToLowerInvariant(name[0]) + name[1..]));
					break;
				case TemplateOption template:
					var id = "dx-template-" + Guid.NewGuid().ToString("N");
					var content = new StringWriter();
					TemplateScope.Depth.Value++;
					try
					{
						((IHtmlContent)template.Template(null)).WriteTo(content, encoder);
					}
					finally
					{
						TemplateScope.Depth.Value--;
					}
					templates.Append($"<script type=\"text/html\" id=\"{id}\">{content}</script>");
					json.Append($"jQuery(\"#{id}\")");
					break;
				case DataSourceBuilder source when source.Kind == "array":
					json.Append("{store:{type:\"array\",key:").Append(JsonSerializer.Serialize(source.KeyName)).Append(",data:")
						.Append(source.DataValue?.Code ?? "[]").Append("}}");
					break;
				case DataSourceBuilder source:
					var urls = Html.ViewContext.HttpContext.RequestServices.GetRequiredService<IUrlHelperFactory>().GetUrlHelper(Html.ViewContext);
					json.Append("DevExpress.data.AspNet.createStore({key:").Append(JsonSerializer.Serialize(source.KeyName))
						.Append(",loadUrl:").Append(JsonSerializer.Serialize(urls.Action(source.LoadActionName, source.ControllerName)));
					if (source.DeleteActionName != null)
						json.Append(",deleteUrl:").Append(JsonSerializer.Serialize(urls.Action(source.DeleteActionName, source.ControllerName)));
					json.Append("})");
					break;
				case IOptionsSource part:
					writeValue(json, part.Options, templates, encoder);
					break;
				case IDictionary dictionary:
					json.Append('{');
					var first = true;
					foreach (DictionaryEntry entry in dictionary)
					{
						json.Append(first ? "" : ",").Append(JsonSerializer.Serialize(Convert.ToString(entry.Key, CultureInfo.InvariantCulture))).Append(':');
						writeValue(json, entry.Value, templates, encoder);
						first = false;
					}
					json.Append('}');
					break;
				case IEnumerable items:
					json.Append('[');
					var firstItem = true;
					foreach (var item in items)
					{
						json.Append(firstItem ? "" : ",");
						writeValue(json, item, templates, encoder);
						firstItem = false;
					}
					json.Append(']');
					break;
				default:
					// A view model or an anonymous object: its properties under their own names.
					writeValue(json, value.GetType().GetProperties().Where(property => property.GetIndexParameters().Length == 0)
						.ToDictionary(property => property.Name, property => property.GetValue(value)), templates, encoder);
					break;
			}
		}
	}

	public sealed class TextBoxBuilder() : WidgetBuilder<TextBoxBuilder>("dxTextBox");

	public sealed class SelectBoxBuilder() : WidgetBuilder<SelectBoxBuilder>("dxSelectBox");

	public sealed class TextAreaBuilder() : WidgetBuilder<TextAreaBuilder>("dxTextArea");

	public sealed class PopupBuilder() : WidgetBuilder<PopupBuilder>("dxPopup");

	public sealed class DataGridBuilder<T>() : WidgetBuilder<DataGridBuilder<T>>("dxDataGrid")
	{
		public new DataGridBuilder<T> Columns(Action<CollectionFactory<DataGridColumnBuilder<T>>> configure)
		{
			var columns = new CollectionFactory<DataGridColumnBuilder<T>>();
			configure(columns);
			return Option("columns", columns);
		}
	}

	public sealed class TreeListBuilder<T>() : WidgetBuilder<TreeListBuilder<T>>("dxTreeList")
	{
		public new TreeListBuilder<T> Columns(Action<CollectionFactory<DataGridColumnBuilder<T>>> configure)
		{
			var columns = new CollectionFactory<DataGridColumnBuilder<T>>();
			configure(columns);
			return Option("columns", columns);
		}
	}
}
