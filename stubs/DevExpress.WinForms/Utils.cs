// Stand-in for the vendor's DevExpress.Utils types (appearance, images, tool tips, menus), on WinForms and System.Drawing.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	/// <summary>
	/// Imitates DevExpress utility types on WinForms and System.Drawing. AppearanceObject owns an
	/// AppearanceOptions and a TextOptions whose setters call back through Owner, so a change to a
	/// value or to its Use flag raises the appearance's Changed once. Vector images keep their SVG
	/// text, and the Svg package parses it again each time a size or a bitmap is asked for;
	/// ImageOptions and menu items render those bitmaps through SvgBitmap. Menu items become
	/// ToolStrip items through DXPopupMenu.Fill, which recurses into submenus and puts a separator
	/// before each BeginGroup item that is not first. Tool tips go to a WinForms ToolTip.
	/// </summary>
	public enum DefaultBoolean { True, False, Default }
	public enum HorzAlignment { Default, Near, Center, Far }
	public enum VertAlignment { Default, Top, Center, Bottom }
	public enum WordWrap { Default, Wrap, NoWrap }
	public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
	public enum FormatType { None, Numeric, DateTime, Custom }
	public enum ToolTipIconType { None, Application, Asterisk, Error, Exclamation, Hand, Information, Question, Warning, WindLogo }
	public enum ToolTipAnchor { Default, Object, Cursor }
	public enum GroupElementLocation { Default, BeforeText, AfterText }
	public enum SvgImageColorizationMode { Default, None, Full, CommonPalette }

	public delegate void Action0();

	public class AppearanceOptions
	{
		internal AppearanceObject Owner;
		bool useFont, useForeColor, useBackColor, useTextOptions, useBorderColor, useImage;
		// Changed is raised only for a change, so a Changed handler that sets the same values again ends.
		public bool UseFont { get => useFont; set { if (useFont != value) { useFont = value; Owner?.OnChanged(); } } }
		public bool UseForeColor { get => useForeColor; set { if (useForeColor != value) { useForeColor = value; Owner?.OnChanged(); } } }
		public bool UseBackColor { get => useBackColor; set { if (useBackColor != value) { useBackColor = value; Owner?.OnChanged(); } } }
		public bool UseTextOptions { get => useTextOptions; set { if (useTextOptions != value) { useTextOptions = value; Owner?.OnChanged(); } } }
		public bool UseBorderColor { get => useBorderColor; set { if (useBorderColor != value) { useBorderColor = value; Owner?.OnChanged(); } } }
	}

	public class TextOptions
	{
		internal AppearanceObject Owner;
		WordWrap wordWrap; HorzAlignment hAlignment; VertAlignment vAlignment; Trimming trimming;
		public static TextOptions DefaultOptionsMultiLine => new TextOptions { WordWrap = WordWrap.Wrap };
		public WordWrap WordWrap { get => wordWrap; set { if (wordWrap != value) { wordWrap = value; Owner?.OnChanged(); } } }
		public HorzAlignment HAlignment { get => hAlignment; set { if (hAlignment != value) { hAlignment = value; Owner?.OnChanged(); } } }
		public VertAlignment VAlignment { get => vAlignment; set { if (vAlignment != value) { vAlignment = value; Owner?.OnChanged(); } } }
		public Trimming Trimming { get => trimming; set { if (trimming != value) { trimming = value; Owner?.OnChanged(); } } }

		/// <summary>The TextRenderer flags these options stand for.</summary>
		public TextFormatFlags ToFlags()
		{
			TextFormatFlags flags = TextFormatFlags.NoPrefix;
			flags |= HAlignment == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : HAlignment == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left;
			flags |= VAlignment == VertAlignment.Top ? TextFormatFlags.Top : VAlignment == VertAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter;
			if (WordWrap == WordWrap.Wrap) flags |= TextFormatFlags.WordBreak;
			if (Trimming is Trimming.EllipsisCharacter or Trimming.EllipsisWord) flags |= TextFormatFlags.EndEllipsis;
			return flags;
		}
	}

	/// <summary>Colours, font and text layout of a control part; raises Changed so the owner repaints.</summary>
	public class AppearanceObject
	{
		Font font; Color foreColor, backColor, backColor2, borderColor; Image image;
		public AppearanceObject()
		{
			Options = new AppearanceOptions { Owner = this };
			TextOptions = new TextOptions { Owner = this };
		}
		public event EventHandler Changed;
		internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
		public AppearanceOptions Options { get; }
		public TextOptions TextOptions { get; }
		// Setting a value uses it (as the vendor's appearances do); Changed follows a change of either.
		public Font Font { get => font; set { bool changed = !Equals(font, value); font = value; Use(Options.UseFont, value != null, use => Options.UseFont = use, changed); } }
		public Color ForeColor { get => foreColor; set { bool changed = foreColor != value; foreColor = value; Use(Options.UseForeColor, !value.IsEmpty, use => Options.UseForeColor = use, changed); } }
		public Color BackColor { get => backColor; set { bool changed = backColor != value; backColor = value; Use(Options.UseBackColor, !value.IsEmpty, use => Options.UseBackColor = use, changed); } }
		public Color BackColor2 { get => backColor2; set { if (backColor2 != value) { backColor2 = value; OnChanged(); } } }
		public Color BorderColor { get => borderColor; set { bool changed = borderColor != value; borderColor = value; Use(Options.UseBorderColor, !value.IsEmpty, use => Options.UseBorderColor = use, changed); } }
		public Image Image { get => image; set { if (image != value) { image = value; OnChanged(); } } }
		/// <summary>Sets the option (which raises Changed when it changes); else a changed value raises it.</summary>
		void Use(bool used, bool use, Action<bool> setOption, bool valueChanged)
		{
			if (used != use) setOption(use);
			else if (valueChanged) OnChanged();
		}
		public LinearGradientMode GradientMode { get; set; }
		public int FontSizeDelta { get; set; }
		public FontStyle FontStyleDelta { get; set; }
		public Font GetFont() => Options.UseFont && font != null ? font : Control.DefaultFont;
		/// <summary>
		/// Only NoWrap reaches the StringFormat in this stub, and the alignment and trimming in the
		/// options are ignored, unlike DevExpress, whose string format also carries the text
		/// options' alignment and trimming.
		/// </summary>
		public StringFormat GetStringFormat(TextOptions options)
		{
			var format = new StringFormat();
			if (options.WordWrap == WordWrap.NoWrap) format.FormatFlags |= StringFormatFlags.NoWrap;
			return format;
		}
		public SizeF CalcTextSize(Drawing.GraphicsCache cache, StringFormat format, string text, int width) => cache.Graphics.MeasureString(text ?? "", GetFont(), width, format);

		internal void CopyUsedTo(AppearanceObject target)
		{
			if (Options.UseFont) target.Font = font;
			if (Options.UseForeColor) target.ForeColor = foreColor;
			if (Options.UseBackColor) target.BackColor = backColor;
		}

		/// <summary>Puts the used values on a control.</summary>
		internal void ApplyTo(Control control)
		{
			if (Options.UseFont && font != null) control.Font = font;
			if (Options.UseForeColor) control.ForeColor = foreColor;
			if (Options.UseBackColor && !backColor.IsEmpty)
			{
				// A see-through appearance shows what lies behind: a control that takes no transparent background
				// (most WinForms controls) takes its parent's.
				try { control.BackColor = backColor; }
				catch (ArgumentException) when (backColor.A < 255) { control.ResetBackColor(); }
			}
		}
	}

	public class SerializableAppearanceObject : AppearanceObject { }

	public class ImageOptions
	{
		public event EventHandler Changed;
		Image image; Svg.SvgImage svgImage; Size svgImageSize;
		public Image Image { get => image; set { image = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public Svg.SvgImage SvgImage { get => svgImage; set { svgImage = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public Size SvgImageSize { get => svgImageSize; set { svgImageSize = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public SvgImageColorizationMode SvgImageColorizationMode { get; set; }
		public int ImageIndex { get; set; } = -1;
		/// <summary>Where the image stands beside the caption.</summary>
		public StringAlignment Alignment { get; set; }
		public object ImageList { get; set; }

		/// <summary>The picture to show: the bitmap, else the vector image drawn at its size.</summary>
		public Image GetImage()
		{
			if (image != null) return image;
			if (svgImage == null) return null;
			Size size = svgImageSize.IsEmpty ? new Size(16, 16) : svgImageSize;
			return new Svg.SvgBitmap(svgImage).Render(size);
		}
		public void Assign(ImageOptions source)
		{
			image = source.image; svgImage = source.svgImage; svgImageSize = source.svgImageSize;
			SvgImageColorizationMode = source.SvgImageColorizationMode; ImageIndex = source.ImageIndex; ImageList = source.ImageList;
			Changed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class ImageCollectionImageOptions : ImageOptions { }

	public class CheckEditImageOptions : ImageOptions
	{
		public Image ImageChecked { get; set; }
		public Image ImageUnchecked { get; set; }
		public Svg.SvgImage SvgImageChecked { get; set; }
		public Svg.SvgImage SvgImageUnchecked { get; set; }
		public Svg.SvgImage SvgImageGrayed { get; set; }
	}

	public class KeyShortcut
	{
		public KeyShortcut(Keys key) { Key = key; }
		public Keys Key { get; }
	}

	public abstract class BaseToolTipItem { }
	public class ToolTipItem : BaseToolTipItem
	{
		public string Text { get; set; }
		public Image Image { get; set; }
		public ToolTipIconType Icon { get; set; }
		public DefaultBoolean AllowHtmlText { get; set; }
	}
	public class ToolTipTitleItem : ToolTipItem { }

	public class SuperToolTip
	{
		public List<BaseToolTipItem> Items { get; } = new List<BaseToolTipItem>();
		public DefaultBoolean AllowHtmlText { get; set; }
		public int MaxWidth { get; set; }
		public override string ToString() => string.Join(Environment.NewLine, Items.OfType<ToolTipItem>().Select(item => item.Text));
	}

	/// <summary>Shows tool tips for controls through a WinForms ToolTip.</summary>
	public class ToolTipController : Component
	{
		readonly ToolTip toolTip = new ToolTip();
		readonly Dictionary<Control, string> titles = new Dictionary<Control, string>();
		public ToolTipController() { }
		public ToolTipController(IContainer container) { container.Add(this); }
		public bool AllowHtmlText { get; set; }
		public int InitialDelay { get => toolTip.InitialDelay; set => toolTip.InitialDelay = value; }
		public int AutoPopDelay { get => toolTip.AutoPopDelay; set => toolTip.AutoPopDelay = value; }
		/// <summary>
		/// Does nothing in this stub, unlike DevExpress, where it sets for each control whether its
		/// tool tip text is read as HTML.
		/// </summary>
		public void SetAllowHtmlText(Control control, DefaultBoolean value) { }
		/// <summary>
		/// The title is stored but never read here, so no title shows, unlike DevExpress, which
		/// shows it above the tool tip text.
		/// </summary>
		public void SetTitle(Control control, string title) { titles[control] = title; }
		/// <summary>
		/// Ignored in this stub, unlike DevExpress, which shows the chosen icon in the control's
		/// tool tip.
		/// </summary>
		public void SetToolTipIconType(Control control, ToolTipIconType type) { }
		public void SetToolTip(Control control, string text) { toolTip.SetToolTip(control, text); }
		protected override void Dispose(bool disposing) { if (disposing) toolTip.Dispose(); base.Dispose(disposing); }
	}

	/// <summary>A list of pictures by index and key.</summary>
	public class ImageCollection : Component, ISupportInitialize
	{
		public ImageCollection() { }
		// The images are kept as they are added, so a designer's initialization brackets hold nothing back.
		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
		public ImageCollection(IContainer container) { container.Add(this); }
		public Size ImageSize { get; set; } = new Size(16, 16);
		public ImageList.ImageCollection Images => List.Images;
		internal ImageList List { get; } = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
	}

	public static class ImageCollectionImagesExtensions
	{
		/// <summary>Adds a picture under a key, in the image-first order of the vendor's collection.</summary>
		public static void Add(this ImageList.ImageCollection images, Image image, string key) => images.Add(key, image);
	}

	public class SvgImageCollection : Component, IEnumerable<Svg.SvgImage>, ISupportInitialize
	{
		readonly Dictionary<string, Svg.SvgImage> images = new Dictionary<string, Svg.SvgImage>();
		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
		public SvgImageCollection() { }
		public SvgImageCollection(IContainer container) { container.Add(this); }
		public Size ImageSize { get; set; } = new Size(16, 16);
		public Svg.SvgImage this[string key] => images.TryGetValue(key, out Svg.SvgImage image) ? image : null;
		public void Add(string key, Svg.SvgImage image) { images[key] = image; }
		public IEnumerator<Svg.SvgImage> GetEnumerator() => images.Values.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class HyperlinkClickEventArgs : EventArgs
	{
		public string Link { get; set; }
		public string Text { get; set; }
		public MouseEventArgs MouseArgs { get; set; }
	}

	public class DXMouseEventArgs : MouseEventArgs
	{
		public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }
		public bool Handled { get; set; }
	}
}

namespace DevExpress.Utils.Svg
{
	/// <summary>A vector picture kept as its SVG text; drawn by the Svg package.</summary>
	[Serializable]
	[TypeConverter(typeof(SvgImageConverter))]
	public class SvgImage
	{
		internal string Xml { get; }
		internal SvgImage(string xml) { Xml = xml; }
		public SvgImage Clone() => new SvgImage(Xml);
		public static SvgImage FromStream(Stream stream)
		{
			using StreamReader reader = new StreamReader(stream);
			return new SvgImage(reader.ReadToEnd());
		}
		public double Width => Document().Width.Value;
		public double Height => Document().Height.Value;
		internal global::Svg.SvgDocument Document() => global::Svg.SvgDocument.FromSvg<global::Svg.SvgDocument>(Xml);
	}

	/// <summary>Colours for tinting vector images; the stand-in has one look and no palette.</summary>
	public interface ISvgPaletteProvider { }

	public static class SvgPaletteHelper
	{
		/// <summary>
		/// Always null in this stub, unlike DevExpress, which gives the current skin's palette for
		/// the state so vector images can be tinted.
		/// </summary>
		public static ISvgPaletteProvider GetSvgPalette(LookAndFeel.UserLookAndFeel lookAndFeel, Drawing.ObjectState state) => null;
	}

	public static class SvgImageBinaryConverter
	{
		public static SvgImage FromByteArray(byte[] bytes) => SvgImage.FromStream(new MemoryStream(bytes));
	}

	/// <summary>Reads an SvgImage from its SVG text (resource files).</summary>
	public class SvgImageConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || sourceType == typeof(byte[]) || base.CanConvertFrom(context, sourceType);
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
			value switch
			{
				string text => new SvgImage(text),
				byte[] bytes => SvgImage.FromStream(new MemoryStream(bytes)),
				_ => base.ConvertFrom(context, culture, value),
			};
	}

	public class SvgBitmap
	{
		readonly SvgImage image;
		public SvgBitmap(SvgImage image) { this.image = image; }
		public Image Render(Size size) => Render(size, null, DefaultBoolean.Default, DefaultBoolean.Default);
		/// <summary>
		/// The palette and the disabled and pressed flags are ignored here, so the picture keeps
		/// its own colours, unlike DevExpress, which recolours it with the palette.
		/// </summary>
		public Image Render(Size size, ISvgPaletteProvider palette, DefaultBoolean disabled = DefaultBoolean.Default, DefaultBoolean pressed = DefaultBoolean.Default)
		{
			if (image == null) return null;
			var document = image.Document();
			return document.Draw(Math.Max(1, size.Width), Math.Max(1, size.Height));
		}
	}
}

namespace DevExpress.Utils.Menu
{
	/// <summary>What shows a control's context menus (a bar manager).</summary>
	public interface IDXMenuManager { }

	public class DXMenuItem
	{
		public DXMenuItem() { }
		public DXMenuItem(string caption) { Caption = caption; }
		public DXMenuItem(string caption, EventHandler click) { Caption = caption; Click += click; }
		public DXMenuItem(string caption, EventHandler click, Image image) : this(caption, click) { Image = image; }
		public string Caption { get; set; }
		public Image Image { get; set; }
		public Svg.SvgImage SvgImage { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Visible { get; set; } = true;
		public bool BeginGroup { get; set; }
		public object Tag { get; set; }
		public Keys Shortcut { get; set; }
		public event EventHandler Click;
		internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

		/// <summary>The WinForms menu item that shows this entry.</summary>
		internal virtual ToolStripItem ToToolStripItem()
		{
			var item = new ToolStripMenuItem(Caption, Image ?? (SvgImage != null ? new Svg.SvgBitmap(SvgImage).Render(new Size(16, 16)) : null), (_, _) => PerformClick())
			{ Enabled = Enabled, Visible = Visible, Tag = Tag, ShortcutKeys = Shortcut };
			return item;
		}
	}

	public class DXMenuCheckItem : DXMenuItem
	{
		public DXMenuCheckItem() { }
		public DXMenuCheckItem(string caption, bool check) : base(caption) { Checked = check; }
		public bool Checked { get; set; }
		public event EventHandler CheckedChanged;
		internal override ToolStripItem ToToolStripItem()
		{
			var item = (ToolStripMenuItem)base.ToToolStripItem();
			item.Checked = Checked;
			item.Click += (_, _) => { Checked = !Checked; CheckedChanged?.Invoke(this, EventArgs.Empty); };
			return item;
		}
	}

	public class DXSubMenuItem : DXMenuItem
	{
		public DXSubMenuItem() { }
		public DXSubMenuItem(string caption) : base(caption) { }
		public DXSubMenuItem(string caption, EventHandler click) : base(caption, click) { }
		public List<DXMenuItem> Items { get; } = new List<DXMenuItem>();
		internal override ToolStripItem ToToolStripItem()
		{
			var item = (ToolStripMenuItem)base.ToToolStripItem();
			PerformClick(); // a submenu's Click comes before its items are shown, so its handler may fill them
			DXPopupMenu.Fill(item.DropDownItems, Items);
			return item;
		}
	}

	public class DXPopupMenu : DXSubMenuItem
	{
		internal static void Fill(ToolStripItemCollection target, IEnumerable<DXMenuItem> items)
		{
			foreach (DXMenuItem item in items)
			{
				if (item.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
				target.Add(item.ToToolStripItem());
			}
		}

		public void ShowPopup(Control control, Point point)
		{
			var strip = new ContextMenuStrip();
			Fill(strip.Items, Items);
			strip.Show(control, point);
		}
	}
}

namespace DevExpress.Utils.Drawing
{
	public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }

	/// <summary>Drawing helper over a Graphics.</summary>
	public class GraphicsCache : IDisposable
	{
		public GraphicsCache(Graphics graphics) { Graphics = graphics; }
		public GraphicsCache(PaintEventArgs e) { Graphics = e.Graphics; }
		public Graphics Graphics { get; }
		public void FillRectangle(Color color, Rectangle bounds) { using SolidBrush brush = new SolidBrush(color); Graphics.FillRectangle(brush, bounds); }
		public void FillRectangle(Brush brush, Rectangle bounds) { Graphics.FillRectangle(brush, bounds); }
		public void DrawRectangle(Pen pen, Rectangle bounds) { Graphics.DrawRectangle(pen, bounds); }
		public void DrawString(string text, Font font, Color color, Rectangle bounds) { TextRenderer.DrawText(Graphics, text, font, bounds, color); }
		public void DrawImage(Image image, Rectangle bounds) { Graphics.DrawImage(image, bounds); }
		public void Dispose() { }
	}
}

namespace DevExpress.Utils.Text
{
	public interface IWordBreakProvider { }
}

namespace DevExpress.Utils.UI
{
	/// <summary>Designer collection editor; the standard one does the work.</summary>
	public class CollectionEditor : System.ComponentModel.Design.CollectionEditor
	{
		public CollectionEditor(Type type) : base(type) { }
	}
}
