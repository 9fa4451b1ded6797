// Stand-in for the vendor's report object model: controls and bands with the properties the program
// sets, each able to write itself to and read itself from the XML layout (Layout.cs). Attributes and
// elements the stand-in does not know are kept and written back unchanged.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
	/// <summary>
	/// Report controls and bands form a tree: each collection's InsertItem sets the added item's
	/// Parent, so Report walks up to the XtraReport root, and Children gives each type's child
	/// lists. WriteTo sets XML attributes; a null or empty value removes the attribute, so default
	/// values are left out. Child lists are written through Layout. ReadFrom does the reverse: it
	/// keeps the element in Raw and builds children through Layout.CreateControl. Subclasses run
	/// the base step first and then add their own attributes and lists.
	/// </summary>
	public class XRControl : IDisposable
	{
		// The element this control was read from; unknown content is written back from it.
		internal XElement? Raw;
		internal string? TypeName;

		public XRControl() => Controls = new XRControlCollection(this);

		public string Name { get; set; } = string.Empty;
		public virtual string Text { get; set; } = string.Empty;
		public bool Visible { get; set; } = true;
		public bool CanGrow { get; set; }
		public PointFloat LocationF { get; set; }
		public float TopF { get => LocationF.Y; set => LocationF = new PointFloat(LocationF.X, value); }
		public float WidthF { get; set; } = 100f;
		public virtual float HeightF { get; set; } = 25f;
		public BorderSide Borders { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public PaddingInfo Padding { get; set; }
		public Color BackColor { get; set; } = Color.Empty;
		public XRControlCollection Controls { get; }
		public Collection<ExpressionBinding> ExpressionBindings { get; } = new();
		public XRControl? Parent { get; internal set; }
		public XtraReport? Report => this as XtraReport ?? Parent?.Report;

		public event CancelEventHandler? BeforePrint;

		internal bool RaiseBeforePrint()
		{
			var args = new CancelEventArgs();
			BeforePrint?.Invoke(this, args);
			return !args.Cancel;
		}

		internal virtual IEnumerable<XRControl> Children => Controls;

		internal virtual void WriteTo(XElement element)
		{
			Set(element, "Name", Name);
			Set(element, "Text", Text);
			Set(element, "Visible", Visible ? null : "false");
			Set(element, "CanGrow", CanGrow ? "true" : null);
			Set(element, "LocationFloat", LocationF.X == 0 && LocationF.Y == 0 ? null : Floats(LocationF.X, LocationF.Y));
			Set(element, "SizeF", Floats(WidthF, HeightF));
			Set(element, "Borders", Borders == BorderSide.None ? null : Borders.ToString());
			Set(element, "TextAlignment", TextAlignment == TextAlignment.TopLeft ? null : TextAlignment.ToString());
			Set(element, "Padding", Padding.Equals(default(PaddingInfo)) ? null : Padding.ToString());
			Set(element, "BackColor", BackColor.IsEmpty ? null : ColorTranslator.ToHtml(BackColor));
			Layout.WriteItems(element, "Controls", Controls);
			Layout.WriteItems(element, "ExpressionBindings", ExpressionBindings.Select(b => new XElement("Item", new XAttribute("EventName", b.EventName), new XAttribute("PropertyName", b.PropertyName), new XAttribute("Expression", b.Expression))));
		}

		internal virtual void ReadFrom(XElement element)
		{
			Raw = element;
			Name = Get(element, "Name") ?? Name;
			Text = Get(element, "Text") ?? Text;
			Visible = Get(element, "Visible") != "false";
			CanGrow = Get(element, "CanGrow") == "true";
			if (Get(element, "LocationFloat") is { } location) { var p = ParseFloats(location); LocationF = new PointFloat(p[0], p[1]); }
			if (Get(element, "SizeF") is { } size) { var s = ParseFloats(size); WidthF = s[0]; HeightF = s[1]; }
			if (Get(element, "Borders") is { } borders) Borders = (BorderSide)Enum.Parse(typeof(BorderSide), borders);
			if (Get(element, "TextAlignment") is { } alignment) TextAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), alignment);
			if (Get(element, "Padding") is { } padding) Padding = PaddingInfo.Parse(padding);
			if (Get(element, "BackColor") is { } color) BackColor = ColorTranslator.FromHtml(color);
			foreach (var item in Layout.Items(element, "Controls")) Controls.Add(Layout.CreateControl(item));
			foreach (var item in Layout.Items(element, "ExpressionBindings"))
				ExpressionBindings.Add(new ExpressionBinding(Get(item, "EventName") ?? "BeforePrint", Get(item, "PropertyName") ?? "Text", Get(item, "Expression") ?? string.Empty));
		}

		internal static string? Get(XElement element, string name) => element.Attribute(name)?.Value;
		internal static void Set(XElement element, string name, string? value) => element.SetAttributeValue(name, string.IsNullOrEmpty(value) ? null : value);
		internal static string Floats(params float[] values) => string.Join(",", values.Select(v => v.ToString(CultureInfo.InvariantCulture)));
		internal static float[] ParseFloats(string value) => value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();

		public void Dispose() { }
	}

	public sealed class XRControlCollection : Collection<XRControl>
	{
		private readonly XRControl _owner;
		internal XRControlCollection(XRControl owner) => _owner = owner;

		protected override void InsertItem(int index, XRControl item)
		{
			item.Parent = _owner;
			base.InsertItem(index, item);
		}
	}

	public sealed class ExpressionBinding
	{
		public ExpressionBinding(string eventName, string propertyName, string expression)
		{
			EventName = eventName;
			PropertyName = propertyName;
			Expression = expression;
		}

		public string EventName { get; set; }
		public string PropertyName { get; set; }
		public string Expression { get; set; }
	}

	public class XRLabel : XRControl { }

	public class XRPictureBox : XRControl
	{
		public System.Drawing.Image? Image { get; set; }
	}

	// A chart: its points are drawn by the client; CustomDrawSeriesPoint lets the report colour them.
	public class XRChart : XRControl
	{
		/// <summary>
		/// Nothing in this stub raises it, unlike DevExpress, which raises it for each series point
		/// as the chart is drawn.
		/// </summary>
		public event EventHandler<DevExpress.XtraCharts.CustomDrawSeriesPointEventArgs>? CustomDrawSeriesPoint;
	}

	public class XRRichText : XRControl
	{
		public string Html { get; set; } = string.Empty;

		internal override void WriteTo(XElement element) { base.WriteTo(element); Set(element, "Html", Html); }
		internal override void ReadFrom(XElement element) { base.ReadFrom(element); Html = Get(element, "Html") ?? string.Empty; }
	}

	public class XRTable : XRControl
	{
		public XRTable() => Rows = new XRTableRowCollection(this);

		public XRTableRowCollection Rows { get; }

		/// <summary>
		/// Both do nothing in this stub, unlike DevExpress, where they bracket changes so that the
		/// table lays out its rows and cells once, at EndInit.
		/// </summary>
		public void BeginInit() { }
		public void EndInit() { }

		// Fits the table's height to its rows.
		public void AdjustSize() => HeightF = Rows.Sum(r => r.HeightF);

		internal override IEnumerable<XRControl> Children => Rows;

		internal override void WriteTo(XElement element)
		{
			base.WriteTo(element);
			Layout.WriteItems(element, "Rows", Rows);
		}

		internal override void ReadFrom(XElement element)
		{
			base.ReadFrom(element);
			foreach (var item in Layout.Items(element, "Rows")) Rows.Add((XRTableRow)Layout.CreateControl(item, typeof(XRTableRow)));
		}
	}

	public sealed class XRTableRowCollection : Collection<XRTableRow>
	{
		private readonly XRTable _owner;
		internal XRTableRowCollection(XRTable owner) => _owner = owner;

		protected override void InsertItem(int index, XRTableRow item)
		{
			item.Parent = _owner;
			base.InsertItem(index, item);
		}
	}

	public class XRTableRow : XRControl
	{
		public XRTableRow() => Cells = new XRTableCellCollection(this);

		public XRTableCellCollection Cells { get; }

		internal override IEnumerable<XRControl> Children => Cells;

		internal override void WriteTo(XElement element)
		{
			base.WriteTo(element);
			Layout.WriteItems(element, "Cells", Cells);
		}

		internal override void ReadFrom(XElement element)
		{
			base.ReadFrom(element);
			foreach (var item in Layout.Items(element, "Cells")) Cells.Add((XRTableCell)Layout.CreateControl(item, typeof(XRTableCell)));
		}
	}

	public sealed class XRTableCellCollection : Collection<XRTableCell>
	{
		private readonly XRTableRow _owner;
		internal XRTableCellCollection(XRTableRow owner) => _owner = owner;

		protected override void InsertItem(int index, XRTableCell item)
		{
			item.Parent = _owner;
			base.InsertItem(index, item);
		}
	}

	public class XRTableCell : XRControl { }

	public class Band : XRControl
	{
		public override float HeightF { get; set; } = 100f;
	}

	public class TopMarginBand : Band { }
	public class BottomMarginBand : Band { }
	public class DetailBand : Band { }

	public class XtraReportBase : Band
	{
		public XtraReportBase() => Bands = new BandCollection(this);

		public BandCollection Bands { get; }
		public object? DataSource { get; set; }
		public string DataMember { get; set; } = string.Empty;
		public object? DataAdapter { get; set; }

		internal override IEnumerable<XRControl> Children => Bands.Cast<XRControl>().Concat(Controls);

		internal override void WriteTo(XElement element)
		{
			base.WriteTo(element);
			Set(element, "DataMember", DataMember);
			Layout.WriteItems(element, "Bands", Bands);
		}

		internal override void ReadFrom(XElement element)
		{
			base.ReadFrom(element);
			DataMember = Get(element, "DataMember") ?? string.Empty;
			foreach (var item in Layout.Items(element, "Bands")) Bands.Add((Band)Layout.CreateControl(item, typeof(Band)));
		}
	}

	public class DetailReportBand : XtraReportBase { }

	public sealed class BandCollection : Collection<Band>
	{
		private readonly XtraReportBase _owner;
		internal BandCollection(XtraReportBase owner) => _owner = owner;

		public Band? this[string name] => this.FirstOrDefault(b => b.Name == name);

		protected override void InsertItem(int index, Band item)
		{
			item.Parent = _owner;
			base.InsertItem(index, item);
		}
	}
}
