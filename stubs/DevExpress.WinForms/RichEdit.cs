// Stand-in for the vendor's rich edit control: a RichTextBox shows the text of the document server's Document;
// the view painter factories are kept so that a subclass's page colour reaches the screen.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Drawing;
using DevExpress.Office.Drawing;
using DevExpress.Office.Internal.Rendering.Primitives;
using DevExpress.Office.Layout;
using DevExpress.Utils.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Drawing;
using DevExpress.XtraRichEdit.Internal.PrintLayout;
using DevExpress.XtraRichEdit.Painters;

namespace DevExpress.XtraRichEdit
{
	public enum RichEditViewType { Simple, Draft, PrintLayout }

	public abstract class RichEditView
	{
		internal RichEditView(RichEditControl control) { Control = control; }
		public RichEditControl Control { get; }
		public bool AdjustColorsToSkins { get; set; }
		internal abstract void Accept(RichEditViewBackgroundPainterFactory factory);
		internal abstract void Accept(RichEditViewPainterFactory factory);
	}
	public class SimpleView : RichEditView
	{
		internal SimpleView(RichEditControl control) : base(control) { }
		internal override void Accept(RichEditViewBackgroundPainterFactory factory) => factory.Visit(this);
		internal override void Accept(RichEditViewPainterFactory factory) => factory.Visit(this);
	}
	public class DraftView : RichEditView
	{
		internal DraftView(RichEditControl control) : base(control) { }
		internal override void Accept(RichEditViewBackgroundPainterFactory factory) => factory.Visit(this);
		internal override void Accept(RichEditViewPainterFactory factory) => factory.Visit(this);
	}
	public class PrintLayoutView : RichEditView
	{
		internal PrintLayoutView(RichEditControl control) : base(control) { }
		internal override void Accept(RichEditViewBackgroundPainterFactory factory) => factory.Visit(this);
		internal override void Accept(RichEditViewPainterFactory factory) => factory.Visit(this);
	}

	public class RichEditViews
	{
		internal RichEditViews(RichEditControl control) { SimpleView = new SimpleView(control); DraftView = new DraftView(control); PrintLayoutView = new PrintLayoutView(control); }
		public SimpleView SimpleView { get; }
		public DraftView DraftView { get; }
		public PrintLayoutView PrintLayoutView { get; }
	}

	/// <summary>The rich edit control: the document's text in a RichTextBox, the page colour from the background painter.</summary>
	public class RichEditControl : XtraEditors.BaseControl
	{
		readonly RichEditDocumentServer server = new RichEditDocumentServer();
		readonly RichTextBox box = new RichTextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
		/// <summary>
		/// Nothing sets this field, so ActiveView is always the print layout view in this stub,
		/// unlike DevExpress, where the ActiveViewType property chooses the view.
		/// </summary>
		RichEditViewType activeViewType = RichEditViewType.PrintLayout;
		bool showing;
		public RichEditControl()
		{
			Views = new RichEditViews(this);
			Controls.Add(box);
			// What is typed into the box is the document's text (the box holds plain text only).
			box.TextChanged += (_, _) =>
			{
				var document = server.Document;
				if (!showing && box.Text != document.GetText(document.Range)) { document.Delete(document.Range); document.InsertText(document.Range.Start, box.Text); }
				OnTextChanged(EventArgs.Empty);
			};
			box.KeyDown += (_, e) => OnKeyDown(e);
			box.MouseUp += (_, e) => OnMouseUp(e);
			HandleCreated += (_, _) => ShowDocument();
		}
		bool showPosted;
		/// <summary>The document; what the code changes in it is shown once the code's current work is done.</summary>
		public Document Document
		{
			get
			{
				if (IsHandleCreated && !showPosted) { showPosted = true; BeginInvoke(new Action(() => { showPosted = false; if (!IsDisposed) ShowDocument(); })); }
				return server.Document;
			}
		}
		public RichEditViews Views { get; }
		public RichEditView ActiveView => activeViewType switch { RichEditViewType.Simple => Views.SimpleView, RichEditViewType.Draft => Views.DraftView, _ => Views.PrintLayoutView };
		public bool ReadOnly { get => box.ReadOnly; set => box.ReadOnly = value; }
		public override string Text { get => Document.GetText(Document.Range); set { Document.Delete(Document.Range); Document.InsertText(Document.Range.Start, value ?? ""); ShowDocument(); } }
		public void LoadDocument(string fileName) { server.LoadDocument(fileName); ShowDocument(); }
		public void SaveDocument(string fileName, DocumentFormat format) => server.SaveDocument(fileName, format);
		protected virtual RichEditViewBackgroundPainterFactory CreateViewBackgroundPainterFactory() => new RichEditViewBackgroundPainterSkinFactory();
		/// <summary>
		/// This stub never calls this factory. Only the background painter's page colour reaches
		/// the box, so a subclass's view painter, with its DrawEmptyPage and DrawPageContent, never
		/// draws. DevExpress, by contrast, paints the pages through it.
		/// </summary>
		protected virtual RichEditViewPainterFactory CreateViewPainterFactory() => new RichEditViewPainterSkinFactory();

		// A document filled after the handle was made (e.g. in a form's Load) is shown when the control becomes visible.
		protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); if (Visible && IsHandleCreated) ShowDocument(); }

		/// <summary>Shows the document text and the page colour the active view's background painter gives.</summary>
		void ShowDocument()
		{
			string text = server.Document.GetText(server.Document.Range);
			showing = true;
			try { if (box.Text != text) box.Text = text; }
			finally { showing = false; }
			RichEditViewBackgroundPainterFactory factory = CreateViewBackgroundPainterFactory();
			ActiveView.Accept(factory);
			if (factory.Painter != null) box.BackColor = factory.Painter.PageBackColor;
		}
		protected override void Dispose(bool disposing) { if (disposing) server.Dispose(); base.Dispose(disposing); }
	}

	public class CopyPasteOptions { }
	public class Argument { }
}

namespace DevExpress.XtraRichEdit.Internal.PrintLayout
{
	public class PageViewInfo
	{
		public Rectangle Bounds { get; set; }
	}
}

namespace DevExpress.XtraRichEdit.Painters
{
	public abstract class RichEditViewBackgroundPainter
	{
		protected RichEditViewBackgroundPainter(RichEditView view) { View = view; }
		public RichEditView View { get; }
		protected virtual Color GetActualPageBackColor() => SystemColors.Window;
		internal Color PageBackColor => GetActualPageBackColor();
	}
	public class SimpleViewSkinBackgroundPainter : RichEditViewBackgroundPainter { public SimpleViewSkinBackgroundPainter(SimpleView view) : base(view) { } }
	public class DraftViewSkinBackgroundPainter : RichEditViewBackgroundPainter { public DraftViewSkinBackgroundPainter(DraftView view) : base(view) { } }
	public class PrintLayoutViewSkinBackgroundPainter : RichEditViewBackgroundPainter { public PrintLayoutViewSkinBackgroundPainter(PrintLayoutView view) : base(view) { } }

	/// <summary>Draws a view's pages: the empty page, then its content through a Painter.</summary>
	public abstract class RichEditViewPainter
	{
		protected RichEditViewPainter(RichEditView view) { View = view; }
		public RichEditView View { get; }
		protected virtual void DrawEmptyPage(GraphicsCache cache, PageViewInfo page) => cache.FillRectangle(Color.White, GetPageBounds(page));
		protected virtual void DrawPageContent(PageViewInfo page, Painter painter) { }
		protected Rectangle GetPageBounds(PageViewInfo page) => page.Bounds;
	}
	public class SimpleViewSkinPainter : RichEditViewPainter { public SimpleViewSkinPainter(SimpleView view) : base(view) { } }
	public class DraftViewSkinPainter : RichEditViewPainter { public DraftViewSkinPainter(DraftView view) : base(view) { } }
	public class PrintLayoutViewSkinPainter : RichEditViewPainter { public PrintLayoutViewSkinPainter(PrintLayoutView view) : base(view) { } }
}

namespace DevExpress.XtraRichEdit.Drawing
{
	public abstract class RichEditViewBackgroundPainterFactory
	{
		public RichEditViewBackgroundPainter Painter { get; protected set; }
		public abstract void Visit(SimpleView view);
		public abstract void Visit(DraftView view);
		public abstract void Visit(PrintLayoutView view);
	}
	public class RichEditViewBackgroundPainterSkinFactory : RichEditViewBackgroundPainterFactory
	{
		public override void Visit(SimpleView view) => Painter = new SimpleViewSkinBackgroundPainter(view);
		public override void Visit(DraftView view) => Painter = new DraftViewSkinBackgroundPainter(view);
		public override void Visit(PrintLayoutView view) => Painter = new PrintLayoutViewSkinBackgroundPainter(view);
	}
	public abstract class RichEditViewPainterFactory
	{
		public RichEditViewPainter Painter { get; protected set; }
		public abstract void Visit(SimpleView view);
		public abstract void Visit(DraftView view);
		public abstract void Visit(PrintLayoutView view);
	}
	public class RichEditViewPainterSkinFactory : RichEditViewPainterFactory
	{
		public override void Visit(SimpleView view) => Painter = new SimpleViewSkinPainter(view);
		public override void Visit(DraftView view) => Painter = new DraftViewSkinPainter(view);
		public override void Visit(PrintLayoutView view) => Painter = new PrintLayoutViewSkinPainter(view);
	}
}

namespace DevExpress.Drawing
{
	public abstract class DXBrush : IDisposable { public void Dispose() { } }
	public class DXSolidBrush : DXBrush
	{
		public DXSolidBrush(Color color) { Color = color; }
		public Color Color { get; }
	}
	public class DXPen : IDisposable
	{
		public DXPen(Color color, float width = 1) { Color = color; Width = width; }
		public Color Color { get; }
		public float Width { get; }
		public void Dispose() { }
	}
	public class DXStringFormat { }
	public class DXMatrix { }
	public class DXGraphicsPath
	{
		/// <summary>
		/// No member adds points, so GetBounds always gives RectangleF.Empty in this stub, unlike
		/// DevExpress, whose paths take figures through their Add methods.
		/// </summary>
		readonly List<PointF> points = new List<PointF>();
		public RectangleF GetBounds() => points.Count == 0 ? RectangleF.Empty
			: RectangleF.FromLTRB(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y));
	}
}

namespace DevExpress.Drawing.Internal.Fonts
{
	public readonly struct StringView
	{
		public StringView(string text) { Text = text; }
		public string Text { get; }
		public override string ToString() => Text;
	}
}

namespace DevExpress.Office.Internal.Rendering.Primitives
{
	public readonly struct RenderRectangle
	{
		public RenderRectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
		public int X { get; }
		public int Y { get; }
		public int Width { get; }
		public int Height { get; }
		public static explicit operator Rectangle(RenderRectangle r) => new Rectangle(r.X, r.Y, r.Width, r.Height);
		public static implicit operator RenderRectangle(Rectangle r) => new RenderRectangle(r.X, r.Y, r.Width, r.Height);
	}
	public readonly struct RenderPoint
	{
		public RenderPoint(int x, int y) { X = x; Y = y; }
		public int X { get; }
		public int Y { get; }
	}
}

namespace DevExpress.Office.Layout
{
	public class FontInfo
	{
		public FontInfo(Font font) { Font = font; }
		public Font Font { get; }
	}
}

namespace DevExpress.Office
{
	public class BatchInitAdapter { }
}

namespace DevExpress.Office.Drawing
{
	public class AdvancedCharacterMeasuringOptions { }
	public class NormalizedGlyphRunData
	{
		public NormalizedGlyphRunData(string text) { Text = text; }
		public string Text { get; }
	}

	/// <summary>Draws a document page onto a Graphics; everything a page holds goes through these members.</summary>
	public abstract class Painter : IDisposable
	{
		readonly Stack<System.Drawing.Drawing2D.Matrix> transforms = new Stack<System.Drawing.Drawing2D.Matrix>();
		readonly Stack<System.Drawing.Drawing2D.SmoothingMode> smoothing = new Stack<System.Drawing.Drawing2D.SmoothingMode>();
		readonly Stack<System.Drawing.Drawing2D.PixelOffsetMode> pixelOffsets = new Stack<System.Drawing.Drawing2D.PixelOffsetMode>();
		protected Painter() { }
		protected Painter(Graphics graphics) { Graphics = graphics; }
		protected Graphics Graphics { get; }
		public Color TextForeColor { get; set; } = Color.Black;
		public virtual int DpiY => (int)(Graphics?.DpiY ?? 96);
		public virtual bool CanDrawGlyphs => false;
		protected virtual RectangleF RectangularClipBounds => Graphics?.ClipBounds ?? RectangleF.Empty;
		protected virtual void SetClipBounds(RectangleF bounds) => Graphics?.SetClip(bounds);
		public RectangleF ClipBounds { get => RectangularClipBounds; set => SetClipBounds(value); }
		public DXBrush GetBrush(Color color) => new DXSolidBrush(color);
		static Brush ToBrush(DXBrush brush) => new SolidBrush(brush is DXSolidBrush solid ? solid.Color : Color.Black);
		static Pen ToPen(DXPen pen) => new Pen(pen.Color, pen.Width);

		public virtual void FillRectangle(Color color, RenderRectangle bounds) => FillRectangle(color, (RectangleF)(Rectangle)bounds);
		public virtual void FillRectangle(DXBrush brush, RenderRectangle bounds) => FillRectangle(brush, (RectangleF)(Rectangle)bounds);
		public virtual void FillRectangle(Color color, RectangleF bounds) { using var brush = new SolidBrush(color); Graphics?.FillRectangle(brush, bounds); }
		public virtual void FillRectangle(DXBrush brush, RectangleF bounds) { using Brush shown = ToBrush(brush); Graphics?.FillRectangle(shown, bounds); }
		/// <summary>
		/// The format, measuring options and word-break provider are ignored, and the text is drawn
		/// plainly into the rectangle in TextForeColor. DevExpress, by contrast, lays the text out
		/// with them.
		/// </summary>
		public virtual void DrawString(string text, FontInfo font, RenderRectangle bounds, DXStringFormat format, AdvancedCharacterMeasuringOptions options, global::DevExpress.Utils.Text.IWordBreakProvider wordBreakProvider)
		{ using var brush = new SolidBrush(TextForeColor); Graphics?.DrawString(text, font.Font, brush, (RectangleF)(Rectangle)bounds); }
		public virtual void DrawGlyphs(NormalizedGlyphRunData glyphs, FontInfo font, Color color, RenderRectangle bounds, AdvancedCharacterMeasuringOptions options, global::DevExpress.Drawing.Internal.Fonts.StringView text)
		{ using var brush = new SolidBrush(color); Graphics?.DrawString(glyphs.Text, font.Font, brush, (RectangleF)(Rectangle)bounds); }
		public virtual void DrawString(string text, DXBrush brush, Font font, float x, float y) { using Brush shown = ToBrush(brush); Graphics?.DrawString(text, font, shown, x, y); }
		public virtual NormalizedGlyphRunData ShapeGlyphs(string text, FontInfo font, RenderRectangle bounds, AdvancedCharacterMeasuringOptions options) => new NormalizedGlyphRunData(text);
		public virtual SizeF MeasureString(string text, Font font) => Graphics?.MeasureString(text, font) ?? TextRenderer.MeasureText(text, font);
		public virtual void DrawRectangle(DXPen pen, RenderRectangle bounds) { using Pen shown = ToPen(pen); Graphics?.DrawRectangle(shown, (Rectangle)bounds); }
		public virtual void FillEllipse(DXBrush brush, RenderRectangle bounds) { using Brush shown = ToBrush(brush); Graphics?.FillEllipse(shown, (Rectangle)bounds); }
		/// <summary>
		/// Bricks here, and images in DrawImage below, draw nothing in this stub, unlike
		/// DevExpress, which draws them into the given bounds.
		/// </summary>
		public virtual void DrawBrick(PrintingSystemBase printingSystem, VisualBrick brick, RenderRectangle bounds) { }
		public virtual void DrawImage(Office.Utils.OfficeImage image, RenderRectangle bounds) => DrawImage(image, bounds, false, 1);
		public virtual void DrawImage(Office.Utils.OfficeImage image, RenderRectangle bounds, bool keepAspectRatio, float opacity) { }
		public virtual void DrawLine(DXPen pen, float x1, float y1, float x2, float y2) { using Pen shown = ToPen(pen); Graphics?.DrawLine(shown, x1, y1, x2, y2); }
		public virtual void DrawLines(DXPen pen, PointF[] points) { using Pen shown = ToPen(pen); Graphics?.DrawLines(shown, points); }
		/// <summary>
		/// This works on the path's bounding rectangle rather than its shape, unlike DevExpress,
		/// which fills the path itself. With this stub's path, that rectangle is always empty.
		/// </summary>
		public virtual void FillPath(DXBrush brush, DXGraphicsPath path) => FillRectangle(brush, path.GetBounds());
		public virtual void DrawPath(DXPen pen, DXGraphicsPath path) { using Pen shown = ToPen(pen); Graphics?.DrawRectangle(shown, Rectangle.Round(path.GetBounds())); }
		public virtual void FillPolygon(DXBrush brush, PointF[] points) { using Brush shown = ToBrush(brush); Graphics?.FillPolygon(shown, points); }
		public virtual void ExcludeCellBounds(RenderRectangle cell, RenderRectangle table) => Graphics?.ExcludeClip((Rectangle)cell);
		public virtual void ResetCellBoundsClip() => Graphics?.ResetClip();
		protected virtual PointF[] TransformToPixels(PointF[] points) => points;
		protected virtual PointF[] TransformToLayoutUnits(PointF[] points) => points;
		public virtual void PushRotationTransform(RenderPoint point, float angle)
		{
			if (Graphics == null) return;
			transforms.Push(Graphics.Transform);
			Graphics.TranslateTransform(point.X, point.Y);
			Graphics.RotateTransform(angle);
			Graphics.TranslateTransform(-point.X, -point.Y);
		}
		/// <summary>
		/// The matrix is ignored: the current transform is saved for PopTransform, but nothing new
		/// is applied. DevExpress, by contrast, applies the matrix to the drawing.
		/// </summary>
		public virtual bool PushTransform(DXMatrix matrix) { if (Graphics == null) return false; transforms.Push(Graphics.Transform); return true; }
		public virtual void PopTransform() { if (Graphics != null && transforms.Count > 0) Graphics.Transform = transforms.Pop(); }
		public virtual void PushSmoothingMode(bool smooth) { if (Graphics == null) return; smoothing.Push(Graphics.SmoothingMode); Graphics.SmoothingMode = smooth ? System.Drawing.Drawing2D.SmoothingMode.AntiAlias : System.Drawing.Drawing2D.SmoothingMode.None; }
		public virtual void PopSmoothingMode() { if (Graphics != null && smoothing.Count > 0) Graphics.SmoothingMode = smoothing.Pop(); }
		public virtual void PushPixelOffsetMode(bool pixelOffset) { if (Graphics == null) return; pixelOffsets.Push(Graphics.PixelOffsetMode); Graphics.PixelOffsetMode = pixelOffset ? System.Drawing.Drawing2D.PixelOffsetMode.Half : System.Drawing.Drawing2D.PixelOffsetMode.None; }
		public virtual void PopPixelOffsetMode() { if (Graphics != null && pixelOffsets.Count > 0) Graphics.PixelOffsetMode = pixelOffsets.Pop(); }
		public virtual void Dispose() { }
	}
}
