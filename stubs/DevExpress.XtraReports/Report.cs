// Stand-in for the vendor's report class: layout saved and loaded as XML (each object an element,
// its properties attributes, its collections child elements of numbered items), parameters, data
// binding of "[Column]" expressions, and a PDF export that writes the report's text (no layout
// engine is rebuilt).
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using DevExpress.Pdf.Native;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
	public class XtraReport : XtraReportBase
	{
		private string _rootName = "XtraReportsLayout";
		internal readonly Stack<DataRow> CurrentRows = new();

		public string DisplayName { get; set; } = string.Empty;
		public int PageWidth { get; set; } = 850;
		public DevExpress.Drawing.DXMargins Margins { get; set; } = new(100, 100, 100, 100);
		public ParameterCollection Parameters { get; } = new();
		public bool RequestParameters { get; set; } = true;
		// Named values kept with the report, e.g. which data serializer stores its data source.
		public Dictionary<string, string> Extensions { get; } = new();
		// Objects (such as a data set) kept in the layout in serialized form.
		public List<ObjectStorageInfo> ObjectStorage { get; } = new();

		public static XtraReport FromXmlFile(string fileName, bool loadState)
		{
			var report = new XtraReport();
			report.LoadLayoutFromXml(fileName);
			return report;
		}

		public void LoadLayout(string fileName)
		{
			using var stream = File.OpenRead(fileName);
			LoadLayout(stream);
		}

		// Layouts saved as code (not starting with "<") are read only when the settings allow it.
		public void LoadLayout(Stream stream)
		{
			var bytes = new MemoryStream();
			stream.CopyTo(bytes);
			var text = new StreamReader(new MemoryStream(bytes.ToArray())).ReadToEnd();
			if (!text.TrimStart().StartsWith("<", StringComparison.Ordinal) && Configuration.Settings.Default.AllowCodeDomLayoutDeserialization)
			{
				Bands.Clear();
				Controls.Clear();
				CodeLayout.Read(this, text);
				return;
			}
			bytes.Position = 0;
			try { LoadLayoutFromXml(bytes); }
			catch (XmlException exception) { throw new NotSupportedException("Only XML report layouts can be loaded.", exception); }
		}

		public void LoadLayoutFromXml(string fileName)
		{
			using var stream = File.OpenRead(fileName);
			LoadLayoutFromXml(stream);
		}

		public void LoadLayoutFromXml(Stream stream, bool loadState = true)
		{
			var root = XDocument.Load(stream).Root ?? throw new XmlException("The report layout has no root element.");
			Bands.Clear();
			Controls.Clear();
			ExpressionBindings.Clear();
			Parameters.Clear();
			_rootName = root.Name.LocalName;
			TypeName = Get(root, "ControlType");
			ReadFrom(root);
		}

		public void SaveLayoutToXml(string fileName)
		{
			using var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			SaveLayoutToXml(stream);
		}

		public void SaveLayoutToXml(Stream stream)
		{
			var root = Raw != null ? new XElement(Raw.Name, Raw.Attributes(), Raw.Elements()) : new XElement(_rootName);
			Set(root, "ControlType", TypeName ?? nameof(XtraReport));
			WriteTo(root);
			using var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new System.Text.UTF8Encoding(false), CloseOutput = false });
			new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(writer);
		}

		internal override void WriteTo(XElement element)
		{
			base.WriteTo(element);
			Set(element, "DisplayName", DisplayName);
			Set(element, "PageWidth", PageWidth.ToString(CultureInfo.InvariantCulture));
			Set(element, "Margins", Floats(Margins.Left, Margins.Right, Margins.Top, Margins.Bottom));
			Set(element, "RequestParameters", RequestParameters ? null : "false");
			Layout.WriteItems(element, "Parameters", Parameters.Select(p =>
			{
				var item = p.Raw != null ? new XElement("Item", p.Raw.Attributes(), p.Raw.Elements()) : new XElement("Item");
				Set(item, "Name", p.Name);
				Set(item, "Type", p.Type.FullName);
				item.SetAttributeValue("Value", Convert.ToString(p.Value, CultureInfo.InvariantCulture) ?? string.Empty);
				return item;
			}));
		}

		internal override void ReadFrom(XElement element)
		{
			base.ReadFrom(element);
			DisplayName = Get(element, "DisplayName") ?? string.Empty;
			if (int.TryParse(Get(element, "PageWidth"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var width)) PageWidth = width;
			if (Get(element, "Margins") is { } margins) { var m = ParseFloats(margins); Margins = new DevExpress.Drawing.DXMargins(m[0], m[1], m[2], m[3]); }
			RequestParameters = Get(element, "RequestParameters") != "false";
			foreach (var item in Layout.Items(element, "Parameters"))
			{
				var type = Type.GetType(Get(item, "Type") ?? string.Empty) ?? typeof(string);
				var text = Get(item, "Value");
				Parameters.Add(new Parameter
				{
					Raw = item,
					Name = Get(item, "Name") ?? string.Empty,
					Type = type,
					Value = text is null ? null : type == typeof(string) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture),
				});
			}
		}

		public XRControl? FindControl(string name, bool ignoreCase) =>
			Layout.Descendants(this).FirstOrDefault(c => string.Equals(c.Name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));

		// The value of the column in the data row being printed; null outside printing.
		public object? GetCurrentColumnValue(string columnName) =>
			CurrentRows.Count > 0 && CurrentRows.Peek().Table.Columns.Contains(columnName) && CurrentRows.Peek()[columnName] is not DBNull ? CurrentRows.Peek()[columnName] : null;

		public void ExportToPdf(Stream stream)
		{
			var lines = new List<string>();
			if (DisplayName.Length > 0) lines.Add(DisplayName);
			CurrentRows.Clear();
			new DevExpress.Printing.ReportPrinter(this).PrintBands(this, lines);
			PdfText.Write(stream, lines);
		}
	}

	internal static class Layout
	{
		public static IEnumerable<XElement> Items(XElement element, string name) => element.Element(name)?.Elements() ?? Enumerable.Empty<XElement>();

		public static void WriteItems(XElement element, string name, IEnumerable<XRControl> controls) =>
			WriteItems(element, name, controls.Select(control =>
			{
				var item = control.Raw != null ? new XElement("Item", control.Raw.Attributes(), control.Raw.Elements()) : new XElement("Item");
				XRControl.Set(item, "ControlType", control.TypeName ?? control.GetType().Name);
				control.WriteTo(item);
				return item;
			}));

		public static void WriteItems(XElement element, string name, IEnumerable<XElement> items)
		{
			element.Element(name)?.Remove();
			var list = items.ToList();
			for (var i = 0; i < list.Count; i++) list[i].Name = "Item" + (i + 1);
			if (list.Count > 0) element.Add(new XElement(name, list));
		}

		// ControlType names the class (namespace and assembly parts are ignored); unknown types load
		// as the expected base class and keep their name.
		public static XRControl CreateControl(XElement item, Type? expected = null)
		{
			expected ??= typeof(XRControl);
			var typeName = XRControl.Get(item, "ControlType") ?? expected.Name;
			var simple = typeName.Split(',')[0];
			simple = simple.Substring(simple.LastIndexOf('.') + 1);
			var type = typeof(XRControl).Assembly.GetType("DevExpress.XtraReports.UI." + simple);
			var control = (XRControl)Activator.CreateInstance(type != null && expected.IsAssignableFrom(type) && !type.IsAbstract ? type : expected)!;
			if (control.GetType().Name != simple) control.TypeName = typeName;
			control.ReadFrom(item);
			return control;
		}

		public static IEnumerable<XRControl> Descendants(XRControl control)
		{
			foreach (var child in control.Children)
			{
				yield return child;
				foreach (var descendant in Descendants(child)) yield return descendant;
			}
		}
	}
}

namespace DevExpress.XtraReports.UI
{
	public sealed class ObjectStorageInfo
	{
		public string ObjectType { get; set; } = string.Empty;
		public string Value { get; set; } = string.Empty;
	}
}

namespace DevExpress.XtraReports.Native
{
	// Turns a report's data source into text and back, for layouts that carry their data.
	public interface IDataSerializer
	{
		bool CanSerialize(object data, object extensionProvider);
		string Serialize(object data, object extensionProvider);
		bool CanDeserialize(string value, string typeName, object extensionProvider);
		object Deserialize(string value, string typeName, object extensionProvider);
	}

	// The serializers known by name; a report names its serializer in Extensions["DataSerializationExtension"].
	public static class SerializationService
	{
		private static readonly Dictionary<string, IDataSerializer> Serializers = new(StringComparer.Ordinal);

		public static void RegisterSerializer(string name, IDataSerializer serializer)
		{
			lock (Serializers) Serializers[name] = serializer;
		}
	}
}

namespace DevExpress.XtraCharts
{
	public sealed class SeriesPoint
	{
		public SeriesPoint() { }

		public SeriesPoint(object argument, params double[] values)
		{
			Argument = argument;
			Values = values;
		}

		public object? Argument { get; set; }
		public double[] Values { get; } = new double[0];
		public object? Tag { get; set; }
		public System.Drawing.Color Color { get; set; }
	}

	public sealed class DrawOptions
	{
		public System.Drawing.Color Color { get; set; }
	}

	public sealed class CustomDrawSeriesPointEventArgs : EventArgs
	{
		public SeriesPoint SeriesPoint { get; set; } = new();
		public DrawOptions SeriesDrawOptions { get; set; } = new();
	}
}

namespace DevExpress.Printing
{
	using DevExpress.XtraReports.UI;

	// Prints a report's bands as text lines for the PDF export.
	internal sealed class ReportPrinter
	{
		private readonly XtraReport _report;
		public ReportPrinter(XtraReport report) => _report = report;

		// Bands in order; a detail band once per row of its report's data member, detail reports per
		// row of their own member (a relation of the current row, or a table).
		public void PrintBands(XtraReportBase owner, List<string> lines)
		{
			foreach (var band in owner.Bands)
			{
				if (band is TopMarginBand or BottomMarginBand) continue;
				if (band is DetailBand)
				{
					foreach (var row in Rows(owner))
					{
						_report.CurrentRows.Push(row);
						PrintControl(band, lines);
						foreach (var detailReport in owner.Bands.OfType<DetailReportBand>()) PrintDetailReport(detailReport, lines);
						_report.CurrentRows.Pop();
					}
				}
				else if (band is DetailReportBand detailReport)
				{
					if (!owner.Bands.OfType<DetailBand>().Any()) PrintDetailReport(detailReport, lines);
				}
				else PrintControl(band, lines);
			}
		}

		private void PrintDetailReport(DetailReportBand band, List<string> lines)
		{
			if (band.Visible && band.RaiseBeforePrint()) PrintBands(band, lines);
		}

		private IEnumerable<DataRow> Rows(XtraReportBase owner)
		{
			var source = owner.DataSource ?? _report.DataSource;
			var member = owner.DataMember ?? string.Empty;
			if (owner != _report && _report.CurrentRows.Count > 0 && member.Length > 0)
			{
				var relation = member.Substring(member.LastIndexOf('.') + 1);
				if (_report.CurrentRows.Peek().Table.ChildRelations.Contains(relation)) return _report.CurrentRows.Peek().GetChildRows(relation);
			}
			var table = source switch
			{
				DataSet set => member.Length > 0 && set.Tables.Contains(member) ? set.Tables[member] : set.Tables.Count > 0 ? set.Tables[0] : null,
				DataTable dataTable => dataTable,
				DataView view => view.ToTable(),
				_ => null,
			};
			return table?.Rows.Cast<DataRow>() ?? Enumerable.Empty<DataRow>();
		}

		private void PrintControl(XRControl control, List<string> lines)
		{
			if (!control.RaiseBeforePrint()) return;
			foreach (var binding in control.ExpressionBindings.Where(b => b.PropertyName == "Visible"))
				if (Evaluate(binding.Expression) is { } value) control.Visible = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
			if (!control.Visible) return;
			var text = control.ExpressionBindings.FirstOrDefault(b => b.PropertyName is "Text" or "Html") is { } textBinding
				? Convert.ToString(Evaluate(textBinding.Expression), CultureInfo.CurrentCulture)
				: control is XRRichText richText ? richText.Html : control.Text;
			if (control is XRRichText) text = Regex.Replace(text ?? string.Empty, "<[^>]*>", " ");
			if (control is XRTableRow row) lines.Add(string.Join(" | ", row.Cells.Where(c => c.Visible).Select(c => c.Text)));
			else if (!string.IsNullOrWhiteSpace(text)) lines.Add(text!.Trim());
			if (control is not XRTableRow)
				foreach (var child in control.Children.ToList()) PrintControl(child, lines);
		}

		// Only "[Column]" expressions are evaluated; anything else gives null.
		private object? Evaluate(string expression)
		{
			var match = Regex.Match(expression ?? string.Empty, @"^\s*\[([^\]]+)\]\s*$");
			return match.Success ? _report.GetCurrentColumnValue(match.Groups[1].Value) : null;
		}
	}
}

namespace DevExpress.Drawing
{
	public sealed class DXMargins
	{
		public DXMargins(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
		public float Left { get; set; }
		public float Right { get; set; }
		public float Top { get; set; }
		public float Bottom { get; set; }
	}
}
