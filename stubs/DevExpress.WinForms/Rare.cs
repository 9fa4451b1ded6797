// Stand-ins for the rarely used controls: layout control (absolute item layout), chart (a drawn pie or
// doughnut), vertical property grid (WinForms' PropertyGrid), document viewer, and the types the report
// designer names only to load their assemblies.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraLayout
{
	public enum SizeConstraintsType { Default, SupportHorzAlignment, Custom }

	public abstract class BaseLayoutItem : Component, ISupportInitialize
	{
		// The designer brackets each item's initialization; the items are placed when the layout control's EndInit lays out.
		public void BeginInit() { }
		public void EndInit() { }
		public string Name { get; set; }
		public string Text { get; set; }
		public bool TextVisible { get; set; } = true;
		public Size TextSize { get; set; }
		public Point Location { get; set; }
		public Size Size { get; set; }
		public int Width { get => Size.Width; set => Size = new Size(value, Size.Height); }
		public int Height { get => Size.Height; set => Size = new Size(Size.Width, value); }
		public Utils.LayoutVisibility Visibility { get; set; }
		public Utils.Padding Padding { get; set; }
		public bool AllowHotTrack { get; set; }
		internal abstract void Place(Point origin);
	}

	public class LayoutControlItem : BaseLayoutItem
	{
		public Control Control { get; set; }
		public SizeConstraintsType SizeConstraintsType { get; set; }
		/// <summary>
		/// MinSize, MaxSize and SizeConstraintsType are only stored: Place below sizes the control
		/// from Size alone, whereas the vendor's layout control keeps items within these
		/// constraints.
		/// </summary>
		public Size MinSize { get; set; }
		public Size MaxSize { get; set; }
		internal override void Place(Point origin)
		{
			if (Control == null) return;
			Control.Visible = Visibility != Utils.LayoutVisibility.Never;
			int caption = TextVisible && !string.IsNullOrEmpty(Text) ? TextSize.Width : 0;
			Control.Bounds = new Rectangle(origin.X + Location.X + caption, origin.Y + Location.Y, Math.Max(0, Size.Width - caption), Size.Height);
		}
	}

	public class EmptySpaceItem : LayoutControlItem { }

	public class LayoutControlGroup : BaseLayoutItem
	{
		public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();
		public GroupElementLocation HeaderButtonsLocation { get; set; }
		public bool ExpandButtonVisible { get; set; }
		public bool GroupBordersVisible { get; set; } = true;
		public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
		/// <summary>
		/// A group here draws no border or caption and takes no space of its own; it only offsets
		/// its items by its Location, and GroupBordersVisible and EnableIndentsWithoutBorders
		/// change nothing, unlike the vendor's groups, which draw a frame and caption when their
		/// borders are visible.
		/// </summary>
		internal override void Place(Point origin)
		{
			bool hidden = Visibility == Utils.LayoutVisibility.Never;
			foreach (BaseLayoutItem item in Items)
			{
				if (hidden && item is LayoutControlItem { Control: not null } controlItem) controlItem.Control.Visible = false;
				else item.Place(new Point(origin.X + Location.X, origin.Y + Location.Y));
			}
		}
	}

	public class OptionsView { public bool UseDefaultDragAndDropRendering { get; set; } }
	public class OptionsCustomizationForm { public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; } }

	/// <summary>Places each item's control at the item's location and size inside the root group.</summary>
	public class LayoutControl : BaseControl
	{
		public LayoutControlGroup Root { get; set; } = new LayoutControlGroup();
		public OptionsView OptionsView { get; } = new OptionsView();
		public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			Root?.Place(Point.Empty);
		}
		public override void EndInit() => PerformLayout();
	}
}

namespace DevExpress.XtraLayout.Utils
{
	public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }

	public struct Padding
	{
		public Padding(int all) { Left = Top = Right = Bottom = all; }
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
	}
}

namespace DevExpress.XtraCharts
{
	public enum ViewType { Pie, Doughnut, Bar, Line }
	public enum ResolveOverlappingMode { None, Default, HideOverlapped, JustifyAroundPoint, JustifyAllAroundPoint }
	public enum FillMode { Empty, Solid, Gradient, Hatch }
	public enum AggregateFunction { None, Average, Sum, Minimum, Maximum, Count }

	public class BorderOptions { public DefaultBoolean Visibility { get; set; } }
	public class FillStyle { public FillMode FillMode { get; set; } }

	public class SeriesLabel
	{
		public BorderOptions Border { get; } = new BorderOptions();
		public int MaxWidth { get; set; }
		public string TextPattern { get; set; } = "{A}";
		public Font Font { get; set; }
		public DefaultBoolean EnableAntialiasing { get; set; }
		public ResolveOverlappingMode ResolveOverlappingMode { get; set; }
	}

	// SeriesPoint: the reports stand-in's (DevExpress.XtraReports), one type for charts and reports.

	public class SeriesViewBase : ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
	}
	public class PieSeriesView : SeriesViewBase
	{
		public FillStyle FillStyle { get; } = new FillStyle();
		public virtual int HoleRadiusPercent { get; set; }
	}
	public class DoughnutSeriesView : PieSeriesView
	{
		public DoughnutSeriesView() { HoleRadiusPercent = 60; }
	}

	public class Series
	{
		public Series() { }
		/// <summary>
		/// Any view type but Doughnut gets a pie view here, so a Bar or Line series is drawn as a
		/// pie; the vendor's constructor creates a view of the type it is given.
		/// </summary>
		public Series(string name, ViewType viewType) { Name = name; View = viewType == ViewType.Doughnut ? new DoughnutSeriesView() : new PieSeriesView(); }
		public string Name { get; set; }
		public SeriesViewBase View { get; set; } = new PieSeriesView();
		public List<SeriesPoint> Points { get; } = new List<SeriesPoint>();
		public DefaultBoolean LabelsVisibility { get; set; }
		public SeriesLabel Label { get; } = new SeriesLabel();
	}

	public class SeriesTemplate { public SeriesViewBase View { get; set; } }
	public class Legend { public string Name { get; set; } public DefaultBoolean Visibility { get; set; } }

	public class Palette
	{
		public Palette(string name) { Name = name; }
		public string Name { get; }
		public List<Color> Colors { get; } = new List<Color>();
		public void Add(Color color) => Colors.Add(color);
		public void Add(PaletteEntry entry) => Colors.Add(entry.Color);
	}
	public class PaletteEntry
	{
		public PaletteEntry(Color color) { Color = color; }
		public Color Color { get; }
	}
	public class PaletteRepository : Dictionary<string, Palette>
	{
		public void RegisterPalette(Palette palette) => this[palette.Name] = palette;
	}

	/// <summary>Draws its first series as a pie or doughnut with labelled slices.</summary>
	public class ChartControl : BaseControl
	{
		public ChartControl() { SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true); }
		public List<Series> Series { get; } = new List<Series>();
		public Series[] SeriesSerializable { get => Series.ToArray(); set { Series.Clear(); Series.AddRange(value); } }
		public SeriesTemplate SeriesTemplate { get; } = new SeriesTemplate();
		public Legend Legend { get; } = new Legend();
		public BorderOptions BorderOptions { get; } = new BorderOptions();
		public PaletteRepository PaletteRepository { get; } = new PaletteRepository();
		public string PaletteName { get; set; }
		public void ClearCache() => Invalidate();
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Series series = Series.FirstOrDefault();
			double total = series?.Points.Sum(p => p.Values.FirstOrDefault()) ?? 0;
			if (total <= 0) return;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			int side = Math.Min(Width, Height) - 20;
			var bounds = new Rectangle((Width - side) / 2, (Height - side) / 2, side, side);
			List<Color> colors = PaletteName != null && PaletteRepository.TryGetValue(PaletteName, out Palette palette) && palette.Colors.Count > 0 ? palette.Colors : new List<Color> { Color.SteelBlue, Color.IndianRed, Color.SeaGreen, Color.Goldenrod, Color.SlateGray };
			float start = -90;
			for (int i = 0; i < series.Points.Count; i++)
			{
				SeriesPoint point = series.Points[i];
				float sweep = (float)(point.Values.FirstOrDefault() / total * 360);
				using var brush = new SolidBrush(point.Color.IsEmpty ? colors[i % colors.Count] : point.Color);
				e.Graphics.FillPie(brush, bounds, start, sweep);
				if (series.LabelsVisibility != DefaultBoolean.False && sweep > 10)
				{
					double middle = (start + sweep / 2) * Math.PI / 180;
					var center = new Point(bounds.X + side / 2 + (int)(Math.Cos(middle) * side * 0.4), bounds.Y + side / 2 + (int)(Math.Sin(middle) * side * 0.4));
					// Only the plain {A} and {V} placeholders are replaced; a pattern with a
					// format part such as {V:0.00}, or any other placeholder the vendor's chart
					// supports, is drawn as written.
					string label = series.Label.TextPattern.Replace("{A}", point.Argument?.ToString()).Replace("{V}", point.Values.FirstOrDefault().ToString());
					TextRenderer.DrawText(e.Graphics, label, series.Label.Font ?? Font, center, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
				}
				start += sweep;
			}
			if (series.View is PieSeriesView { HoleRadiusPercent: > 0 } view)
			{
				int hole = side * view.HoleRadiusPercent / 100;
				using var background = new SolidBrush(BackColor);
				e.Graphics.FillEllipse(background, bounds.X + (side - hole) / 2, bounds.Y + (side - hole) / 2, hole, hole);
			}
		}
	}
}

namespace DevExpress.XtraCharts.Wizard { public class AnnotationPageTab { } }
namespace DevExpress.XtraCharts.Design { public class AnchorPointSeriesPointEditor { } }
namespace DevExpress.Charts.ChartData { public class InteractionManager { } }
namespace DevExpress.Sparkline { public class AreaSparklineView { } }
namespace DevExpress.PivotGrid { public class BaseCalculationCreator { } }
namespace DevExpress.XtraPivotGrid { public class PivotGridControl { } }
namespace DevExpress.XtraPivotGrid.Data { public class AdomdMetaGetter { } }
namespace DevExpress.XtraNavBar { public class Collection { } public class AppearanceTypeConverter { } }
namespace DevExpress.Xpo { public class AggregatedAttribute : Attribute { } }
namespace DevExpress.CodeParser { public class Abort { } }
namespace DevExpress.DataAccess { public class CustomFilterExpressionEventArgs : EventArgs { } }
namespace DevExpress.DataAccess.Native { public class ActionTypeData { } }

namespace DevExpress.XtraVerticalGrid
{
	public class BandInfo { }

	public class VGridAppearanceCollection
	{
		public AppearanceObject DisabledRow { get; } = new AppearanceObject();
		public AppearanceObject FocusedRow { get; } = new AppearanceObject();
		public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
		public AppearanceObject ModifiedRow { get; } = new AppearanceObject();
		public AppearanceObject PressedRow { get; } = new AppearanceObject();
		public AppearanceObject ReadOnlyRow { get; } = new AppearanceObject();
		public AppearanceObject RowHeaderPanel { get; } = new AppearanceObject();
		public AppearanceObject ModifiedRecordValue { get; } = new AppearanceObject();
		public AppearanceObject RecordValue { get; } = new AppearanceObject();
		public AppearanceObject ReadOnlyRecordValue { get; } = new AppearanceObject();
		public AppearanceObject DisabledRecordValue { get; } = new AppearanceObject();
		public AppearanceObject SelectedRecord { get; } = new AppearanceObject();
		public AppearanceObject SelectedCell { get; } = new AppearanceObject();
		public AppearanceObject FocusedCell { get; } = new AppearanceObject();
		public AppearanceObject FocusedRecord { get; } = new AppearanceObject();
		public AppearanceObject Category { get; } = new AppearanceObject();
		public AppearanceObject Empty { get; } = new AppearanceObject();
	}

	public class PGridOptionsView
	{
		public bool ShowRootCategories { get; set; } = true;
		public bool ShowButtons { get; set; } = true;
		public bool AutoScaleBands { get; set; }
	}

	/// <summary>The vendor's property grid over WinForms' PropertyGrid: edits the selected objects' properties.</summary>
	public class PropertyGridControl : BaseControl
	{
		readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };
		public PropertyGridControl()
		{
			Controls.Add(grid);
			// Both events below are raised only after the inner PropertyGrid has committed the
			// value, and carry the new value; in the vendor's control CellValueChanging comes
			// while the value is still being edited, before it is posted.
			grid.PropertyValueChanged += (_, e) =>
			{
				var row = new Rows.BaseRow(e.ChangedItem.PropertyDescriptor?.Name, e.ChangedItem.Label);
				CellValueChanging?.Invoke(this, new Events.CellValueChangedEventArgs(row, e.ChangedItem.Value));
				CellValueChanged?.Invoke(this, new Events.CellValueChangedEventArgs(row, e.ChangedItem.Value));
			};
			grid.SelectedGridItemChanged += (_, _) => FocusedRowChanged?.Invoke(this, EventArgs.Empty);
		}
		public object SelectedObject { get => grid.SelectedObject; set => grid.SelectedObject = value; }
		public object[] SelectedObjects { get => grid.SelectedObjects; set => grid.SelectedObjects = value; }
		/// <summary>
		/// Appearance, OptionsView, OptionsBehavior, BorderStyle, WantAlternatingRows,
		/// RowHeaderWidth and RepositoryItems are only stored here; none of them reaches the inner
		/// PropertyGrid, whereas the vendor's control applies them to its rows and editors.
		/// </summary>
		public VGridAppearanceCollection Appearance { get; } = new VGridAppearanceCollection();
		public PGridOptionsView OptionsView { get; } = new PGridOptionsView();
		public PGridOptionsBehavior OptionsBehavior { get; } = new PGridOptionsBehavior();
		/// <summary>
		/// Always null in this stub, since no in-place editor is exposed; the vendor's control
		/// gives the editor that is open, if any.
		/// </summary>
		public BaseEdit ActiveEditor => null;
		internal GridItem FocusedItem => grid.SelectedGridItem;
		public XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		public bool ShowCategories { get => grid.PropertySort != PropertySort.Alphabetical; set => grid.PropertySort = value ? PropertySort.CategorizedAlphabetical : PropertySort.Alphabetical; }
		public bool WantAlternatingRows { get; set; }
		public int RowHeaderWidth { get; set; } = 100;
		/// <summary>The top-level rows (categories or properties) with their child rows, read from the grid's items.</summary>
		public List<XtraVerticalGrid.Rows.BaseRow> Rows
		{
			// Each read builds new BaseRow objects from the grid's items, so setting Visible,
			// Height or MaxCaptionLineCount on them changes nothing shown, unlike the vendor's
			// rows; with no selected item there is no root to start from and the list is empty.
			get
			{
				GridItem root = grid.SelectedGridItem;
				while (root?.Parent != null) root = root.Parent;
				return root == null ? new List<XtraVerticalGrid.Rows.BaseRow>() : root.GridItems.Cast<GridItem>().Select(XtraVerticalGrid.Rows.BaseRow.FromItem).ToList();
			}
		}
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		public Rows.BaseRow FocusedRow => grid.SelectedGridItem?.PropertyDescriptor is PropertyDescriptor property ? new Rows.BaseRow(property.Name, property.DisplayName) : null;
		public event Events.CellValueChangedEventHandler CellValueChanged;
		public event Events.CellValueChangedEventHandler CellValueChanging;
		/// <summary>
		/// Never raised in this stub, so handlers cannot give a row its own editor as they can in
		/// the vendor's control.
		/// </summary>
		public event Events.GetCustomRowCellEditEventHandler CustomRecordCellEdit;
		public event EventHandler FocusedRowChanged;
		public void RetrieveFields() => grid.Refresh();
		/// <summary>
		/// forceUpdate is ignored; both overloads only refresh the inner grid.
		/// </summary>
		public void RetrieveFields(bool forceUpdate) => grid.Refresh();
		/// <summary>
		/// Nothing is posted here and success is always reported; CloseEditor below likewise does
		/// nothing, while the vendor's methods commit or close the open editor.
		/// </summary>
		public bool PostEditor() => true;
		public void CloseEditor() { }
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); grid.Font = Font; }
	}

	public class PGridOptionsBehavior { public bool ResizeHeaderPanel { get; set; } public bool ResizeRowHeaders { get; set; } }

	public class PropertyDescriptionAppearances
	{
		public TextAppearanceObject Caption { get; } = new TextAppearanceObject();
		public TextAppearanceObject Description { get; } = new TextAppearanceObject();
	}

	/// <summary>Shows the caption and description of the property grid's focused row.</summary>
	public class PropertyDescriptionControl : BaseControl
	{
		PropertyGridControl propertyGrid;
		public PropertyDescriptionControl() { SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true); }
		public PropertyGridControl PropertyGrid
		{
			get => propertyGrid;
			set { propertyGrid = value; if (value != null) value.FocusedRowChanged += (_, _) => Invalidate(); }
		}
		public PropertyDescriptionAppearances Appearance { get; } = new PropertyDescriptionAppearances();
		public XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		public bool AutoHeight { get; set; }
		string Caption => propertyGrid?.FocusedItem?.Label ?? "";
		string Description => propertyGrid?.FocusedItem?.PropertyDescriptor?.Description ?? "";
		Font CaptionFont => Appearance.Caption.Options.UseFont ? Appearance.Caption.Font : new Font(Font, FontStyle.Bold);
		Font DescriptionFont => Appearance.Description.Options.UseFont ? Appearance.Description.Font : Font;
		public int CalcHeight(Utils.Drawing.GraphicsCache cache)
		{
			int width = Math.Max(1, Width - Padding.Horizontal);
			return TextRenderer.MeasureText(cache.Graphics, Caption, CaptionFont, new Size(width, int.MaxValue), TextFormatFlags.WordBreak).Height
				+ TextRenderer.MeasureText(cache.Graphics, Description, DescriptionFont, new Size(width, int.MaxValue), TextFormatFlags.WordBreak).Height + Padding.Vertical;
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var bounds = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
			int captionHeight = TextRenderer.MeasureText(e.Graphics, Caption, CaptionFont, new Size(bounds.Width, int.MaxValue), TextFormatFlags.WordBreak).Height;
			TextRenderer.DrawText(e.Graphics, Caption, CaptionFont, bounds, ForeColor, TextFormatFlags.WordBreak);
			TextRenderer.DrawText(e.Graphics, Description, DescriptionFont, new Rectangle(bounds.X, bounds.Y + captionHeight, bounds.Width, bounds.Height - captionHeight), ForeColor, TextFormatFlags.WordBreak);
		}
	}

	public class TextAppearanceObject : AppearanceObject { }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
	public class RowProperties
	{
		internal RowProperties(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
		public string FieldName { get; }
		public string Caption { get; }
	}

	public class BaseRow
	{
		public BaseRow(string fieldName, string caption) { Properties = new RowProperties(fieldName, caption); }
		internal static BaseRow FromItem(GridItem item)
		{
			var row = new BaseRow(item.PropertyDescriptor?.Name, item.Label);
			row.ChildRows.AddRange(item.GridItems.Cast<GridItem>().Select(FromItem));
			return row;
		}
		public RowProperties Properties { get; }
		public bool Visible { get; set; } = true;
		public int MaxCaptionLineCount { get; set; } = 1;
		public int Height { get; set; } = -1;
		public List<BaseRow> ChildRows { get; } = new List<BaseRow>();
	}
}

namespace DevExpress.XtraVerticalGrid.Events
{
	public class CellValueChangedEventArgs : EventArgs
	{
		public CellValueChangedEventArgs(Rows.BaseRow row, object value) { Row = row; Value = value; }
		public Rows.BaseRow Row { get; }
		public object Value { get; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class GetCustomRowCellEditEventArgs : EventArgs
	{
		public GetCustomRowCellEditEventArgs(Rows.BaseRow row, RepositoryItem item) { Row = row; RepositoryItem = item; }
		public Rows.BaseRow Row { get; }
		public RepositoryItem RepositoryItem { get; set; }
	}
	public delegate void GetCustomRowCellEditEventHandler(object sender, GetCustomRowCellEditEventArgs e);
}

namespace DevExpress.XtraPrinting
{
	public class ExceptionEventArgs : EventArgs
	{
		public ExceptionEventArgs(Exception exception) { Exception = exception; }
		public Exception Exception { get; }
		public bool Handled { get; set; }
	}
}

namespace DevExpress.XtraPrinting.Preview
{
	/// <summary>Shows a document source; the stand-in has no print renderer and shows an empty page area.</summary>
	public class DocumentViewer : BaseControl
	{
		private object _documentSource;

		public void HideWaitIndicator() { }

		/// <summary>
		/// Setting a report creates its document (here: its PDF export, which binds its data); a failure goes to
		/// OnCreateDocumentException and is thrown on unless that marks it handled.
		/// </summary>
		public object DocumentSource
		{
			get => _documentSource;
			set
			{
				_documentSource = value;
				if (value is DevExpress.XtraReports.UI.XtraReport report)
				{
					try { using var stream = new System.IO.MemoryStream(); report.ExportToPdf(stream); }
					catch (Exception exception)
					{
						var args = new DevExpress.XtraPrinting.ExceptionEventArgs(exception);
						OnCreateDocumentException(args);
						if (!args.Handled) throw;
					}
				}
			}
		}

		protected virtual void OnCreateDocumentException(DevExpress.XtraPrinting.ExceptionEventArgs args) { }
	}
}
