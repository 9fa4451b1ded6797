/*
 * A startup dialog offering four actions: open the standard example project, open an existing
 * project, create a new project, or read the manual. The three project buttons call delegates
 * passed to Initialize, and the dialog closes with OK only when the delegate returns true; Escape
 * closes it with Cancel. ApplyWelcomeLayoutMetrics sizes the header and the button column from the
 * font, DPI and screen working area. It runs on load and again after font or DPI changes, and
 * enables scrolling of the button panel only when the content would not fit.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.AppVersion;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckedListBoxControl;
using ExtendedControlsLibrary.Skinning.CustomCheckedListBoxControl.Base;
using ExtendedControlsLibrary.Skinning.CustomComboBox;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomGroupControl;
using ExtendedControlsLibrary.Skinning.CustomGroupControlWithFilter;
using ExtendedControlsLibrary.Skinning.CustomImageManager;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit.Base;
using ExtendedControlsLibrary.Skinning.CustomListBoxControl;
using ExtendedControlsLibrary.Skinning.CustomListBoxControl.Base;
using ExtendedControlsLibrary.Skinning.CustomListView;
using ExtendedControlsLibrary.Skinning.CustomSearchControl;
using ExtendedControlsLibrary.Skinning.CustomSearchControl.Base;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;

namespace SybeNix.Main.Main.Startup
{
	public partial class WelcomeForm : ExtendedFormBase
	{
		/// <summary>
		/// Receives the dialog as owner and returns true when the action succeeded, which tells the
		/// dialog to close with OK.
		/// </summary>
		public delegate bool HighLevelMethod(IWin32Window owner);

		/// <summary>
		/// These three fields stay null until Initialize runs, so Initialize must be called before
		/// any project button can be clicked.
		/// </summary>
		private HighLevelMethod? _createProject;
		private HighLevelMethod? _loadProject;
		private HighLevelMethod? _loadStandardProject;
		/// <summary>
		/// Created by the layout pass only when the form font is scaled up; the form owns it and
		/// disposes it on replacement and on Disposed.
		/// </summary>
		private Font? _scaledHeaderFont;

		public WelcomeForm()
			: base()
		{
			this.InitializeComponent();
			this.BackgroundImageLayout = ImageLayout.None;
			this.ActiveControl = this.buttonOpenExistingProject;

			if (!DesignModeHelper.IsDesignMode)
			{
				// Runs only outside the designer and fills the {Major} placeholder with the major
				// version number.
				this.labelControl1.Text = this.labelControl1.Text.Replace("{Major}", AppVersionInfo.VersionMajor.ToString());
				this.Text = this.Text.Replace("{Major}", AppVersionInfo.VersionMajor.ToString());
			}

			// Each foreach iteration has its own button variable, so each handler scrolls its own
			// button into view when it gains focus, e.g. while tabbing through a scrolled panel.
			foreach (var button in new[] { this.buttonOpenStandardExampleProject, this.buttonOpenExistingProject, this.buttonCreateNewProject, this.buttonReadOnlineManual })
				button.Enter += (_, _) => this.ScrollWelcomeActionIntoView(button);

			this.Disposed += (_, _) =>
			{
				_scaledHeaderFont?.Dispose();
				_scaledHeaderFont = null;
			};
		}

		private void ScrollWelcomeActionIntoView(Control button)
		{
			// Does nothing unless the layout pass turned scrolling on.
			if (this.formBottomPanel1 is not { AutoScroll: true })
				return;

			// The first button pins the panel to the top and the last to the bottom; any other
			// button scrolls only as far as ScrollControlIntoView needs.
			if (ReferenceEquals(button, this.buttonOpenStandardExampleProject))
				this.formBottomPanel1.AutoScrollPosition = Point.Empty;
			else if (ReferenceEquals(button, this.buttonReadOnlineManual))
				this.formBottomPanel1.AutoScrollPosition = new Point(0, this.formBottomPanel1.AutoScrollMinSize.Height);
			else
				this.formBottomPanel1.ScrollControlIntoView(button);
		}

		private void buttonOpenStandardExampleProject_Click(object sender, EventArgs e)
		{
			// If the delegate returns false, the dialog stays open so the user can pick another
			// action.
			if (this._loadStandardProject!(this))
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void buttonOpenExistingProject_Click(object sender, EventArgs e)
		{
			if (this._loadProject!(this))
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void buttonCreateNewProject_Click(object sender, EventArgs e)
		{
			if (this._createProject!(this))
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Virtual so a derived form can replace how the manual is shown.
		/// </summary>
		protected virtual void OpenOnlineManual()
		{
			MainHost.Current.ShowPdfManual();
		}

		private void buttonReadOnlineManual_Click(object sender, EventArgs e)
		{
			this.OpenOnlineManual();
		}

		public void Initialize(HighLevelMethod loadProject, HighLevelMethod createProject, HighLevelMethod loadStandardProject)
		{
			this._loadProject = loadProject;
			this._createProject = createProject;
			this._loadStandardProject = loadStandardProject;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape is handled before the base class, so it always cancels and closes the dialog.
			if (keyData == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
				this.Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		protected override void OnDpiChanged(DpiChangedEventArgs e)
		{
			base.OnDpiChanged(e);
			// Once the handle exists, layout is queued with BeginInvoke and runs after the current
			// DPI message has been processed; before that, it runs at once.
			if (this.IsHandleCreated)
				this.BeginInvoke(this.ApplyWelcomeLayoutMetrics);
			else
				this.ApplyWelcomeLayoutMetrics();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// The panel can still be null if the font changes before InitializeComponent has
			// created the controls.
			if (this.panelControl2 is not null)
				this.ApplyWelcomeLayoutMetrics();
		}

		protected virtual Size GetWelcomeWorkingArea()
		{
			return Screen.FromControl(this).WorkingArea.Size;
		}

		/// <summary>
		/// Sets fonts, padding and sizes for the header panel and the button column, then fixes the
		/// form size. Any field left null ends the call early.
		/// </summary>
		public void ApplyWelcomeLayoutMetrics()
		{
			if (this.panelControl2 is null || this.formBottomPanel1 is null || this.footerTablePanel is null)
				return;

			this.panelControl2.AutoSize = this.formBottomPanel1.AutoSize = this.footerTablePanel.AutoSize = false;
			this.panelControl2.Dock = DockStyle.Top;
			this.formBottomPanel1.Dock = DockStyle.Fill;
			// Docking follows z-order, so bringing the Fill panel to the front makes it take only
			// the space left below the Top header.
			this.formBottomPanel1.BringToFront();

			var buttons = new[] { this.buttonOpenStandardExampleProject, this.buttonOpenExistingProject, this.buttonCreateNewProject, this.buttonReadOnlineManual };
			// Ratio of the form font to 10 pt, never below 1. A 12 pt form font gives 1.2, which
			// scales the header font by 1.2; at 10 pt or smaller, the skin fonts are used.
			var fontRatio = Math.Max(1f, this.Font.SizeInPoints / 10f);

			var oldHeaderFont = _scaledHeaderFont;
			_scaledHeaderFont = fontRatio > 1.05f
				? new Font(GarravioSkinHelper.LargeFontBold.FontFamily, GarravioSkinHelper.LargeFontBold.SizeInPoints * fontRatio, FontStyle.Bold, GraphicsUnit.Point)
				: null;
			this.labelControl1.Appearance.Font = _scaledHeaderFont ?? GarravioSkinHelper.LargeFontBold;
			// The old font is disposed only after the label has switched to the new one.
			oldHeaderFont?.Dispose();

			var bodyFont = fontRatio > 1.05f ? this.Font : GarravioSkinHelper.StandardFont;
			this.labelControl2.Appearance.Font = bodyFont;
			foreach (var button in buttons)
				button.Appearance.Font = bodyFont;

			// Logical values are scaled to device pixels; at 192 DPI, 21 becomes 42.
			this.panelControl2.Padding = new Padding(LogicalToDeviceUnits(21), LogicalToDeviceUnits(21), LogicalToDeviceUnits(21), LogicalToDeviceUnits(23));
			this.labelControl1.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(6));
			this.labelControl2.Margin = Padding.Empty;

			this.formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(15), LogicalToDeviceUnits(15), LogicalToDeviceUnits(15), LogicalToDeviceUnits(16));
			this.footerTablePanel.Padding = Padding.Empty;
			this.footerTablePanel.Margin = Padding.Empty;
			var buttonSpacing = LogicalToDeviceUnits(18);
			// Every button except the last gets bottom spacing.
			for (var buttonIndex = 0; buttonIndex < buttons.Length; buttonIndex++)
				buttons[buttonIndex].Margin = new Padding(0, 0, 0, buttonIndex < buttons.Length - 1 ? buttonSpacing : 0);

			var workingArea = this.GetWelcomeWorkingArea();
			var nonClientSize = this.Size - this.ClientSize;
			// The client area is capped at the working area minus the border and title sizes, and
			// is never below 1.
			var maxInitialClientWidth = Math.Max(1, workingArea.Width - nonClientSize.Width);
			var maxInitialClientHeight = Math.Max(1, workingArea.Height - nonClientSize.Height);
			// The widest single-line button text plus 38 logical pixels, at least 374. At 96 DPI,
			// a 300-pixel text gives 338, so 374 is used; adding 30 of footer padding gives a
			// 404-pixel client width.
			var measuredButtonWidth = Math.Max(
				LogicalToDeviceUnits(374),
				buttons.Max(b => TextRenderer.MeasureText(b.Text, b.Appearance.GetFont(), Size.Empty, TextFormatFlags.SingleLine).Width + LogicalToDeviceUnits(38)));
			var desiredClientWidth = Math.Min(maxInitialClientWidth, measuredButtonWidth + this.formBottomPanel1.Padding.Horizontal);
			var tentativeContentWidth = Math.Max(1, desiredClientWidth - this.panelControl2.Padding.Horizontal);

			// Earlier minimums are cleared so the preferred heights reflect text wrapped at the
			// tentative width.
			this.labelControl1.MinimumSize = this.labelControl2.MinimumSize = Size.Empty;
			this.labelControl1.MinimumSize = new Size(0, this.labelControl1.GetPreferredSize(new Size(tentativeContentWidth, 0)).Height);
			this.labelControl2.MinimumSize = new Size(0, this.labelControl2.GetPreferredSize(new Size(tentativeContentWidth, 0)).Height);
			this.panelControl2.Width = desiredClientWidth;
			this.panelControl2.PerformLayout();
			// Padding (21+23), the title height, its 6-pixel margin and the body text height, at
			// least 91 logical pixels.
			var panelHeight = Math.Max(LogicalToDeviceUnits(91), this.panelControl2.Padding.Vertical + this.labelControl1.MinimumSize.Height + this.labelControl1.Margin.Vertical + this.labelControl2.MinimumSize.Height);
			this.panelControl2.Height = panelHeight;

			foreach (var button in buttons)
				button.MinimumSize = Size.Empty;
			var tentativeButtonWidth = Math.Max(1, desiredClientWidth - this.formBottomPanel1.Padding.Horizontal);
			// The largest of the preferred height, the font line height plus 18, and 56 logical
			// pixels.
			var buttonHeight = Math.Max(LogicalToDeviceUnits(56), buttons.Max(b => Math.Max(
				b.GetPreferredSize(new Size(tentativeButtonWidth, 0)).Height,
				(int)Math.Ceiling(b.Appearance.GetFont().GetHeight(DeviceDpi)) + LogicalToDeviceUnits(18))));
			// At 96 DPI, four 56-pixel buttons with three 18-pixel gaps give 224+54=278; adding
			// padding 31 makes the footer 309.
			var buttonColumnHeight = buttons.Length * buttonHeight + (buttons.Length - 1) * buttonSpacing;
			var desiredFooterHeight = this.formBottomPanel1.Padding.Vertical + buttonColumnHeight;

			// When scrolling is needed, the client widens by the scrollbar width so the buttons
			// keep their measured width, unless the screen cap prevents it.
			var needsScroll = panelHeight + desiredFooterHeight > maxInitialClientHeight;
			if (needsScroll)
				desiredClientWidth = Math.Min(maxInitialClientWidth, measuredButtonWidth + this.formBottomPanel1.Padding.Horizontal + SystemInformation.VerticalScrollBarWidth);
			var buttonWidth = Math.Max(1, desiredClientWidth - this.formBottomPanel1.Padding.Horizontal - (needsScroll ? SystemInformation.VerticalScrollBarWidth : 0));
			foreach (var button in buttons)
				button.MinimumSize = new Size(buttonWidth, buttonHeight);

			this.footerTablePanel.Width = buttonWidth;
			this.footerTablePanel.Height = buttonColumnHeight;
			this.footerTablePanel.PerformLayout();

			if (!needsScroll)
			{
				// Without scrolling, the position and extent are reset and both scrollbars hidden.
				this.formBottomPanel1.AutoScrollPosition = Point.Empty;
				this.formBottomPanel1.AutoScrollMinSize = Size.Empty;
				this.formBottomPanel1.AutoScroll = false;
				this.formBottomPanel1.VerticalScroll.Visible = false;
				this.formBottomPanel1.HorizontalScroll.Visible = false;
			}
			else
			{
				this.formBottomPanel1.AutoScroll = true;
				// Width 0 keeps scrolling vertical only.
				this.formBottomPanel1.AutoScrollMinSize = new Size(0, desiredFooterHeight);
			}

			// Derive the client area from content and available screen space.
			this.MaximumSize = this.MinimumSize = Size.Empty;
			// The size limits are cleared first so the new client size is not clamped by the old
			// ones. Height is capped at the screen.
			this.ClientSize = new Size(desiredClientWidth, Math.Min(maxInitialClientHeight, panelHeight + desiredFooterHeight));
			// Locking minimum and maximum to the result makes the form non-resizable.
			this.MaximumSize = this.MinimumSize = this.Size;
			this.PerformLayout();
			// Relayout can change the scroll extent, so the focused button is scrolled back into
			// view.
			if (this.ActiveControl is not null && buttons.Contains(this.ActiveControl))
				this.ScrollWelcomeActionIntoView(this.ActiveControl);
		}

		private void WelcomeForm_Load(object sender, EventArgs e)
		{
			// Layout runs before CenterToParent so centering uses the final size.
			this.ApplyWelcomeLayoutMetrics();
			this.CenterToParent();

			this.InitiallyFillLists();
			this.FillItemToControls();
			this.UpdateUI();
			// Focus returns to the open-existing button after the lists and controls are filled.
			this.ActiveControl = this.buttonOpenExistingProject;
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer's components container, then the base form.
			if (disposing && (components is not null))
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
