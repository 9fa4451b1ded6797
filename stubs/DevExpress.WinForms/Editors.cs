// Stand-in for the vendor's XtraEditors controls: each one wraps or draws a WinForms control.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Imitates the vendor's editor controls on WinForms: most classes wrap a standard control
	/// (TextBox, ComboBox, DateTimePicker, NumericUpDown, ListBox, LinkLabel, PictureBox,
	/// SplitContainer) and pass its events on, while labels, buttons and panels draw themselves.
	/// Each value editor keeps its value in BaseEdit. A value set in code goes through EditValue,
	/// which raises EditValueChanging and then EditValueChanged and shows the value with ShowValue.
	/// A value the inner control took from the user goes through TakeValue, which also marks the
	/// editor modified. Settings live in a RepositoryItem made on first use; its Changed event and
	/// EndInit put them on the inner control through OnPropertiesChanged. Button and item
	/// collections raise CollectionChanged so that their editors rebuild their buttons or refill
	/// their lists.
	/// </summary>
	public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
	public enum ImageLocation { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
	public enum ImageAlignToText { None, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom, TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight, MiddleRight }
	public enum DropDownArrowStyle { Default, SplitButton, Show, Hide }
	[Flags] public enum ShowNullValuePromptOptions { Default = 0, EmptyValue = 1, EditorFocused = 2, EditorReadOnly = 4, EditorNotActive = 8, Focused = 16, NullValue = 32 }
	public enum NavigatorButtonsTextLocation { None, Center, End, Begin }
	public enum FindMode { Default, Always, FindClick }

	/// <summary>Base of the stand-in controls: tool tips, init and the DPI members Mono lacks.</summary>
	public class BaseControl : Control, ISupportInitialize
	{
		string toolTip;
		// The vendor's controls take a transparent background (they draw their parent's); WinForms' Control does once asked.
		public BaseControl() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); }
		static readonly ToolTip Tips = new ToolTip();
		public string ToolTip { get => toolTip; set { toolTip = value; Tips.SetToolTip(this, value); } }
		/// <summary>
		/// SuperTip, ToolTipController, ToolTipIconType, ToolTipTitle and AllowHtmlTextInToolTip
		/// are only stored in this stub. The only tip shown is the plain ToolTip text, through one
		/// WinForms ToolTip shared by every control. The vendor's controls show super tips, titles
		/// and icons.
		/// </summary>
		public SuperToolTip SuperTip { get; set; }
		public ToolTipController ToolTipController { get; set; }
		public object MenuManager { get; set; }
		public ToolTipIconType ToolTipIconType { get; set; }
		public string ToolTipTitle { get; set; }
		public DefaultBoolean AllowHtmlTextInToolTip { get; set; }
		/// <summary>
		/// A new look-and-feel object that nothing here reads, so a skin or style set on it does
		/// not change how the control paints. The vendor's controls paint by their look and feel.
		/// </summary>
		public LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new LookAndFeel.UserLookAndFeel();
		public virtual void BeginInit() { }
		public virtual void EndInit() { }
		public int DeviceDpi => DpiInfo.ScreenDpi;
		public int LogicalToDeviceUnits(int value) => DpiInfo.Scale(value);
		public Size LogicalToDeviceUnits(Size value) => DpiInfo.Scale(value);
		public event EventHandler DpiChangedAfterParent;
		protected virtual void OnDpiChangedAfterParent(EventArgs e) => DpiChangedAfterParent?.Invoke(this, e);
	}

	/// <summary>A control with an appearance that is put on its font and colours.</summary>
	public class BaseStyleControl : BaseControl
	{
		public BaseStyleControl() { Appearance.Changed += (_, _) => { Appearance.ApplyTo(this); OnAppearanceChanged(); }; }
		protected virtual void OnAppearanceChanged() { Invalidate(); }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public BorderStyles BorderStyle { get; set; }
	}

	/// <summary>Text drawn by the control; sizes itself to the text like the vendor's label.</summary>
	public class LabelControl : BaseStyleControl
	{
		LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;
		static readonly Regex Tags = new Regex("<[^>]+>");
		static readonly Regex Href = new Regex("<href(=([^>]*))?>(.*?)</href>", RegexOptions.IgnoreCase);
		public LabelControl()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.Selectable, false);
			BackColor = Color.Transparent;
			AutoSize = true;
		}
		public LabelAutoSizeMode AutoSizeMode { get => autoSizeMode; set { autoSizeMode = value; AutoSize = value != LabelAutoSizeMode.None; FitSize(); } }
		public bool AllowHtmlString { get; set; }
		public ImageOptions ImageOptions { get; } = new ImageOptions();
		public ImageAlignToText ImageAlignToText { get; set; }
		public int IndentBetweenImageAndText { get; set; } = 4;
		public object HtmlImages { get; set; }
		public bool AutoEllipsis { get; set; }
		public bool LineVisible { get; set; }
		public Size CalcBestSize() => GetPreferredSize(Size.Empty);
		public event HyperlinkClickEventHandler HyperlinkClick;
		public override string Text { get => base.Text; set { base.Text = value; FitSize(); Invalidate(); } }
		/// <summary>
		/// With AllowHtmlString, every tag is stripped and entities are decoded, so bold, italic,
		/// colour and size tags show as plain text. The vendor's label renders that formatting.
		/// </summary>
		string ShownText => AllowHtmlString ? System.Net.WebUtility.HtmlDecode(Tags.Replace(Text ?? "", "")) : Text ?? "";
		TextFormatFlags Flags
		{
			get
			{
				// The vendor's label draws its text without GDI's side padding (callers size label columns so, with NoPadding).
				TextFormatFlags flags = Appearance.TextOptions.ToFlags() | TextFormatFlags.NoPadding;
				if (autoSizeMode == LabelAutoSizeMode.Vertical) flags |= TextFormatFlags.WordBreak;
				if (Appearance.TextOptions.VAlignment == VertAlignment.Default) flags = (flags & ~TextFormatFlags.VerticalCenter) | TextFormatFlags.Top;
				return flags;
			}
		}
		// As a control's preferred size, never below its minimum size (table rows and auto-sized forms fit it).
		public override Size GetPreferredSize(Size proposedSize)
		{
			Size size = GetTextPreferredSize();
			return new Size(Math.Max(size.Width, MinimumSize.Width), Math.Max(size.Height, MinimumSize.Height));
		}
		Size GetTextPreferredSize()
		{
			Image image = ImageOptions.GetImage();
			int imageWidth = image != null ? image.Width + 4 : 0;
			if (autoSizeMode == LabelAutoSizeMode.Vertical)
			{
				int width = Math.Max(1, Width - Padding.Horizontal - imageWidth);
				Size text = TextRenderer.MeasureText(ShownText.Length == 0 ? " " : ShownText, Font, new Size(width, int.MaxValue), Flags);
				return new Size(Width, text.Height + Padding.Vertical);
			}
			Size size = TextRenderer.MeasureText(ShownText.Length == 0 ? " " : ShownText, Font, Size.Empty, Flags & ~TextFormatFlags.WordBreak);
			return new Size(size.Width + Padding.Horizontal + imageWidth, Math.Max(size.Height, image?.Height ?? 0) + Padding.Vertical);
		}
		void FitSize()
		{
			if (autoSizeMode == LabelAutoSizeMode.None || Dock == DockStyle.Fill) return;
			Size preferred = GetPreferredSize(Size.Empty);
			if (autoSizeMode == LabelAutoSizeMode.Vertical) Height = preferred.Height;
			else Size = preferred;
		}
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); FitSize(); }
		protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); if (autoSizeMode == LabelAutoSizeMode.Vertical) FitSize(); }
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle bounds = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
			Image image = ImageOptions.GetImage();
			if (image != null)
			{
				e.Graphics.DrawImage(image, bounds.Left, bounds.Top + (bounds.Height - image.Height) / 2, image.Width, image.Height);
				bounds.X += image.Width + IndentBetweenImageAndText; bounds.Width -= image.Width + IndentBetweenImageAndText;
			}
			Color color = Enabled ? ForeColor : SystemColors.GrayText;
			// The whole text turns blue as soon as it holds any href tag. The vendor's label
			// colours only the link's own text.
			if (AllowHtmlString && Href.IsMatch(Text ?? "")) color = Enabled ? Color.RoyalBlue : color;
			TextRenderer.DrawText(e.Graphics, ShownText, Font, bounds, color, Flags);
			if (LineVisible) e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
		}
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// A click anywhere on the label raises HyperlinkClick for the first link in the text
			// only. The vendor's label raises it only for a click on a link's own text.
			Match link = AllowHtmlString ? Href.Match(Text ?? "") : Match.Empty;
			if (link.Success) HyperlinkClick?.Invoke(this, new HyperlinkClickEventArgs { Link = link.Groups[2].Value, Text = link.Groups[3].Value, MouseArgs = e });
		}
	}
	public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);

	public class HyperlinkLabelControl : LabelControl
	{
		public HyperlinkLabelControl() { AllowHtmlString = true; Cursor = Cursors.Hand; }
	}

	public class SimpleButtonImageOptions : ImageCollectionImageOptions
	{
		public ImageLocation Location { get; set; }
		public ImageAlignToText ImageToTextAlignment { get; set; }
		public int ImageToTextIndent { get; set; } = 4;
	}

	/// <summary>A push button drawn by the control, with an image beside the text; sets the form's DialogResult on click.</summary>
	public class BaseButton : BaseStyleControl, IButtonControl
	{
		bool pressed, hot, isDefault;
		public BaseButton()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Selectable, true);
			SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false);
		}
		protected override Size DefaultSize => new Size(75, 23);
		public DialogResult DialogResult { get; set; }
		public bool AllowFocus { get => GetStyle(ControlStyles.Selectable); set => SetStyle(ControlStyles.Selectable, value); }
		public bool WantDrawFocusRectangle { get; set; }
		public BorderStyles ButtonStyle { get; set; }
		public void NotifyDefault(bool value) { isDefault = value; Invalidate(); }
		/// <summary>Clicks the button if it is enabled; true when it did.</summary>
		public bool PerformClick() { if (!Enabled) return false; OnClick(EventArgs.Empty); return true; }
		void IButtonControl.PerformClick() => PerformClick();
		// Mono's Form closes a modal form as soon as its DialogResult is set; .NET only stores it and closes
		// after the click, so a Click handler can still keep the form open by resetting it to None (the
		// sign-in form does, while it asks the server). On Mono the result is stored in the form's field
		// before the handlers and set, closing the form, after them.
		static readonly System.Reflection.FieldInfo monoFormDialogResult = Type.GetType("Mono.Runtime") == null ? null
			: typeof(Form).GetField("dialog_result", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		static readonly System.Reflection.FieldInfo monoFormClosing = monoFormDialogResult == null ? null
			: typeof(Form).GetField("closing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		protected override void OnClick(EventArgs e)
		{
			Form form = FindForm();
			if (form != null && DialogResult != DialogResult.None && form.Modal && monoFormDialogResult != null)
			{
				monoFormDialogResult.SetValue(form, DialogResult);
				base.OnClick(e);
				bool closing = monoFormClosing != null && (bool)monoFormClosing.GetValue(form);
				if (!form.IsDisposed && !closing && form.DialogResult == DialogResult) form.DialogResult = DialogResult;
				return;
			}
			if (form != null && DialogResult != DialogResult.None) form.DialogResult = DialogResult;
			base.OnClick(e);
		}
		protected virtual Image ButtonImage => null;
		protected virtual Rectangle ContentBounds => ClientRectangle;
		public override string Text { get => base.Text; set { base.Text = value; Invalidate(); } }
		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
		protected override void OnMouseEnter(EventArgs e) { hot = true; Invalidate(); base.OnMouseEnter(e); }
		protected override void OnMouseLeave(EventArgs e) { hot = false; pressed = false; Invalidate(); base.OnMouseLeave(e); }
		protected override void OnMouseDown(MouseEventArgs e) { if (e.Button == MouseButtons.Left) { pressed = true; if (AllowFocus) Focus(); Invalidate(); } base.OnMouseDown(e); }
		protected override void OnMouseUp(MouseEventArgs e)
		{
			bool click = pressed && e.Button == MouseButtons.Left && ClientRectangle.Contains(e.Location);
			pressed = false; Invalidate();
			base.OnMouseUp(e);
			if (click) OnButtonClick(e.Location);
		}
		protected virtual void OnButtonClick(Point location) { OnClick(EventArgs.Empty); OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, location.X, location.Y, 0)); }
		protected override bool IsInputKey(Keys keyData) => keyData is Keys.Space or Keys.Enter || base.IsInputKey(keyData);
		protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); if (e.KeyCode is Keys.Space or Keys.Enter) PerformClick(); }
		protected override bool ProcessMnemonic(char charCode)
		{
			if (Enabled && Visible && IsMnemonic(charCode, Text)) { PerformClick(); return true; }
			return base.ProcessMnemonic(charCode);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			ButtonState state = !Enabled ? ButtonState.Inactive : pressed ? ButtonState.Pushed : ButtonState.Normal;
			Rectangle bounds = ContentBounds;
			if (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty)
			{
				using SolidBrush brush = new SolidBrush(Appearance.BackColor);
				e.Graphics.FillRectangle(brush, bounds);
				ControlPaint.DrawBorder(e.Graphics, bounds, hot || isDefault ? SystemColors.Highlight : SystemColors.ControlDark, ButtonBorderStyle.Solid);
			}
			else ControlPaint.DrawButton(e.Graphics, bounds, state);
			Rectangle inner = Rectangle.Inflate(bounds, -4, -2);
			Image image = ButtonImage;
			string text = Text ?? "";
			Size textSize = text.Length == 0 ? Size.Empty : TextRenderer.MeasureText(text, Font);
			int total = textSize.Width + (image != null ? image.Width + (text.Length > 0 ? 4 : 0) : 0);
			int x = inner.Left + Math.Max(0, (inner.Width - total) / 2);
			if (image != null)
			{
				e.Graphics.DrawImage(image, x, inner.Top + (inner.Height - image.Height) / 2, image.Width, image.Height);
				x += image.Width + 4;
			}
			if (text.Length > 0)
				TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(x, inner.Top, inner.Right - x, inner.Height), Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
			if (Focused && WantDrawFocusRectangle) ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(bounds, -3, -3));
		}
		public override Size GetPreferredSize(Size proposedSize)
		{
			Size text = TextRenderer.MeasureText(Text ?? "", Font);
			Image image = ButtonImage;
			// At least the minimum size, as WinForms' own controls answer, so that an auto-size table column fits it.
			return new Size(Math.Max(MinimumSize.Width, text.Width + (image?.Width + 4 ?? 0) + 16), Math.Max(MinimumSize.Height, Math.Max(text.Height, image?.Height ?? 0) + 10));
		}
	}

	public class SimpleButton : BaseButton
	{
		public SimpleButton() { ImageOptions.Changed += (_, _) => Invalidate(); }
		public SimpleButtonImageOptions ImageOptions { get; } = new SimpleButtonImageOptions();
		public Image Image { get => ImageOptions.Image; set => ImageOptions.Image = value; }
		public int ImageIndex { get => ImageOptions.ImageIndex; set => ImageOptions.ImageIndex = value; }
		public ImageAlignToText ImageToTextAlignment { get => ImageOptions.ImageToTextAlignment; set => ImageOptions.ImageToTextAlignment = value; }
		public int ImageToTextIndent { get => ImageOptions.ImageToTextIndent; set => ImageOptions.ImageToTextIndent = value; }
		public ImageLocation ImageLocation { get => ImageOptions.Location; set => ImageOptions.Location = value; }
		protected override Image ButtonImage => ImageOptions.GetImage();
	}

	/// <summary>A button with an arrow part that opens its drop-down menu.</summary>
	public class DropDownButton : SimpleButton
	{
		const int ArrowWidth = 16;
		public IDXDropDownControl DropDownControl { get; set; }
		public DropDownArrowStyle DropDownArrowStyle { get; set; }
		public bool ActAsDropDown { get; set; }
		public event EventHandler ArrowButtonClick;
		bool ShowsArrow => DropDownArrowStyle != DropDownArrowStyle.Hide && (DropDownControl != null || DropDownArrowStyle == DropDownArrowStyle.Show);
		protected override Rectangle ContentBounds => ShowsArrow ? new Rectangle(0, 0, Width - ArrowWidth, Height) : ClientRectangle;
		protected override void OnButtonClick(Point location)
		{
			// With the arrow hidden, the whole button opens the drop-down.
			if (ShowsArrow && (ActAsDropDown || location.X >= Width - ArrowWidth) || DropDownArrowStyle == DropDownArrowStyle.Hide && DropDownControl != null) { ArrowButtonClick?.Invoke(this, EventArgs.Empty); ShowDropDown(); }
			else base.OnButtonClick(location);
		}
		public void ShowDropDown() => DropDownControl?.Show(this, new Point(0, Height));
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!ShowsArrow) return;
			Rectangle arrow = new Rectangle(Width - ArrowWidth, 0, ArrowWidth, Height);
			ControlPaint.DrawComboButton(e.Graphics, arrow, Enabled ? ButtonState.Normal : ButtonState.Inactive);
		}
	}

	public interface IDXDropDownControl
	{
		void Show(Control control, Point location);
		void Hide();
	}

	/// <summary>A container with a border.</summary>
	public class PanelControl : BaseStyleControl
	{
		public PanelControl()
		{
			SetStyle(ControlStyles.ContainerControl | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, false);
			BorderStyle = BorderStyles.Default;
		}
		public bool ShowCaption { get; set; }
		public AutoSizeMode AutoSizeMode { get; set; }
		protected override Size DefaultSize => new Size(200, 100);
		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle r = base.DisplayRectangle;
				return BorderStyle == BorderStyles.NoBorder ? r : Rectangle.Inflate(r, -1, -1);
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (BorderStyle != BorderStyles.NoBorder)
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Appearance.Options.UseBorderColor ? Appearance.BorderColor : SystemColors.ControlDark, ButtonBorderStyle.Solid);
		}
	}

	/// <summary>A panel with a caption bar.</summary>
	public class GroupControl : PanelControl
	{
		public GroupControl() { ShowCaption = true; AppearanceCaption.Changed += (_, _) => { PerformLayout(); Invalidate(); }; }
		public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
		public override string Text { get => base.Text; set { base.Text = value; Invalidate(); } }
		int CaptionHeight => ShowCaption ? AppearanceCaption.GetFont().Height + 8 : 0;
		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle r = base.DisplayRectangle;
				return new Rectangle(r.X, r.Y + CaptionHeight, r.Width, Math.Max(0, r.Height - CaptionHeight));
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!ShowCaption) return;
			Rectangle caption = new Rectangle(1, 1, Width - 2, CaptionHeight);
			e.Graphics.FillRectangle(SystemBrushes.ControlLight, caption);
			TextRenderer.DrawText(e.Graphics, Text, AppearanceCaption.Options.UseFont ? AppearanceCaption.GetFont() : Font, Rectangle.Inflate(caption, -6, 0), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
		}
	}

	public class XtraScrollableControl : ScrollableControl
	{
		public XtraScrollableControl() { AutoScroll = true; Appearance.Changed += (_, _) => Appearance.ApplyTo(this); }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public int DeviceDpi => DpiInfo.ScreenDpi;
		public int LogicalToDeviceUnits(int value) => DpiInfo.Scale(value);
		public Size LogicalToDeviceUnits(Size value) => DpiInfo.Scale(value);
		public event EventHandler DpiChangedAfterParent;
		protected virtual void OnDpiChangedAfterParent(EventArgs e) => DpiChangedAfterParent?.Invoke(this, e);
	}

	public class FormIconOptions
	{
		public static FormIconOptions Default { get; } = new FormIconOptions();
		public Image Image { get; set; }
		public SvgImage SvgImage { get; set; }
		public Icon Icon { get; set; }
		public bool ShowIcon { get; set; } = true;
	}

	/// <summary>The vendor's form: a WinForms form with appearance and the DPI members.</summary>
	public class XtraForm : Form
	{
		public XtraForm() { Appearance.Changed += (_, _) => Appearance.ApplyTo(this); }
		/// <summary>Centred on the owner and kept inside the screen's working area, as WinForms does it (Mono's lets a
		/// dialog wider than its owner start off the screen).</summary>
		protected new void CenterToParent()
		{
			base.CenterToParent();
			Rectangle area = Screen.FromControl(Owner ?? (Control)this).WorkingArea;
			Location = new Point(Math.Max(area.X, Math.Min(Left, area.Right - Width)), Math.Max(area.Y, Math.Min(Top, area.Bottom - Height)));
		}
		/// <summary>
		/// Mono sizes an auto-sized form from its children without the width of docked ones and without its minimum size
		/// (a dialog shrinks to a line): the minimum size holds, as in WinForms.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (AutoSize)
			{
				width = Math.Max(width, MinimumSize.Width);
				height = Math.Max(height, MinimumSize.Height);
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new LookAndFeel.UserLookAndFeel();
		/// <summary>
		/// Only stored: its Image or Icon is not put on the form's Icon in this stub, unlike the
		/// vendor's form.
		/// </summary>
		public FormIconOptions IconOptions { get; } = new FormIconOptions();
		public int DeviceDpi => DpiInfo.ScreenDpi;
		public int LogicalToDeviceUnits(int value) => DpiInfo.Scale(value);
		public Size LogicalToDeviceUnits(Size value) => DpiInfo.Scale(value);
		public event DpiChangedEventHandler DpiChanged;
		protected virtual void OnDpiChanged(DpiChangedEventArgs e) => DpiChanged?.Invoke(this, e);
		public event EventHandler DpiChangedAfterParent;
		protected virtual void OnDpiChangedAfterParent(EventArgs e) => DpiChangedAfterParent?.Invoke(this, e);
	}

	public class XtraUserControl : UserControl
	{
		public XtraUserControl() { Appearance.Changed += (_, _) => Appearance.ApplyTo(this); }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new LookAndFeel.UserLookAndFeel();
		public int DeviceDpi => DpiInfo.ScreenDpi;
		public int LogicalToDeviceUnits(int value) => DpiInfo.Scale(value);
		public Size LogicalToDeviceUnits(Size value) => DpiInfo.Scale(value);
		public event EventHandler DpiChangedAfterParent;
		protected virtual void OnDpiChangedAfterParent(EventArgs e) => DpiChangedAfterParent?.Invoke(this, e);
	}

	public static class WindowsFormsSettings
	{
		public static DefaultBoolean AllowPixelScrolling { get; set; }
	}

	public class CheckedTreeViewControl { }
	public class RichTextEdit { }

	/// <summary>Base of the value editors: the edit value, its change events and the settings object.</summary>
	public abstract class BaseEdit : BaseControl
	{
		object editValue;
		RepositoryItem properties;
		protected BaseEdit() { SetStyle(ControlStyles.Selectable, false); }
		protected override Size DefaultSize => new Size(100, 20);
		public RepositoryItem Properties
		{
			get
			{
				if (properties == null) { properties = CreateRepositoryItem(); properties.OwnerEdit = this; properties.Changed += (_, _) => OnPropertiesChanged(); }
				return properties;
			}
		}
		protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItem();
		public event EventHandler EditValueChanged;
		public event ChangingEventHandler EditValueChanging;
		public event EventHandler Modified;
		public bool IsModified { get; set; }
		/// <summary>
		/// ErrorText and ErrorIconAlignment are only stored in this stub, so no error icon or tip
		/// appears. The vendor's editors show an error icon while ErrorText is not empty.
		/// </summary>
		public ErrorIconAlignment ErrorIconAlignment { get; set; }
		public string ErrorText { get; set; }
		public virtual object EditValue
		{
			get => editValue;
			set
			{
				if (Equals(editValue, value)) return;
				var changing = new ChangingEventArgs(editValue, value);
				EditValueChanging?.Invoke(this, changing);
				if (changing.Cancel) { ShowValue(editValue); return; }
				editValue = changing.NewValue;
				ShowValue(editValue);
				OnEditValueChanged();
			}
		}
		/// <summary>Stores a value the inner control took from the user.</summary>
		protected void TakeValue(object value)
		{
			if (Equals(editValue, value)) return;
			var changing = new ChangingEventArgs(editValue, value);
			EditValueChanging?.Invoke(this, changing);
			if (changing.Cancel) { ShowValue(editValue); return; }
			editValue = value;
			IsModified = true;
			Modified?.Invoke(this, EventArgs.Empty);
			OnEditValueChanged();
		}
		protected virtual void OnEditValueChanged() => EditValueChanged?.Invoke(this, EventArgs.Empty);
		protected virtual void ShowValue(object value) { }
		protected virtual void OnPropertiesChanged() { Properties.Appearance.ApplyTo(this); }
		public override string Text { get => editValue?.ToString() ?? ""; set => EditValue = value; }
		public virtual void SelectAll() { }
		public override void EndInit() { OnPropertiesChanged(); }
		public void Reset() { EditValue = null; }
	}

	/// <summary>A single-line text editor over a TextBox; the edit value is its text.</summary>
	public class TextEdit : BaseEdit
	{
		protected readonly TextBoxMaskBox Box;
		public TextEdit()
		{
			Box = new TextBoxMaskBox { Dock = DockStyle.Fill, BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D };
			Controls.Add(Box);
			// The text shown for a set value is no value the user typed: the value keeps its type.
			Box.TextChanged += (_, _) => { if (!showing) TakeValue(Box.Text); OnTextChanged(EventArgs.Empty); };
			Box.KeyDown += (_, e) => OnKeyDown(e);
			Box.KeyUp += (_, e) => OnKeyUp(e);
			Box.KeyPress += (_, e) => OnKeyPress(e);
			Box.Enter += (_, _) => ShowPrompt();
			Box.Leave += (_, _) => ShowPrompt();
			Box.Click += (_, e) => OnClick(e);
			Box.DoubleClick += (_, e) => OnDoubleClick(e);
			Box.MouseDown += (_, e) => OnMouseDown(e);
			Box.MouseUp += (_, e) => OnMouseUp(e);
			Box.GotFocus += (_, e) => OnGotFocus(e);
			Box.LostFocus += (_, e) => OnLostFocus(e);
			Box.Validating += (_, e) => OnValidating(e);
		}
		public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();
		public TextBoxMaskBox MaskBox => Box;
		public override object EditValue { get => base.EditValue; set => base.EditValue = value; }
		bool showing;
		protected override void ShowValue(object value) { string text = value?.ToString() ?? ""; if (Box.Text == text) return; showing = true; try { Box.Text = text; } finally { showing = false; } }
		public override string Text { get => Box.Text; set => EditValue = value; }
		public int SelectionStart { get => Box.SelectionStart; set => Box.SelectionStart = value; }
		public int SelectionLength { get => Box.SelectionLength; set => Box.SelectionLength = value; }
		public string SelectedText { get => Box.SelectedText; set => Box.SelectedText = value; }
		public override void SelectAll() => Box.SelectAll();
		public void Select(int start, int length) => Box.Select(start, length);
		public void ScrollToCaret() => Box.ScrollToCaret();
		public void DeselectAll() => Box.DeselectAll();
		public void Paste(string text) => Box.Paste(text);
		public void Cut() => Box.Cut();
		public void Copy() => Box.Copy();
		public void Paste() => Box.Paste();
		public void Undo() => Box.Undo();
		public new bool Focus() => Box.Focus();
		public override bool Focused => Box.Focused;
		/// <summary>A text box draws no transparency: a see-through colour becomes that of the first opaque control behind it.</summary>
		Color OpaqueBehind(Color color)
		{
			for (Control control = this; color.A < 255; control = control.Parent)
				color = control?.Parent?.BackColor ?? SystemColors.Window;
			return color;
		}
		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			RepositoryItemTextEdit p = Properties;
			Box.ReadOnly = p.ReadOnly;
			Box.MaxLength = p.MaxLength > 0 ? p.MaxLength : 32767;
			Box.UseSystemPasswordChar = p.UseSystemPasswordChar;
			Box.PasswordChar = p.PasswordChar;
			Box.CharacterCasing = p.CharacterCasing;
			if (p.Appearance.Options.UseTextOptions)
				Box.TextAlign = p.Appearance.TextOptions.HAlignment == HorzAlignment.Center ? HorizontalAlignment.Center : p.Appearance.TextOptions.HAlignment == HorzAlignment.Far ? HorizontalAlignment.Right : HorizontalAlignment.Left;
			if (p.Appearance.Options.UseFont) Box.Font = p.Appearance.GetFont();
			if (p.Appearance.Options.UseBackColor) Box.BackColor = OpaqueBehind(p.Appearance.BackColor);
			if (p.Appearance.Options.UseForeColor) Box.ForeColor = p.Appearance.ForeColor;
			p.ApplyMask(Box);
			ShowPrompt();
		}
		/// <summary>The null value prompt, drawn in the empty box and as its tool tip hint; WinForms has no cue text under Mono.</summary>
		void ShowPrompt() { if (Box.Prompt != Properties.NullValuePrompt) { Box.Prompt = Properties.NullValuePrompt; Box.Invalidate(); } if (!string.IsNullOrEmpty(Properties.NullValuePrompt) && string.IsNullOrEmpty(ToolTip)) ToolTip = Properties.NullValuePrompt; }
		public override Size GetPreferredSize(Size proposedSize) => new Size(Width, Box.PreferredHeight);
		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Box.Enabled = Enabled; }
	}

	/// <summary>The text box inside a text editor; while empty it shows its prompt in grey.</summary>
	public class TextBoxMaskBox : TextBox
	{
		internal string Prompt;
		/// <summary>Mono sets a multi-line box, when its handle is made or its font changes, to the height last set on it
		/// explicitly (else one line); the heights its layout sets count as explicit, so a docked box made on a page shown
		/// later keeps filling.</summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) =>
			base.SetBoundsCore(x, y, width, height, Multiline ? specified | BoundsSpecified.Height : specified);
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == 0xF && TextLength == 0 && !string.IsNullOrEmpty(Prompt))
				using (Graphics g = CreateGraphics()) TextRenderer.DrawText(g, Prompt, Font, ClientRectangle, SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.WordBreak);
		}
	}

	/// <summary>A text editor with buttons beside it.</summary>
	public class ButtonEdit : TextEdit
	{
		readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };
		public ButtonEdit()
		{
			Controls.Add(buttonPanel);
			buttonPanel.BringToFront();
			Box.BringToFront();
			Properties.Buttons.CollectionChanged += (_, _) => BuildButtons();
		}
		public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemButtonEdit();
		public event ButtonPressedEventHandler ButtonClick;
		public event ButtonPressedEventHandler ButtonPressed;
		protected virtual void BuildButtons()
		{
			buttonPanel.Controls.Clear();
			foreach (EditorButton button in Properties.Buttons)
			{
				if (!button.Visible || !Builds(button)) continue;
				EditorButton current = button;
				var control = new Button { Text = button.ShownCaption, Image = button.ImageOptions.GetImage(), Enabled = button.Enabled, Width = button.Width > 0 ? button.Width : 24, Height = 22, Margin = Padding.Empty, FlatStyle = FlatStyle.System, TabStop = false };
				control.Click += (_, _) => PressButton(current);
				buttonPanel.Controls.Add(control);
			}
			buttonPanel.Visible = buttonPanel.Controls.Count > 0;
		}
		protected virtual bool Builds(EditorButton button) => true;
		public void PerformClick(EditorButton button) => PressButton(button);
		protected virtual void PressButton(EditorButton button)
		{
			var e = new ButtonPressedEventArgs(button);
			ButtonPressed?.Invoke(this, e);
			Properties.RaiseButtonPressed(this, e);
			ButtonClick?.Invoke(this, e);
			Properties.RaiseButtonClick(this, e);
		}
		protected override void OnPropertiesChanged() { base.OnPropertiesChanged(); Box.ReadOnly |= Properties.TextEditStyle != TextEditStyles.Standard; }
		protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); BuildButtons(); }
	}

	public class MemoEdit : TextEdit
	{
		public MemoEdit()
		{
			Box.Multiline = true; Box.ScrollBars = ScrollBars.Vertical; Box.AcceptsReturn = true;
			Box.ContextMenu = null; // Mono's text box shows its own edit menu on a right-click unless its menu is taken away
			Box.MouseUp += (_, e) => { if (e.Button == MouseButtons.Right) ShowMenu(e.Location); };
		}

		/// <summary>The edit menu (undo, cut, copy, paste, delete, select all), with the items BeforeShowMenu adds; every opening
		/// shows the same menu, so items added once stay, and the edit items take the box's state of the moment.</summary>
		Utils.Menu.DXPopupMenu menu;
		Utils.Menu.DXMenuItem undo, cut, copy, paste, delete;
		void ShowMenu(Point location)
		{
			bool editable = !Box.ReadOnly, selected = Box.SelectionLength > 0;
			if (menu == null)
			{
				menu = new Utils.Menu.DXPopupMenu();
				menu.Items.Add(undo = new Utils.Menu.DXMenuItem("Undo", (_, _) => Box.Undo()));
				menu.Items.Add(cut = new Utils.Menu.DXMenuItem("Cut", (_, _) => Box.Cut()) { BeginGroup = true });
				menu.Items.Add(copy = new Utils.Menu.DXMenuItem("Copy", (_, _) => Box.Copy()));
				menu.Items.Add(paste = new Utils.Menu.DXMenuItem("Paste", (_, _) => Box.Paste()));
				menu.Items.Add(delete = new Utils.Menu.DXMenuItem("Delete", (_, _) => Box.SelectedText = ""));
				menu.Items.Add(new Utils.Menu.DXMenuItem("Select All", (_, _) => Box.SelectAll()) { BeginGroup = true });
			}
			undo.Enabled = editable && Box.CanUndo; cut.Enabled = delete.Enabled = editable && selected; copy.Enabled = selected; paste.Enabled = editable && Clipboard.ContainsText();
			var args = new BeforeShowMenuEventArgs(menu, location);
			Properties.RaiseBeforeShowMenu(this, args);
			if (!args.Cancel) menu.ShowPopup(Box, location);
		}

		public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemMemoEdit();
		protected override Size DefaultSize => new Size(100, 96);
		public string[] Lines { get => Box.Lines; set => Box.Lines = value; }
		public bool UseOptimizedRendering { get; set; }
		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			Box.WordWrap = Properties.WordWrap;
			Box.AcceptsReturn = Properties.AcceptsReturn;
			Box.AcceptsTab = Properties.AcceptsTab;
			Box.ScrollBars = Properties.ScrollBars;
		}
		public override Size GetPreferredSize(Size proposedSize) => Size;
	}

	/// <summary>A drop-down list over a ComboBox; the edit value is the selected item (or the typed text).</summary>
	public class ComboBoxEdit : ButtonEdit
	{
		protected readonly ComboBox Combo = new ComboBox { Dock = DockStyle.Fill, IntegralHeight = false };
		public ComboBoxEdit()
		{
			Box.Visible = false;
			Controls.Add(Combo);
			Combo.BringToFront();
			Combo.SelectedIndexChanged += (_, _) => { TakeValue(Combo.SelectedItem is ComboBoxItem item ? item.Value : Combo.SelectedItem); SelectedIndexChanged?.Invoke(this, EventArgs.Empty); SelectedValueChanged?.Invoke(this, EventArgs.Empty); };
			Combo.TextChanged += (_, _) => { if (Combo.DropDownStyle == ComboBoxStyle.DropDown && Combo.SelectedIndex < 0) TakeValue(Combo.Text); OnTextChanged(EventArgs.Empty); };
			Combo.DropDown += (_, _) => { QueryPopUp?.Invoke(this, new CancelEventArgs()); Popup?.Invoke(this, EventArgs.Empty); };
			Combo.DropDownClosed += (_, _) => { Closed?.Invoke(this, new ClosedEventArgs()); CloseUp?.Invoke(this, new CloseUpEventArgs(EditValue)); };
			Combo.KeyDown += (_, e) => OnKeyDown(e);
			Combo.Validating += (_, e) => OnValidating(e);
			Combo.Enter += (_, e) => OnEnter(e);
			Properties.Items.CollectionChanged += (_, _) => SyncItems();
		}
		public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemComboBox();
		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectedValueChanged;
		public event CancelEventHandler QueryPopUp;
		public event EventHandler Popup;
		public event ClosedEventHandler Closed;
		public event CloseUpEventHandler CloseUp;
		public int SelectedIndex { get => Combo.SelectedIndex; set { if (ItemsPending) SelectedItem = value >= 0 ? Properties.Items[value] : null; else Combo.SelectedIndex = value; } }
		public object SelectedItem
		{
			get => Combo.SelectedItem?.GetType() == typeof(ComboBoxItem) ? ((ComboBoxItem)Combo.SelectedItem).Value : Combo.SelectedItem;
			set
			{
				// Between the items' BeginUpdate and EndUpdate the list still shows the old items: the choice is kept as
				// the value and shown once the list follows.
				if (ItemsPending) EditValue = value is ComboBoxItem item ? item.Value : value;
				else Combo.SelectedIndex = value == null ? -1 : Properties.Items.IndexOf(Properties.Items.Contains(value) ? value : Properties.Items.GetItem(value));
			}
		}
		bool ItemsPending => Combo.Items.Count != Properties.Items.Count || Properties.Items.Updating;
		/// <summary>A list with no items that takes no typing shows its value in the read-only text box in its place.</summary>
		bool showsText;
		public override string Text { get => showsText ? Box.Text : Combo.Text ?? ""; set => EditValue = value; }
		public void ShowPopup() { Combo.DroppedDown = true; }
		public ViewInfo.ComboBoxViewInfo GetViewInfo() => new ViewInfo.ComboBoxViewInfo(Properties.Appearance);
		void SyncItems()
		{
			object value = EditValue;
			Combo.BeginUpdate();
			Combo.Items.Clear();
			for (int i = 0; i < Properties.Items.Count; i++) Combo.Items.Add(Properties.Items[i]);
			Combo.EndUpdate();
			ShowValue(value);
		}
		protected override void ShowValue(object value)
		{
			if (ItemsPending) return;
			int index = Properties.Items.IndexOf(value);
			if (index < 0) for (int i = 0; i < Properties.Items.Count; i++) if (Properties.Items[i] is ComboBoxItem item && Equals(item.Value, value)) index = i;
			showsText = Properties.Items.Count == 0 && value != null && Combo.DropDownStyle == ComboBoxStyle.DropDownList;
			Box.Visible = showsText;
			Combo.Visible = !showsText;
			if (showsText) base.ShowValue(value);
			else if (index >= 0 || Combo.DropDownStyle == ComboBoxStyle.DropDownList) { if (Combo.SelectedIndex != index) Combo.SelectedIndex = index; }
			else { Combo.SelectedIndex = -1; Combo.Text = value?.ToString() ?? ""; }
		}
		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			Combo.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
			Combo.MaxDropDownItems = Math.Max(1, Properties.DropDownRows);
			Combo.Enabled = !Properties.ReadOnly;
			if (Properties.Appearance.Options.UseFont) Combo.Font = Properties.Appearance.GetFont();
		}
		/// <summary>The list's own arrow stands for the drop-down button.</summary>
		protected override bool Builds(EditorButton button) => button.Kind != ButtonPredefines.Combo;
		public override Size GetPreferredSize(Size proposedSize) => new Size(Width, Combo.PreferredHeight);
	}

	public class ImageComboBoxEdit : ComboBoxEdit { }

	/// <summary>A list of check boxes in a drop-down; the edit value is the checked values joined by the separator.</summary>
	public class CheckedComboBoxEdit : ButtonEdit
	{
		readonly ContextMenuStrip menu = new ContextMenuStrip();
		public CheckedComboBoxEdit()
		{
			Properties.Buttons.Add(new EditorButton(ButtonPredefines.Combo));
			menu.Closing += (_, e) => { if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked) e.Cancel = true; };
		}
		public new RepositoryItemCheckedComboBoxEdit Properties => (RepositoryItemCheckedComboBoxEdit)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckedComboBoxEdit();
		protected override void PressButton(EditorButton button)
		{
			base.PressButton(button);
			if (button.Kind != ButtonPredefines.Combo) return;
			menu.Items.Clear();
			foreach (CheckedListBoxItem item in Properties.Items)
			{
				CheckedListBoxItem current = item;
				var entry = new ToolStripMenuItem(item.ToString()) { Checked = item.CheckState == CheckState.Checked, CheckOnClick = true };
				entry.CheckedChanged += (_, _) => { current.CheckState = entry.Checked ? CheckState.Checked : CheckState.Unchecked; RefreshEditValue(); };
				menu.Items.Add(entry);
			}
			menu.Show(this, new Point(0, Height));
		}
		public void RefreshEditValue()
		{
			string separator = Properties.SeparatorChar + " ";
			var checkedValues = Properties.Items.Cast<CheckedListBoxItem>().Where(i => i.CheckState == CheckState.Checked).Select(i => i.Value);
			EditValue = Properties.FlagsType != null
				? Enum.ToObject(Properties.FlagsType, checkedValues.Aggregate(0L, (bits, value) => bits | Convert.ToInt64(value)))
				: string.Join(separator, checkedValues.Select(value => value?.ToString()));
		}
		public void SetEditValue(object value)
		{
			if (Properties.FlagsType != null && value != null)
				foreach (CheckedListBoxItem item in Properties.Items)
				{
					long bits = Convert.ToInt64(item.Value), set = Convert.ToInt64(value);
					item.CheckState = bits != 0 && (set & bits) == bits || bits == 0 && set == 0 ? CheckState.Checked : CheckState.Unchecked;
				}
			EditValue = value;
		}
		public void CheckAll() { foreach (CheckedListBoxItem item in Properties.Items) item.CheckState = CheckState.Checked; RefreshEditValue(); }
	}

	/// <summary>A date editor over a DateTimePicker; the edit value is the date or null.</summary>
	public class DateEdit : ButtonEdit
	{
		readonly DateTimePicker picker = new DateTimePicker { Dock = DockStyle.Fill, ShowCheckBox = false, Format = DateTimePickerFormat.Short };
		public DateEdit()
		{
			Box.Visible = false;
			Controls.Add(picker);
			picker.BringToFront();
			picker.ValueChanged += (_, _) => TakeValue(picker.Value);
		}
		public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemDateEdit();
		public DateTime DateTime { get => EditValue is DateTime value ? value : DateTime.MinValue; set => EditValue = value; }
		/// <summary>
		/// A null value, or any other value that is not a date in the picker's range, leaves the
		/// picker on its last date. The vendor's date editor shows an empty box for null.
		/// </summary>
		protected override void ShowValue(object value) { if (value is DateTime date && date >= picker.MinDate && date <= picker.MaxDate) picker.Value = date; }
		protected override void BuildButtons() { }
		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			picker.Enabled = !Properties.ReadOnly;
			if (!string.IsNullOrEmpty(Properties.Mask.EditMask) || !string.IsNullOrEmpty(Properties.DisplayFormat.FormatString))
			{
				picker.Format = DateTimePickerFormat.Custom;
				string format = Properties.DisplayFormat.FormatString is { Length: > 0 } display ? display : Properties.Mask.EditMask;
				// A one-letter format is a standard one ("d", "g"): the picker takes only custom patterns.
				picker.CustomFormat = format.Length == 1 ? System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns(format[0])[0] : format;
			}
		}
	}

	/// <summary>A number editor over a NumericUpDown; the edit value is a decimal.</summary>
	public class SpinEdit : ButtonEdit
	{
		readonly NumericUpDown spin = new NumericUpDown { Dock = DockStyle.Fill, Maximum = decimal.MaxValue, Minimum = decimal.MinValue };
		public SpinEdit()
		{
			Box.Visible = false;
			Controls.Add(spin);
			spin.BringToFront();
			base.EditValue = 0m;
			spin.ValueChanged += (_, _) => { TakeValue(spin.Value); ValueChanged?.Invoke(this, EventArgs.Empty); };
		}
		public event EventHandler ValueChanged;
		public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemSpinEdit();
		public decimal Value { get => Convert.ToDecimal(EditValue ?? 0m); set => EditValue = value; }
		protected override void ShowValue(object value) { decimal number = Convert.ToDecimal(value ?? 0m); spin.Value = Math.Min(spin.Maximum, Math.Max(spin.Minimum, number)); }
		protected override void BuildButtons() { }
		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			RepositoryItemSpinEdit p = Properties;
			if (p.MaxValue != 0 || p.MinValue != 0) { spin.Minimum = p.MinValue; spin.Maximum = Math.Max(p.MinValue, p.MaxValue); }
			spin.DecimalPlaces = p.IsFloatValue ? 2 : 0;
			spin.Increment = p.Increment;
			spin.ReadOnly = p.ReadOnly;
		}
	}

	/// <summary>A check box (or a radio button when the style says so); the edit value is the check state's value.</summary>
	public class CheckEdit : BaseEdit
	{
		ButtonBase box;
		public CheckEdit()
		{
			CreateBox(false);
			base.EditValue = false;
		}
		void CreateBox(bool radio)
		{
			if (box != null) { Controls.Remove(box); box.Dispose(); }
			box = radio ? new RadioButton { AutoCheck = false } : new CheckBox { AutoCheck = false };
			box.Dock = DockStyle.Fill;
			box.Text = Properties.Caption ?? Text;
			box.Click += (_, _) => Toggle();
			box.GotFocus += (_, e) => OnGotFocus(e);
			box.KeyDown += (_, e) => OnKeyDown(e);
			Controls.Add(box);
		}
		public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckEdit();
		public event EventHandler CheckedChanged;
		public event EventHandler CheckStateChanged;
		public bool AutoSizeInLayoutControl { get; set; }
		public bool Checked { get => CheckState == CheckState.Checked; set => CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		public CheckState CheckState
		{
			get => EditValue is bool b ? (b ? CheckState.Checked : CheckState.Unchecked) : EditValue == null ? CheckState.Indeterminate : CheckState.Unchecked;
			set => EditValue = value == CheckState.Indeterminate ? null : value == CheckState.Checked;
		}
		void Toggle()
		{
			if (Properties.ReadOnly || !Enabled) return;
			if (Properties.CheckStyle == CheckStyles.Radio || Properties.RadioGroupIndex >= 0)
			{
				if (Checked) return;
				// A radio button, or any check edit of a radio group, is checked first and then clears the others of its group in the same parent.
				TakeValue(true);
				if (Parent != null && Properties.RadioGroupIndex >= 0)
					foreach (Control sibling in Parent.Controls)
						if (sibling is CheckEdit other && other != this && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex)
							other.Checked = false;
			}
			else if (Properties.AllowGrayed) TakeValue(CheckState == CheckState.Unchecked ? true : CheckState == CheckState.Checked ? (object)null : false);
			else TakeValue(!Checked);
			ShowValue(EditValue);
		}
		protected override void OnEditValueChanged()
		{
			ShowValue(EditValue);
			base.OnEditValueChanged();
			CheckedChanged?.Invoke(this, EventArgs.Empty);
			CheckStateChanged?.Invoke(this, EventArgs.Empty);
		}
		protected override void ShowValue(object value)
		{
			if (box is CheckBox check) check.CheckState = CheckState;
			else if (box is RadioButton radio) radio.Checked = Checked;
		}
		public override string Text { get => Properties.Caption ?? ""; set { Properties.Caption = value; box.Text = value; } }
		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			bool radio = Properties.CheckStyle == CheckStyles.Radio;
			if (radio != box is RadioButton) CreateBox(radio);
			box.Text = Properties.Caption;
			if (Properties.Appearance.Options.UseFont) box.Font = Properties.Appearance.GetFont();
			if (Properties.Appearance.Options.UseForeColor) box.ForeColor = Properties.Appearance.ForeColor;
			if (box is CheckBox check) check.CheckAlign = Properties.GlyphAlignment == HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
			ShowValue(EditValue);
		}
		// AutoWidth fits the editor to its one-line caption: the glyph, a gap and the text (an auto-sized
		// check edit in the options form's logging page); else the box's own size.
		public override Size GetPreferredSize(Size proposedSize)
		{
			var size = box.GetPreferredSize(proposedSize);
			if (Properties.AutoWidth)
				size.Width = TextRenderer.MeasureText(box.Text ?? "", box.Font).Width + box.Font.Height + 12;
			return size;
		}
		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); box.Enabled = Enabled; }
	}

	/// <summary>A link over a LinkLabel; a click raises OpenLink and, unless handled, opens the value.</summary>
	public class HyperLinkEdit : ButtonEdit
	{
		readonly LinkLabel link = new LinkLabel { Dock = DockStyle.Fill, AutoEllipsis = true };
		public HyperLinkEdit()
		{
			Box.Visible = false;
			Controls.Add(link);
			link.BringToFront();
			link.LinkClicked += (_, _) =>
			{
				var e = new OpenLinkEventArgs(EditValue);
				OpenLink?.Invoke(this, e);
				Properties.RaiseOpenLink(this, e);
				if (!e.Handled && e.EditValue != null) System.Diagnostics.Process.Start(e.EditValue.ToString());
			};
		}
		public new RepositoryItemHyperLinkEdit Properties => (RepositoryItemHyperLinkEdit)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemHyperLinkEdit();
		public event OpenLinkEventHandler OpenLink;
		protected override void ShowValue(object value) { link.Text = Properties.Caption is { Length: > 0 } caption ? caption : value?.ToString() ?? ""; }
		public override string Text { get => link.Text; set => EditValue = value; }
		protected override void BuildButtons() { }
		protected override void OnPropertiesChanged() { base.OnPropertiesChanged(); ShowValue(EditValue); if (Properties.Appearance.Options.UseFont) link.Font = Properties.Appearance.GetFont(); }
	}

	/// <summary>A picture over a PictureBox; the edit value is the image.</summary>
	public class PictureEdit : BaseEdit
	{
		readonly PictureBox picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
		public PictureEdit()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			Controls.Add(picture);
			picture.Click += (_, e) => OnClick(e);
			picture.DoubleClick += (_, e) => OnDoubleClick(e);
			picture.MouseDown += (_, e) => OnMouseDown(e);
			picture.MouseUp += (_, e) => OnMouseUp(e);
			picture.MouseMove += (_, e) => OnMouseMove(e);
			picture.Paint += (_, e) => OnPaint(e);
		}
		public new RepositoryItemPictureEdit Properties => (RepositoryItemPictureEdit)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPictureEdit();
		public Image Image { get => EditValue as Image; set => EditValue = value; }
		public SvgImage SvgImage { get => svgImage; set { svgImage = value; ShowValue(EditValue); } }
		public Size SvgImageSize { get; set; }
		public SvgImageColorizationMode SvgImageColorizationMode { get; set; }
		SvgImage svgImage;
		protected override void ShowValue(object value)
		{
			picture.Image = value as Image ?? (svgImage != null ? new SvgBitmap(svgImage).Render(SvgImageSize.IsEmpty ? Size : SvgImageSize) : value is byte[] bytes ? Image.FromStream(new System.IO.MemoryStream(bytes)) : null);
		}
		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			picture.SizeMode = Properties.SizeMode switch { PictureSizeMode.Clip => PictureBoxSizeMode.Normal, PictureSizeMode.Stretch => PictureBoxSizeMode.StretchImage, PictureSizeMode.Squeeze => PictureBoxSizeMode.Zoom, _ => PictureBoxSizeMode.Zoom };
			if (Properties.Appearance.Options.UseBackColor) picture.BackColor = Properties.Appearance.BackColor;
		}
	}

	public class ProgressBarControl : BaseEdit
	{
		protected readonly ProgressBar Bar = new ProgressBar { Dock = DockStyle.Fill };
		public ProgressBarControl() { Controls.Add(Bar); }
		/// <summary>
		/// The bar keeps WinForms' default range of 0 to 100, since nothing here sets its Minimum
		/// or Maximum from Properties. For example, a Position of 250 shows as 100. The vendor's
		/// control takes its range from its settings.
		/// </summary>
		public int Position { get => Bar.Value; set => Bar.Value = Math.Min(Bar.Maximum, Math.Max(Bar.Minimum, value)); }
	}

	public class MarqueeProgressBarControl : ProgressBarControl
	{
		public MarqueeProgressBarControl() { Bar.Style = ProgressBarStyle.Marquee; Bar.MarqueeAnimationSpeed = 30; }
		public new RepositoryItemMarqueeProgressBar Properties => (RepositoryItemMarqueeProgressBar)base.Properties;
		protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemMarqueeProgressBar();
		protected override void OnPropertiesChanged() { base.OnPropertiesChanged(); Bar.Style = Properties.Stopped ? ProgressBarStyle.Blocks : ProgressBarStyle.Marquee; }
	}

	/// <summary>Base of the list boxes: the items, the selection and its events over a WinForms list box.</summary>
	public abstract class BaseListBoxControl : BaseStyleControl
	{
		protected readonly ListBox List;
		protected BaseListBoxControl(ListBox list)
		{
			List = list;
			List.Dock = DockStyle.Fill;
			List.IntegralHeight = false;
			Controls.Add(List);
			List.SelectedIndexChanged += (_, _) => { SelectedIndexChanged?.Invoke(this, EventArgs.Empty); SelectedValueChanged?.Invoke(this, EventArgs.Empty); };
			List.DoubleClick += (_, e) => OnDoubleClick(e);
			List.Click += (_, e) => OnClick(e);
			List.MouseDown += (_, e) => OnMouseDown(e);
			List.MouseUp += (_, e) => OnMouseUp(e);
			List.MouseMove += (_, e) => OnMouseMove(e);
			List.KeyDown += (_, e) => OnKeyDown(e);
			List.Format += (_, e) => { if (e.ListItem is ListBoxItem item && item.Description != null) e.Value = item.Description; };
			List.FormattingEnabled = true;
			KeepOneItemHigh();
		}
		/// <summary>
		/// Mono's list box throws (GetItemRectangle index out of range) when an item is selected or the list is focused
		/// while it is lower than one item, as a list laid out later is at its form's load: it keeps one item's height,
		/// clipped by this control as a partly shown row is.
		/// </summary>
		void KeepOneItemHigh() => List.MinimumSize = new Size(0, List.ItemHeight + List.Height - List.ClientSize.Height);
		protected override void OnAppearanceChanged() { base.OnAppearanceChanged(); List.Font = Font; List.ForeColor = ForeColor; if (Appearance.Options.UseBackColor) List.BackColor = Appearance.BackColor; KeepOneItemHigh(); }
		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectedValueChanged;
		public ListBox.ObjectCollection Items => List.Items;
		public object DataSource { get => List.DataSource; set => List.DataSource = value; }
		public string DisplayMember { get => List.DisplayMember; set => List.DisplayMember = value; }
		public string ValueMember { get => List.ValueMember; set => List.ValueMember = value; }
		public int SelectedIndex { get => List.SelectedIndex; set => List.SelectedIndex = value; }
		public object SelectedItem { get => List.SelectedItem; set => List.SelectedItem = value; }
		public object SelectedValue { get => List.SelectedValue; set => List.SelectedValue = value; }
		public ListBox.SelectedObjectCollection SelectedItems => List.SelectedItems;
		public ListBox.SelectedIndexCollection SelectedIndices => List.SelectedIndices;
		public SelectionMode SelectionMode { get => List.SelectionMode; set => List.SelectionMode = value; }
		public int ItemHeight { get => List.ItemHeight; set { List.ItemHeight = value; KeepOneItemHigh(); } }
		public bool ItemAutoHeight { get; set; }
		public int ItemCount => List.Items.Count;
		public bool HorizontalScrollbar { get => List.HorizontalScrollbar; set => List.HorizontalScrollbar = value; }
		public bool IncrementalSearch { get; set; }
		public int TopIndex { get => List.TopIndex; set => List.TopIndex = value; }
		public object GetItem(int index) => List.Items[index];
		public object GetItemValue(int index) => List.Items[index] is ListBoxItem item ? item.Value : List.Items[index];
		public string GetItemText(int index) => List.GetItemText(List.Items[index]);
		public int IndexFromPoint(Point point) => List.IndexFromPoint(point);
		public Rectangle GetItemRectangle(int index) => List.GetItemRectangle(index);
		public void SetSelected(int index, bool value) => List.SetSelected(index, value);
		public void ClearSelection() => List.ClearSelected();
		public void SelectAll() { for (int i = 0; i < List.Items.Count; i++) List.SetSelected(i, true); }
		public void BeginUpdate() => List.BeginUpdate();
		public void EndUpdate() => List.EndUpdate();
		public new void Refresh() { List.Refresh(); base.Refresh(); }
	}

	public class ListBoxControl : BaseListBoxControl
	{
		public ListBoxControl() : base(new ListBox()) { }
	}

	/// <summary>A list of check boxes over a CheckedListBox.</summary>
	public class CheckedListBoxControl : BaseListBoxControl
	{
		CheckedListBox Checked => (CheckedListBox)List;
		public CheckedListBoxControl() : base(new UpdatableCheckedListBox { CheckOnClick = true })
		{
			Checked.ItemCheck += (_, e) =>
			{
				if (Checked.Items[e.Index] is CheckedListBoxItem item) item.CheckState = e.NewValue;
				var args = new Controls.ItemCheckEventArgs(e.Index, e.NewValue);
				// The vendor's event comes after the state changed; the WinForms one before.
				BeginInvokeIfCreated(() => ItemCheck?.Invoke(this, args));
			};
			Checked.ItemCheck += (_, e) => ItemChecking?.Invoke(this, new ItemCheckingEventArgs(e.Index, e.NewValue, e.CurrentValue));
		}
		void BeginInvokeIfCreated(Action action) { if (IsHandleCreated) BeginInvoke(action); else action(); }
		public event Controls.ItemCheckEventHandler ItemCheck;
		public event ItemCheckingEventHandler ItemChecking;
		/// <summary>The items; Add(item, isChecked) adds one checked or not.</summary>
		public new CheckedListBoxItemCollection Items => (CheckedListBoxItemCollection)Checked.Items;
		public CheckStyles CheckStyle { get; set; }
		public CheckEditImageOptions ImageOptions { get; } = new CheckEditImageOptions();
		public bool CheckOnClick { get => Checked.CheckOnClick; set => Checked.CheckOnClick = value; }
		public CheckedListBox.CheckedItemCollection CheckedItems => Checked.CheckedItems;
		public CheckedListBox.CheckedIndexCollection CheckedIndices => Checked.CheckedIndices;
		public bool GetItemChecked(int index) => Checked.GetItemChecked(index);
		public CheckState GetItemCheckState(int index) => Checked.GetItemCheckState(index);
		public void SetItemChecked(int index, bool value) => Checked.SetItemChecked(index, value);
		public void SetItemCheckState(int index, CheckState value) => Checked.SetItemCheckState(index, value);
		public void CheckAll() { for (int i = 0; i < Checked.Items.Count; i++) Checked.SetItemChecked(i, true); }
		public void UnCheckAll() { for (int i = 0; i < Checked.Items.Count; i++) Checked.SetItemChecked(i, false); }
		/// <summary>Sets each CheckedListBoxItem's own state on the list once the items are in.</summary>
		public void ApplyItemStates() { for (int i = 0; i < Checked.Items.Count; i++) if (Checked.Items[i] is CheckedListBoxItem item) Checked.SetItemCheckState(i, item.CheckState); }
		protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); ApplyItemStates(); }
	}

	/// <summary>The list under CheckedListBoxControl: its items batch the repaints of a refill.</summary>
	sealed class UpdatableCheckedListBox : CheckedListBox
	{
		protected override ListBox.ObjectCollection CreateItemCollection() => new CheckedListBoxItemCollection(this);
	}

	public class CheckedListBoxItemCollection : CheckedListBox.ObjectCollection
	{
		readonly CheckedListBox owner;
		public CheckedListBoxItemCollection(CheckedListBox owner) : base(owner) { this.owner = owner; }
		// Values are held as CheckedListBoxItem, which callers read back from Items and CheckedItems.
		public new int Add(object item) => Add(item, (item as CheckedListBoxItem)?.CheckState ?? CheckState.Unchecked);
		public new int Add(object item, bool isChecked) => Add(item, isChecked ? CheckState.Checked : CheckState.Unchecked);
		public new int Add(object item, CheckState check) => base.Add(item as CheckedListBoxItem ?? new CheckedListBoxItem(item), check);
		public void BeginUpdate() => owner.BeginUpdate();
		public void EndUpdate() => owner.EndUpdate();
	}

	public enum SplitFixedPanel { None, Panel1, Panel2 }

	public class SplitGroupPanel : Panel
	{
		internal Action<int> SetMinSize;
		int minSize;
		public int MinSize { get => minSize; set { minSize = value; SetMinSize?.Invoke(value); } }
	}

	/// <summary>Two panels with a splitter over a SplitContainer.</summary>
	public class SplitContainerControl : BaseControl
	{
		readonly SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
		public SplitContainerControl()
		{
			Controls.Add(split);
			split.Panel1.Controls.Add(Panel1);
			split.Panel2.Controls.Add(Panel2);
			Panel1.Dock = Panel2.Dock = DockStyle.Fill;
			Panel1.SetMinSize = value => split.Panel1MinSize = value;
			Panel2.SetMinSize = value => split.Panel2MinSize = value;
		}
		public SplitGroupPanel Panel1 { get; } = new SplitGroupPanel();
		public SplitGroupPanel Panel2 { get; } = new SplitGroupPanel();
		public int SplitterPosition { get => split.SplitterDistance; set { if (value > 0) try { split.SplitterDistance = value; } catch (ArgumentException) { } } }
		public SplitFixedPanel FixedPanel { get => (SplitFixedPanel)split.FixedPanel; set => split.FixedPanel = (FixedPanel)value; }
	}

	public class VScrollBar : System.Windows.Forms.VScrollBar { }
}

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>The context menu an editor is about to show; handlers add or remove its items, or cancel it.</summary>
	public class BeforeShowMenuEventArgs : CancelEventArgs
	{
		public BeforeShowMenuEventArgs(Utils.Menu.DXPopupMenu menu, Point location) { Menu = menu; Location = location; }
		public Utils.Menu.DXPopupMenu Menu { get; }
		public Point Location { get; }
	}
	public delegate void BeforeShowMenuEventHandler(object sender, BeforeShowMenuEventArgs e);

	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003, Office, Style }
	public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, SpinUp, SpinDown, SpinRight, SpinLeft, Plus, Minus, Redo, Undo, Delete, OK, Search, Clear, Separator, DropDown }
	public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
	public enum CheckStyles { Standard, Radio, Style1, Style2, Style3, Style4, Style5, Style6, Style7, Style8, Style9, Style10, Style11, Style12, Style13, Style14, Style15, Style16, UserDefined, Style }
	public enum CheckBoxStyle { Default, Custom, SvgCheckBox1, SvgRadio1, SvgToggle, SvgToggle3, SvgColorful3, SvgStar, SvgHeart, SvgThumb, SvgLock, SvgFlag }
	public enum PictureSizeMode { Clip, Stretch, Zoom, StretchHorizontal, StretchVertical, Squeeze }
	public enum FilterButtonShowMode { Default, Button, SmartTag }

	public class EditorButtonImageOptions : ImageCollectionImageOptions
	{
		public ImageLocation Location { get; set; }
	}

	/// <summary>A button of a button editor.</summary>
	public class EditorButton
	{
		public EditorButton() : this(ButtonPredefines.Ellipsis) { }
		public EditorButton(ButtonPredefines kind) { Kind = kind; }
		public EditorButton(string caption, ButtonPredefines kind) { Caption = caption; Kind = kind; }
		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, ImageLocation imageLocation, Image image, KeyShortcut shortcut, AppearanceObject appearance, string toolTip, object tag, SuperToolTip superTip, bool enableImageTransparency)
			: this(kind) { Caption = caption; Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft; ImageOptions.Location = imageLocation; ImageOptions.Image = image; Shortcut = shortcut; ToolTip = toolTip; Tag = tag; SuperTip = superTip; }
		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, EditorButtonImageOptions imageOptions, KeyShortcut shortcut, AppearanceObject appearance, AppearanceObject appearanceHovered, AppearanceObject appearancePressed, AppearanceObject appearanceDisabled, string toolTip, object tag, SuperToolTip superTip, ToolTipAnchor toolTipAnchor)
			: this(kind) { Caption = caption; Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft; if (imageOptions != null) ImageOptions = imageOptions; Shortcut = shortcut; ToolTip = toolTip; Tag = tag; SuperTip = superTip; }
		public ButtonPredefines Kind { get; set; }
		public string Caption { get; set; }
		public int Width { get; set; } = -1;
		public bool Enabled { get; set; } = true;
		/// <summary>Showing or hiding a button rebuilds its editor's buttons.</summary>
		public bool Visible { get => visible; set { if (visible == value) return; visible = value; Owner?.Changed(); } }
		bool visible = true;
		internal EditorButtonCollection Owner;
		public bool IsLeft { get; set; }
		public EditorButtonImageOptions ImageOptions { get; set; } = new EditorButtonImageOptions();
		public KeyShortcut Shortcut { get; set; }
		public string ToolTip { get; set; }
		public object Tag { get; set; }
		public SuperToolTip SuperTip { get; set; }
		public int Index { get; internal set; }
		internal string ShownCaption => Kind switch
		{
			ButtonPredefines.Glyph => Caption,
			ButtonPredefines.Ellipsis => "…",
			ButtonPredefines.Combo or ButtonPredefines.DropDown or ButtonPredefines.Down => "▾",
			ButtonPredefines.Delete or ButtonPredefines.Close or ButtonPredefines.Clear => "×",
			ButtonPredefines.Plus => "+",
			ButtonPredefines.Minus => "-",
			ButtonPredefines.Right => "›",
			ButtonPredefines.Left => "‹",
			ButtonPredefines.Search => "⌕",
			ButtonPredefines.OK => "✓",
			_ => Caption,
		};
	}

	public class EditorButtonCollection : IEnumerable<EditorButton>
	{
		readonly List<EditorButton> items = new List<EditorButton>();
		public event EventHandler CollectionChanged;
		internal void Changed() { for (int i = 0; i < items.Count; i++) { items[i].Index = i; items[i].Owner = this; } CollectionChanged?.Invoke(this, EventArgs.Empty); }
		public int Count => items.Count;
		public EditorButton this[int index] => items[index];
		public int Add(EditorButton button) { items.Add(button); Changed(); return items.Count - 1; }
		public void AddRange(EditorButton[] buttons) { items.AddRange(buttons); Changed(); }
		public void Insert(int index, EditorButton button) { items.Insert(index, button); Changed(); }
		public void Remove(EditorButton button) { items.Remove(button); Changed(); }
		public void RemoveAt(int index) { items.RemoveAt(index); Changed(); }
		public void Clear() { items.Clear(); Changed(); }
		public int IndexOf(EditorButton button) => items.IndexOf(button);
		public IEnumerator<EditorButton> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class ButtonPressedEventArgs : EventArgs
	{
		public ButtonPressedEventArgs(EditorButton button) { Button = button; }
		public EditorButton Button { get; }
	}
	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	public class ChangingEventArgs : CancelEventArgs
	{
		public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
		public object OldValue { get; }
		public object NewValue { get; set; }
	}
	public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

	public class OpenLinkEventArgs : EventArgs
	{
		public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
		public object EditValue { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);

	public class CloseUpEventArgs : EventArgs
	{
		public CloseUpEventArgs(object value) { Value = value; }
		public object Value { get; set; }
		public bool AcceptValue { get; set; } = true;
		public PopupCloseMode CloseMode { get; set; }
	}
	public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);
	public enum PopupCloseMode { Normal, Cancel, Immediate, CloseUpKey, ButtonClick }
	public class ClosedEventArgs : EventArgs { public PopupCloseMode CloseMode { get; set; } }
	public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

	public class ItemCheckEventArgs : EventArgs
	{
		public ItemCheckEventArgs(int index, CheckState state) { Index = index; State = state; }
		public int Index { get; }
		public CheckState State { get; }
	}
	public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

	public class ItemCheckingEventArgs : CancelEventArgs
	{
		public ItemCheckingEventArgs(int index, CheckState newValue, CheckState oldValue) { Index = index; NewValue = newValue; OldValue = oldValue; }
		public int Index { get; }
		public CheckState NewValue { get; set; }
		public CheckState OldValue { get; }
	}
	public delegate void ItemCheckingEventHandler(object sender, ItemCheckingEventArgs e);

	public class ListBoxItem
	{
		public ListBoxItem() { }
		public ListBoxItem(object value) { Value = value; }
		public ListBoxItem(object value, string description) { Value = value; Description = description; }
		public object Value { get; set; }
		public string Description { get; set; }
		public object Tag { get; set; }
		public override string ToString() => Description ?? Value?.ToString() ?? "";
	}

	public class CheckedListBoxItem : ListBoxItem
	{
		public CheckedListBoxItem() { }
		public CheckedListBoxItem(object value) : base(value) { }
		public CheckedListBoxItem(object value, bool isChecked) : base(value) { CheckState = isChecked ? CheckState.Checked : CheckState.Unchecked; }
		public CheckedListBoxItem(object value, string description) : base(value, description) { }
		public CheckedListBoxItem(object value, string description, CheckState checkState) : base(value, description) { CheckState = checkState; }
		public CheckedListBoxItem(object value, string description, CheckState checkState, bool enabled) : this(value, description, checkState) { Enabled = enabled; }
		public CheckState CheckState { get; set; }
		public bool Enabled { get; set; } = true;
	}

	public class ComboBoxItem
	{
		public ComboBoxItem() { }
		public ComboBoxItem(object value) { Value = value; }
		public object Value { get; set; }
		public override string ToString() => Value?.ToString() ?? "";
	}

	public class ImageComboBoxItem : ComboBoxItem
	{
		public ImageComboBoxItem() { }
		public ImageComboBoxItem(string description, object value) : base(value) { Description = description; }
		public ImageComboBoxItem(string description, object value, int imageIndex) : this(description, value) { ImageIndex = imageIndex; }
		public string Description { get; set; }
		public int ImageIndex { get; set; } = -1;
		public override string ToString() => Description ?? base.ToString();
	}

	/// <summary>The items of a combo box; raises CollectionChanged so the editor refills its list.</summary>
	/// <summary>The items of a checked combo box: each a value with its check state.</summary>
	public class CheckedComboBoxItemCollection : ComboBoxItemCollection
	{
		public int Add(object value, CheckState checkState) => Add(new CheckedListBoxItem(value) { CheckState = checkState });
	}

	public class ComboBoxItemCollection : IList
	{
		readonly List<object> items = new List<object>();
		int updates;
		public event EventHandler CollectionChanged;
		void Changed() { if (updates == 0) CollectionChanged?.Invoke(this, EventArgs.Empty); }
		public void BeginUpdate() => updates++;
		public void EndUpdate() { if (--updates <= 0) { updates = 0; Changed(); } }
		internal bool Updating => updates > 0;
		public int Count => items.Count;
		public object this[int index] { get => items[index]; set { items[index] = value; Changed(); } }
		public int Add(object item) { items.Add(item); Changed(); return items.Count - 1; }
		public void AddRange(object[] range) { items.AddRange(range); Changed(); }
		public void AddRange(ICollection range) { items.AddRange(range.Cast<object>()); Changed(); }
		public void Insert(int index, object item) { items.Insert(index, item); Changed(); }
		public void Remove(object item) { items.Remove(item); Changed(); }
		public void RemoveAt(int index) { items.RemoveAt(index); Changed(); }
		public void Clear() { items.Clear(); Changed(); }
		public bool Contains(object item) => items.Contains(item);
		public int IndexOf(object item) => items.IndexOf(item);
		public object GetItem(int index) => items[index];
		/// <summary>The item whose value equals <paramref name="value"/> (as an image combo box finds its item), or null.</summary>
		public object GetItem(object value) => items.OfType<ComboBoxItem>().FirstOrDefault(item => Equals(item.Value, value));
		public bool IsReadOnly => false;
		public bool IsFixedSize => false;
		public bool IsSynchronized => false;
		public object SyncRoot => items;
		public void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
		// A plain ComboBoxItem is enumerated as its value, as the callers that add them read them back.
		public IEnumerator GetEnumerator() => items.Select(item => item?.GetType() == typeof(ComboBoxItem) ? ((ComboBoxItem)item).Value : item).GetEnumerator();
	}
}

namespace DevExpress.XtraEditors.Mask
{
	public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom, DateOnly, TimeOnly, TimeSpan }
	public enum AutoCompleteType { Default, None, Strong, Optimistic }

	public class MaskProperties
	{
		public MaskType MaskType { get; set; }
		public string EditMask { get; set; } = "";
		public AutoCompleteType AutoComplete { get; set; }
		public bool BeepOnError { get; set; }
		public bool IgnoreMaskBlank { get; set; } = true;
		public char PlaceHolder { get; set; } = '_';
		public bool SaveLiteral { get; set; } = true;
		public bool ShowPlaceHolders { get; set; } = true;
		public bool UseMaskAsDisplayFormat { get; set; }
	}
}

namespace DevExpress.XtraEditors.Container
{
	/// <summary>A control that hosts in-place editors: it keeps their settings objects.</summary>
	public class EditorContainer : BaseControl
	{
		public Repository.RepositoryItemCollection RepositoryItems { get; } = new Repository.RepositoryItemCollection();
	}
}

namespace DevExpress.XtraEditors.ViewInfo
{
	public class ComboBoxViewInfo
	{
		internal ComboBoxViewInfo(Utils.AppearanceObject appearance) { Appearance = appearance; }
		public Utils.AppearanceObject Appearance { get; }
	}
}
