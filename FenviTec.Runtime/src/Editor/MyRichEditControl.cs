/*
 * Adapts a skinned rich text editor so that, under a dark application theme, near-white pages and
 * dark default text are drawn in the dialog background and text colors while the control paints
 * itself. Theme changes from GarravioSkinHelper switch the views' skin-color adjustment and
 * trigger a repaint. Custom factories install background painters that swap the page color, and
 * view painters that wrap each page's drawing in NeutralThemePainter. That painter recolors solid
 * fills and picks ink colors from the fills drawn beneath the text. All of them check
 * _drawingEditorView, which is true only during this control's OnPaint and OnPaintBackground, so
 * drawing through these painters at other times keeps the document's own colors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Drawing;
using DevExpress.Office.Drawing;
using DevExpress.Office.Internal.Rendering.Primitives;
using DevExpress.Office.Layout;
using DevExpress.Utils.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Drawing;
using DevExpress.XtraRichEdit.Internal.PrintLayout;
using DevExpress.XtraRichEdit.Painters;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using FenviTec.Runtime.Configuration;

namespace FenviTec.Runtime.Editor
{
	/// <summary>
	/// Represents the rich text editor control used by the application.
	/// </summary>
	public class MyRichEditControl : ExtendedControlsLibrary.Skinning.CustomRichEditControl.MyRichEditControl
	{
		/// <summary>
		/// True only while OnPaint or OnPaintBackground of this control runs; every painter below
		/// reads it through its owner reference to decide whether to recolor.
		/// </summary>
		bool _drawingEditorView;

		/// <summary>
		/// Initializes a new instance of the <see cref="MyRichEditControl"/> class.
		/// </summary>
		public MyRichEditControl()
		{
			InitializeEditorTheme();
		}

		/// <summary>
		/// Applies the configuration that should be used by this editor instance.
		/// </summary>
		/// <param name="configuration">The configuration to apply.</param>
		public void Configure(MyRichEditControlConfiguration configuration)
		{
			// Only stores the value; no other member of this class reads it.
			Configuration = configuration;
		}

		/// <summary>
		/// Gets the active editor configuration for this instance.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MyRichEditControlConfiguration Configuration { get; private set; }

		void InitializeEditorTheme()
		{
			// In design mode no theme handlers are attached, so the colors stay as the base
			// control sets them.
			if (DesignModeHelper.IsDesignMode)
			{
				return;
			}

			// ThemeChanged is static, so this handler keeps the control reachable until the
			// Disposed handler below removes it.
			GarravioSkinHelper.ThemeChanged += EditorThemeChanged;
			Disposed += (_, _) => GarravioSkinHelper.ThemeChanged -= EditorThemeChanged;
			// Reapplies on each handle creation because EditorThemeChanged drops off-thread theme
			// changes that arrive while no handle exists.
			HandleCreated += (_, _) => ApplyEditorTheme();
			ApplyEditorTheme();
		}

		/// <summary>
		/// Routes theme updates to the UI thread, because ApplyEditorTheme sets view properties and
		/// invalidates the control.
		/// </summary>
		void EditorThemeChanged(object sender, EventArgs args)
		{
			if (IsDisposed || Disposing)
			{
				return;
			}

			if (InvokeRequired)
			{
				if (IsHandleCreated)
				{
					// BeginInvoke needs a handle, so the call is queued only when one exists;
					// otherwise the update is skipped and the HandleCreated handler applies the
					// current theme later.
					BeginInvoke(new Action(ApplyEditorTheme));
				}

				return;
			}

			ApplyEditorTheme();
		}

		void ApplyEditorTheme()
		{
			if (IsDisposed || Disposing)
			{
				return;
			}

			// All three views get the same flag, on for a dark theme and off otherwise, so a later
			// switch to a light theme turns it back off.
			bool adjustColors = GarravioSkinHelper.IsDarkTheme;
			Views.SimpleView.AdjustColorsToSkins = adjustColors;
			Views.DraftView.AdjustColorsToSkins = adjustColors;
			Views.PrintLayoutView.AdjustColorsToSkins = adjustColors;
			// Repaints so the new setting and the painters' dark-theme checks take effect at once.
			Invalidate();
		}

		/// <summary>
		/// The base control uses this factory to create a background painter for each view; the
		/// Visit overloads pick the themed subclass matching the view type.
		/// </summary>
		protected override RichEditViewBackgroundPainterFactory CreateViewBackgroundPainterFactory()
		{
			return new ThemeBackgroundFactory(this);
		}

		sealed class ThemeBackgroundFactory : RichEditViewBackgroundPainterSkinFactory
		{
			MyRichEditControl owner;
			public ThemeBackgroundFactory(MyRichEditControl owner) { this.owner = owner; }

			public override void Visit(SimpleView view)
			{ Painter = new ThemeSimpleBackground(view, owner); }
			public override void Visit(DraftView view)
			{ Painter = new ThemeDraftBackground(view, owner); }
			public override void Visit(PrintLayoutView view)
			{ Painter = new ThemePrintBackground(view, owner); }
		}

		/// <summary>
		/// The three background painters differ only in base class; each passes the skin's page
		/// color through ScreenPageColor.
		/// </summary>
		sealed class ThemeSimpleBackground : SimpleViewSkinBackgroundPainter
		{
			MyRichEditControl owner;
			public ThemeSimpleBackground(SimpleView view, MyRichEditControl owner) : base(view)
			{ this.owner = owner; }
			protected override Color GetActualPageBackColor()
			{ return ScreenPageColor(owner, base.GetActualPageBackColor()); }
		}

		sealed class ThemeDraftBackground : DraftViewSkinBackgroundPainter
		{
			MyRichEditControl owner;
			public ThemeDraftBackground(DraftView view, MyRichEditControl owner) : base(view)
			{ this.owner = owner; }
			protected override Color GetActualPageBackColor()
			{ return ScreenPageColor(owner, base.GetActualPageBackColor()); }
		}

		sealed class ThemePrintBackground : PrintLayoutViewSkinBackgroundPainter
		{
			MyRichEditControl owner;
			public ThemePrintBackground(PrintLayoutView view, MyRichEditControl owner) : base(view)
			{ this.owner = owner; }
			protected override Color GetActualPageBackColor()
			{ return ScreenPageColor(owner, base.GetActualPageBackColor()); }
		}

		/// <summary>
		/// Swaps the color only when painting on screen, in a dark theme and on a neutral page.
		/// Example: white during OnPaint in a dark theme becomes DialogBackgroundColor; a beige
		/// F5F5DC page, whose blue 0xDC is below 0xF0, is returned unchanged.
		/// </summary>
		static Color ScreenPageColor(MyRichEditControl owner, Color color)
		{
			return owner._drawingEditorView && GarravioSkinHelper.IsDarkTheme && IsNeutralPage(color)
				? GarravioSkinHelper.DialogBackgroundColor
				: color;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			bool previous = _drawingEditorView;
			// The earlier value is saved and restored in finally, so nested paint calls and
			// exceptions leave the flag as it was.
			_drawingEditorView = true;
			try
			{
				base.OnPaint(e);
			}
			finally
			{
				_drawingEditorView = previous;
			}
		}

		/// <summary>
		/// Gets the same flag handling as OnPaint because the background painters check the flag
		/// too.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			bool previous = _drawingEditorView;
			_drawingEditorView = true;
			try
			{
				base.OnPaintBackground(e);
			}
			finally
			{
				_drawingEditorView = previous;
			}
		}

		/// <summary>
		/// Supplies the painters that draw page content; Visit again selects the subclass by view
		/// type.
		/// </summary>
		protected override RichEditViewPainterFactory CreateViewPainterFactory()
		{
			return new ThemeViewPainterFactory(this);
		}

		sealed class ThemeViewPainterFactory : RichEditViewPainterSkinFactory
		{
			MyRichEditControl owner;
			public ThemeViewPainterFactory(MyRichEditControl owner)
			{
				this.owner = owner;
			}

			public override void Visit(SimpleView view)
			{
				Painter = new ThemeSimpleViewPainter(view, owner);
			}

			public override void Visit(DraftView view)
			{
				Painter = new ThemeDraftViewPainter(view, owner);
			}

			public override void Visit(PrintLayoutView view)
			{
				Painter = new ThemePrintLayoutViewPainter(view, owner);
			}
		}

		/// <summary>
		/// The three view painters share the same logic and differ only in base painter and view
		/// type.
		/// </summary>
		sealed class ThemeSimpleViewPainter : SimpleViewSkinPainter
		{
			MyRichEditControl owner;
			public ThemeSimpleViewPainter(SimpleView view, MyRichEditControl owner) : base(view) { this.owner = owner; }
			/// <summary>
			/// After the base draws the empty page, dark on-screen painting covers the page
			/// rectangle with the dialog background when the document's page color is neutral.
			/// </summary>
			protected override void DrawEmptyPage(GraphicsCache cache, PageViewInfo page)
			{
				base.DrawEmptyPage(cache, page);
				if (owner._drawingEditorView && GarravioSkinHelper.IsDarkTheme && IsNeutralPage(owner.Document.PageBackColor))
					cache.FillRectangle(GarravioSkinHelper.DialogBackgroundColor, GetPageBounds(page));
			}

			/// <summary>
			/// Outside dark on-screen painting the given painter is used as is. Otherwise content
			/// goes through a new NeutralThemePainter, so its logged fills belong to this one call
			/// only.
			/// </summary>
			protected override void DrawPageContent(PageViewInfo page, DevExpress.Office.Drawing.Painter painter)
			{
				if (!owner._drawingEditorView || !GarravioSkinHelper.IsDarkTheme)
				{
					base.DrawPageContent(page, painter);
					return;
				}

				using (NeutralThemePainter themedPainter = new NeutralThemePainter(painter))
					base.DrawPageContent(page, themedPainter);
			}
		}

		sealed class ThemeDraftViewPainter : DraftViewSkinPainter
		{
			MyRichEditControl owner;
			public ThemeDraftViewPainter(DraftView view, MyRichEditControl owner) : base(view) { this.owner = owner; }
			protected override void DrawEmptyPage(GraphicsCache cache, PageViewInfo page)
			{
				base.DrawEmptyPage(cache, page);
				if (owner._drawingEditorView && GarravioSkinHelper.IsDarkTheme && IsNeutralPage(owner.Document.PageBackColor))
					cache.FillRectangle(GarravioSkinHelper.DialogBackgroundColor, GetPageBounds(page));
			}

			protected override void DrawPageContent(PageViewInfo page, DevExpress.Office.Drawing.Painter painter)
			{
				if (!owner._drawingEditorView || !GarravioSkinHelper.IsDarkTheme)
				{
					base.DrawPageContent(page, painter);
					return;
				}

				using (NeutralThemePainter themedPainter = new NeutralThemePainter(painter))
					base.DrawPageContent(page, themedPainter);
			}
		}

		sealed class ThemePrintLayoutViewPainter : PrintLayoutViewSkinPainter
		{
			MyRichEditControl owner;
			public ThemePrintLayoutViewPainter(PrintLayoutView view, MyRichEditControl owner) : base(view) { this.owner = owner; }
			protected override void DrawEmptyPage(GraphicsCache cache, PageViewInfo page)
			{
				base.DrawEmptyPage(cache, page);
				if (owner._drawingEditorView && GarravioSkinHelper.IsDarkTheme && IsNeutralPage(owner.Document.PageBackColor))
					cache.FillRectangle(GarravioSkinHelper.DialogBackgroundColor, GetPageBounds(page));
			}

			protected override void DrawPageContent(PageViewInfo page, DevExpress.Office.Drawing.Painter painter)
			{
				if (!owner._drawingEditorView || !GarravioSkinHelper.IsDarkTheme)
				{
					base.DrawPageContent(page, painter);
					return;
				}

				using (NeutralThemePainter themedPainter = new NeutralThemePainter(painter))
					base.DrawPageContent(page, themedPainter);
			}
		}

		/// <summary>
		/// A page color counts as neutral when it is Color.Empty, fully transparent, or has every
		/// channel at least 0xF0 at any alpha. Example: F0F0F0 is neutral, EFFFFF is not.
		/// </summary>
		static bool IsNeutralPage(Color color)
		{
			return color.IsEmpty || color.A == 0
				|| (color.R >= 0xF0 && color.G >= 0xF0 && color.B >= 0xF0);
		}

		/// <summary>
		/// Forwards every call to the wrapped painter, changing only solid fill colors and the ink
		/// of text and glyphs. Fills are logged in draw order so that later text can look up what
		/// lies under it.
		/// </summary>
		sealed class NeutralThemePainter : Painter
		{
			readonly Painter inner;
			/// <summary>
			/// Opaque fills in draw order, holding the mapped color; the list only grows and is
			/// searched newest first.
			/// </summary>
			readonly System.Collections.Generic.List<(RectangleF Bounds, Color Color)> _backgrounds;

			public NeutralThemePainter(Painter inner)
			{
				this.inner = inner;
				_backgrounds = new System.Collections.Generic.List<(RectangleF Bounds, Color Color)>();
			}
			/// <summary>
			/// DPI, glyph support and clip bounds come from the wrapped painter, so layout and
			/// clipping match what it would do on its own.
			/// </summary>
			public override int DpiY => inner.DpiY;
			public override bool CanDrawGlyphs => inner.CanDrawGlyphs;
			protected override RectangleF RectangularClipBounds => inner.ClipBounds;
			protected override void SetClipBounds(RectangleF bounds) { inner.ClipBounds = bounds; }

			/// <summary>
			/// Only fully opaque near-white fills are mapped. Example: FFFFFFFF becomes
			/// DialogBackgroundColor, but semi-transparent 80FFFFFF stays.
			/// </summary>
			static Color FillColor(Color color)
			{
				return color.A == 0xFF && color.R >= 0xF0 && color.G >= 0xF0 && color.B >= 0xF0
					? GarravioSkinHelper.DialogBackgroundColor
					: color;
			}

			/// <summary>
			/// Only exact opaque Color.Blue and opaque dark grays are changed; other colors, such
			/// as 8B0000, are returned at once.
			/// </summary>
			Color InkColor(Color color, RectangleF bounds)
			{
				bool automatic = color.ToArgb() == Color.Blue.ToArgb();
				// A dark gray has every channel at most 0x46 and at most 16 between its largest
				// and smallest channel. Example: 202028 differs by 8 and qualifies; 400000 differs
				// by 64 and does not.
				bool neutral = color.A == 0xFF && color.R <= 0x46 && color.G <= 0x46 && color.B <= 0x46
					&& Math.Max(color.R, Math.Max(color.G, color.B)) - Math.Min(color.R, Math.Min(color.G, color.B)) <= 16;
				if (!automatic && !neutral)
					return color;

				// The center of the text bounds decides which fill the text sits on.
				PointF point = new PointF(bounds.Left + bounds.Width / 2f, bounds.Top + bounds.Height / 2f);
				// Searching from the newest entry finds the fill painted last, which is the one on
				// top at that point.
				for (int i = _backgrounds.Count - 1; i >= 0; i--)
				{
					(RectangleF actual, Color background) = _backgrounds[i];
					if (!actual.Contains(point))
						continue;
					// On a light fill the original ink is kept. On a dark fill, including a white
					// fill mapped to the dialog color, blue becomes LightSkyBlue and gray becomes
					// DialogTextColor.
					return IsLightBackground(background)
						? color
						: automatic
							? Color.LightSkyBlue
							: GarravioSkinHelper.DialogTextColor;
				}
				// With no logged fill under the point, the same light variant as on a dark fill is
				// used.
				return automatic ? Color.LightSkyBlue : GarravioSkinHelper.DialogTextColor;
			}

			static bool IsLightBackground(Color color)
			{
				// Weighted luminance compared with 140 on a 0–255 scale. Example: C8C8C8 gives 200
				// and is light; pure red gives about 54 and is dark.
				return 0.2126 * color.R + 0.7152 * color.G + 0.0722 * color.B >= 140;
			}

			/// <summary>
			/// Maps first and logs the mapped color, so a white fill turned into the dialog
			/// background is later judged dark by InkColor. Translucent results are not logged.
			/// </summary>
			Color RememberFill(Color color, RectangleF bounds)
			{
				Color mapped = FillColor(color);
				if (mapped.A == 255)
					_backgrounds.Add((bounds, mapped));
				return mapped;
			}

			/// <summary>
			/// Each FillRectangle overload sends solid colors through RememberFill; other brushes
			/// pass through unchanged and are not logged. RenderRectangle is converted to Rectangle
			/// to get the logged bounds.
			/// </summary>
			public override void FillRectangle(Color color, RenderRectangle bounds)
			{ inner.FillRectangle(RememberFill(color, (Rectangle)bounds), bounds); }
			public override void FillRectangle(DXBrush brush, RenderRectangle bounds)
			{ if (brush is DXSolidBrush solid) inner.FillRectangle(RememberFill(solid.Color, (Rectangle)bounds), bounds); else inner.FillRectangle(brush, bounds); }
			public override void FillRectangle(Color color, RectangleF bounds)
			{ inner.FillRectangle(RememberFill(color, bounds), bounds); }
			public override void FillRectangle(DXBrush brush, RectangleF bounds)
			{ if (brush is DXSolidBrush solid) inner.FillRectangle(RememberFill(solid.Color, bounds), bounds); else inner.FillRectangle(brush, bounds); }
			DXBrush InkBrush(DXBrush brush, RectangleF bounds)
			{ return brush is DXSolidBrush solid ? inner.GetBrush(InkColor(solid.Color, bounds)) : brush; }
			/// <summary>
			/// Reads the color set on this wrapper and gives the mapped color to the wrapped
			/// painter for this call only, restoring its previous value in finally.
			/// </summary>
			public override void DrawString(string text, FontInfo font, RenderRectangle bounds, DXStringFormat format, AdvancedCharacterMeasuringOptions options, DevExpress.Utils.Text.IWordBreakProvider wordBreakProvider)
			{ Color previous = inner.TextForeColor; try { inner.TextForeColor = InkColor(TextForeColor, (Rectangle)bounds); inner.DrawString(text, font, bounds, format, options, wordBreakProvider); } finally { inner.TextForeColor = previous; } }
			public override void DrawGlyphs(NormalizedGlyphRunData glyphs, FontInfo font, Color color, RenderRectangle bounds, AdvancedCharacterMeasuringOptions options, DevExpress.Drawing.Internal.Fonts.StringView text)
			{ inner.DrawGlyphs(glyphs, font, InkColor(color, (Rectangle)bounds), bounds, options, text); }
			/// <summary>
			/// Only a point is known here, so a zero-size rectangle at x, y makes that point the
			/// lookup center.
			/// </summary>
			public override void DrawString(string text, DXBrush brush, Font font, float x, float y)
			{ inner.DrawString(text, InkBrush(brush, new RectangleF(x, y, 0, 0)), font, x, y); }
			public override NormalizedGlyphRunData ShapeGlyphs(string text, FontInfo font, RenderRectangle bounds, AdvancedCharacterMeasuringOptions options)
			{ return inner.ShapeGlyphs(text, font, bounds, options); }
			public override SizeF MeasureString(string text, Font font) { return inner.MeasureString(text, font); }
			/// <summary>
			/// Pens, outlines, ellipses, images and bricks are forwarded unchanged; they neither
			/// change color nor enter the fill log.
			/// </summary>
			public override void DrawRectangle(DXPen pen, RenderRectangle bounds) { inner.DrawRectangle(pen, bounds); }
			public override void FillEllipse(DXBrush brush, RenderRectangle bounds) { inner.FillEllipse(brush, bounds); }
			public override void DrawBrick(PrintingSystemBase printingSystem, VisualBrick brick, RenderRectangle bounds) { inner.DrawBrick(printingSystem, brick, bounds); }
			public override void DrawImage(DevExpress.Office.Utils.OfficeImage image, RenderRectangle bounds) { inner.DrawImage(image, bounds); }
			public override void DrawImage(DevExpress.Office.Utils.OfficeImage image, RenderRectangle bounds, bool keepAspectRatio, float opacity) { inner.DrawImage(image, bounds, keepAspectRatio, opacity); }
			public override void DrawLine(DXPen pen, float x1, float y1, float x2, float y2) { inner.DrawLine(pen, x1, y1, x2, y2); }
			public override void DrawLines(DXPen pen, PointF[] points) { inner.DrawLines(pen, points); }
			/// <summary>
			/// Solid path fills are logged with the path's bounding box, so text anywhere inside
			/// that box is tested against it.
			/// </summary>
			public override void FillPath(DXBrush brush, DXGraphicsPath path)
			{ inner.FillPath(brush is DXSolidBrush solid ? inner.GetBrush(RememberFill(solid.Color, path.GetBounds())) : brush, path); }
			public override void DrawPath(DXPen pen, DXGraphicsPath path) { inner.DrawPath(pen, path); }
			/// <summary>
			/// The points' minima and maxima give the bounding box. An empty array skips mapping
			/// because Min and Max throw on an empty sequence, and it is still forwarded.
			/// </summary>
			public override void FillPolygon(DXBrush brush, PointF[] points)
			{ if (brush is DXSolidBrush solid && points.Length > 0) brush = inner.GetBrush(RememberFill(solid.Color, RectangleF.FromLTRB(points.Min(point => point.X), points.Min(point => point.Y), points.Max(point => point.X), points.Max(point => point.Y)))); inner.FillPolygon(brush, points); }
			public override void ExcludeCellBounds(RenderRectangle cell, RenderRectangle table) { inner.ExcludeCellBounds(cell, table); }
			public override void ResetCellBoundsClip() { inner.ResetCellBoundsClip(); }
			/// <summary>
			/// Both transforms return the given array itself without conversion.
			/// </summary>
			protected override PointF[] TransformToPixels(PointF[] points) { return points; }
			protected override PointF[] TransformToLayoutUnits(PointF[] points) { return points; }
			public override void PushRotationTransform(RenderPoint point, float angle) { inner.PushRotationTransform(point, angle); }
			public override bool PushTransform(DXMatrix matrix) { return inner.PushTransform(matrix); }
			public override void PopTransform() { inner.PopTransform(); }
			public override void PushSmoothingMode(bool smooth) { inner.PushSmoothingMode(smooth); }
			public override void PopSmoothingMode() { inner.PopSmoothingMode(); }
			public override void PushPixelOffsetMode(bool pixelOffset) { inner.PushPixelOffsetMode(pixelOffset); }
			public override void PopPixelOffsetMode() { inner.PopPixelOffsetMode(); }
		}
	}
}
