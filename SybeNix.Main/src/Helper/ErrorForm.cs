/*
 * Shows an exception's text in a fixed dialog with a stop icon, a close button and a drop-down
 * menu offering trace details, sending log files and quitting. The constructor fills the label
 * from the exception. Text, font and DPI changes post a resize that sets the width from the
 * longest line within screen and DPI caps, sets the height from the wrapped label, and turns on
 * overflow when the text does not fit. A static, lock-guarded counter is raised in Load and
 * lowered in FormClosing, so it tracks how many error forms are open. Ctrl+C copies the trace
 * message and Ctrl+Q quits, whichever control has focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.Main.Helper.Base;
using ExtendedControlsLibrary.General.HighDpiHelper;
using SybeNix.Main.Logging;
using SybeNix.Main.Tools.Splash;
using VelbeLio;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Main.Helper
{
    // The program's own SybeNix.Main.Clipboard namespace would hide the WinForms clipboard here.
    using Clipboard = System.Windows.Forms.Clipboard;

    public class ErrorForm
        : ExtendedFormBase
    {
        /// <summary>
        /// Used for the clipboard copy, the details window and the log sending, and passed to them
        /// as is, including when it is null.
        /// </summary>
        private readonly Exception _exception;


        /// <summary>
        /// True while a posted adjustSize is pending. It is set by queueAdjustSize and cleared by
        /// the posted action, both on the UI thread.
        /// </summary>
        private bool _adjustQueued;
        /// <summary>
        /// InitializeErrorFooter must follow InitializeComponent because it reshapes controls the
        /// designer creates. The TextChanged handler is attached before Text is set, but
        /// queueAdjustSize does nothing while no handle exists, so this assignment queues no
        /// resize; Load does the first sizing.
        /// </summary>
        public ErrorForm(Exception e)
        {
            this.InitializeComponent();
            this.InitializeErrorFooter();
            this.textControl.TextChanged += (_, _) => this.queueAdjustSize();
            if (!DesignModeHelper.IsDesignMode)
            {
                // A null exception gives empty text, and _exception stays null.
                this.textControl.Text = e?.GetTextWithReplacedDataValues().Trim() ?? string.Empty;
                this.center();
                this.ShowInTaskbar = true;
                this._exception = e;
            }
        }

        protected override bool WantSetGlobalIcon => false;

        private static readonly System.Threading.Lock TypeLock = new();
        /// <summary>
        /// Static, so it is shared by every ErrorForm instance; each get and set of
        /// ErrorFormShowingCount takes TypeLock.
        /// </summary>
        private static int _showingCount;
        private static int ErrorFormShowingCount
        {
            get
            {
                using (TypeLock.EnterScope())
                {
                    return _showingCount;
                }
            }
            set
            {
                using (TypeLock.EnterScope())
                {
                    _showingCount = value;
                }
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Handled here so Ctrl+C and Ctrl+Q work whichever control has focus; returning true
            // stops further processing.
            if (keyData == (Keys.Control | Keys.C))
            {
                this.copyToClipboard();
                return true;
            }
            if (keyData == (Keys.Control | Keys.Q))
            {
                ImmediateQuitter.DoQuit(this);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// The wait cursor is shown while the trace message is built and set on the clipboard, and
        /// is removed when the using block disposes it.
        /// </summary>
        private void copyToClipboard()
        {
            using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(this, Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursorOption.ShowWaitCursor))
            {
                Clipboard.SetText(Logger.MakeTraceMessage(this._exception));
            }
        }
        public override string Text
        {
            get => base.Text;
            // Strips every ampersand from the caption, so "A&B" is shown as "AB".
            set => base.Text = value.Replace("&", string.Empty);
        }
        /// <summary>
        /// Walks up the ParentForm chain to the first form that has a handle and is visible. It
        /// returns null when there is none.
        /// </summary>
        private static IWin32Window checkForm(Form form)
        {
            if (form == null)
            {
                return null;
            }

            // Recursion stops at the first visible form with a handle, or returns null once
            // ParentForm runs out at the top of the chain.
            if (form is { IsHandleCreated: true, Visible: true })
            {
                return form;
            }

            return checkForm(form.ParentForm);
        }

        private void ErrorForm_Shown(object sender, EventArgs e)
        {
        }

        private void ErrorForm_Load(object sender, EventArgs e)
        {
            // Hides any splash screen before the dialog is sized and shown.
            SplashScreenController.HideSplashScreen();
            // Incremented here and decremented in FormClosing, so it counts the error forms
            // currently open.
            ErrorFormShowingCount++;
            this.adjustSize();
            // Focuses the close button so Enter closes the dialog at once.
            this.ActiveControl = this.button1;
            // Centers again after adjustSize so the final size is used.
            this.center();
        }

        /// <summary>Centers on the parent form, or on the screen when no form is active.</summary>
        private void center()
        {
            if (checkForm(Form.ActiveForm) == null)
            {
                base.CenterToScreen();
            }
            else
            {
                base.CenterToParent();
            }
        }

        private void ErrorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ErrorFormShowingCount--;
            // button1 is both AcceptButton and CancelButton with DialogResult OK, so closing with
            // Enter or Esc also triggers the full collection.
            if (this.DialogResult == DialogResult.OK)
            {
                GCHelper.FullCollect(true);
            }
        }

        /// <summary>
        /// Builds the trace message for the stored exception and shows it in a modal TextBoxForm
        /// owned by this form, passing the menu item's caption along. The using block disposes the
        /// window once it closes.
        /// </summary>
        private void barButtonItem1_ItemClick(object sender, ItemClickEventArgs e)
        {
            var str = Logger.MakeTraceMessage(this._exception);
            using (var frm = new TextBoxForm())
            {
                frm.Initialize(true, str, this.barButtonItem1.Caption);
                frm.ShowDialog(this.FindForm());
            }
        }
        private void barButtonItem2_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Hands the stored exception, possibly null, to the log sender.
            LogFileManager.SendLogFilesToElteVan(this._exception);
        }
        private void buttonQuit_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Does the same as Ctrl+Q in ProcessDialogKey.
            ImmediateQuitter.DoQuit(this);
        }

        private void popupMenu1_BeforePopup(object sender, CancelEventArgs e)
        {
            bool useSuperKey;
            var modifierKeys = ModifierKeys;
            // The Ctrl+Q hint shows only when exactly Shift or exactly Control is held as the menu
            // opens; Shift+Control together does not match.
            if (modifierKeys is Keys.Shift or Keys.Control)
            {
                useSuperKey = true;
            }
            else
            {
                useSuperKey = false;
            }
            // The hint text comes from resources; in every other case it is cleared so no shortcut
            // is shown.
            this.buttonQuit.ShortcutKeyDisplayString = useSuperKey ? SybeNix.Main.Properties.Resources.CtrlQ : string.Empty;
        }

        /// <summary>
        /// The popup menu and bar manager were created with this.components as their container, so
        /// disposing it disposes them too.
        /// </summary>
        protected override  void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(ErrorForm));
            this.button1 = new MySimpleButton();
            this.panelControl1 = new TablePanel();
            this.textControl = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.iconPictureBox = new DevExpress.XtraEditors.PictureEdit();
            this.button3 = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            this.popupMenu1 = new PopupMenu(this.components);
            this.barButtonItem1 = new BarButtonItem();
            this.barButtonItem2 = new BarButtonItem();
            this.buttonQuit = new BarButtonItem();
            this.barManager1 = new BarManager(this.components);
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.barSubItem1 = new BarSubItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((ISupportInitialize)this.panelControl1).BeginInit();
            this.panelControl1.SuspendLayout();
            ((ISupportInitialize)(this.iconPictureBox.Properties)).BeginInit();
            ((ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((ISupportInitialize)(this.barManager1)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.contentScrollPanel = new Panel();
            this.footerTablePanel = new TablePanel();
            ((ISupportInitialize)this.footerTablePanel).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Appearance.Font = (System.Drawing.Font)resources.GetObject("button1.Appearance.Font");
            this.button1.Appearance.FontSizeDelta = (int)resources.GetObject("button1.Appearance.FontSizeDelta");
            this.button1.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("button1.Appearance.FontStyleDelta");
            this.button1.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("button1.Appearance.GradientMode");
            this.button1.Appearance.Image = (Image)resources.GetObject("button1.Appearance.Image");
            this.button1.Appearance.Options.UseFont = true;
            this.button1.DialogResult = DialogResult.OK;
            this.button1.ImageOptions.ImageIndex = (int)resources.GetObject("button1.ImageOptions.ImageIndex");
            this.button1.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("button1.ImageOptions.SvgImage");
            this.button1.Name = "button1";
            this.button1.WantDrawFocusRectangle = true;
            // 
            // panelControl1
            // 
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.Appearance.BackColor = (Color)resources.GetObject("panelControl1.Appearance.BackColor");
            this.panelControl1.Appearance.FontSizeDelta = (int)resources.GetObject("panelControl1.Appearance.FontSizeDelta");
            this.panelControl1.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("panelControl1.Appearance.FontStyleDelta");
            this.panelControl1.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("panelControl1.Appearance.GradientMode");
            this.panelControl1.Appearance.Image = (Image)resources.GetObject("panelControl1.Appearance.Image");
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.Controls.Add(this.textControl);
            this.panelControl1.Controls.Add(this.iconPictureBox);
            this.panelControl1.Name = "panelControl1";
            // 
            // textControl
            // 
            resources.ApplyResources(this.textControl, "textControl");
            this.textControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("textControl.Appearance.Font");
            this.textControl.Appearance.FontSizeDelta = (int)resources.GetObject("textControl.Appearance.FontSizeDelta");
            this.textControl.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("textControl.Appearance.FontStyleDelta");
            this.textControl.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("textControl.Appearance.GradientMode");
            this.textControl.Appearance.Image = (Image)resources.GetObject("textControl.Appearance.Image");
            this.textControl.Appearance.Options.UseFont = true;
            this.textControl.Appearance.Options.UseTextOptions = true;
            this.textControl.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            this.textControl.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            this.textControl.Name = "textControl";
            // 
            // iconPictureBox
            // 
            resources.ApplyResources(this.iconPictureBox, "iconPictureBox");
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.TabStop = false;
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.AllowFocus = false;
            this.button3.Appearance.BackColor = (Color)resources.GetObject("button3.Appearance.BackColor");
            this.button3.Appearance.BackColor2 = (Color)resources.GetObject("button3.Appearance.BackColor2");
            this.button3.Appearance.BorderColor = (Color)resources.GetObject("button3.Appearance.BorderColor");
            this.button3.Appearance.Font = (Font)resources.GetObject("button3.Appearance.Font");
            this.button3.Appearance.FontSizeDelta = (int)resources.GetObject("button3.Appearance.FontSizeDelta");
            this.button3.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("button3.Appearance.FontStyleDelta");
            this.button3.Appearance.ForeColor = (Color)resources.GetObject("button3.Appearance.ForeColor");
            this.button3.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("button3.Appearance.GradientMode");
            this.button3.Appearance.Image = (Image)resources.GetObject("button3.Appearance.Image");
            this.button3.Appearance.Options.UseBackColor = true;
            this.button3.Appearance.Options.UseBorderColor = true;
            this.button3.Appearance.Options.UseFont = true;
            this.button3.Appearance.Options.UseForeColor = false;
            this.button3.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.button3.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            this.button3.DropDownControl = this.popupMenu1;
            this.button3.ImageOptions.Image = null;
            this.button3.ImageOptions.ImageIndex = (int)resources.GetObject("button3.ImageOptions.ImageIndex");
            this.button3.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.button3.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("button3.ImageOptions.SvgImage");
            this.button3.Name = "button3";
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(
                new[]
                    {
                        new LinkPersistInfo(this.barButtonItem1),
                        new LinkPersistInfo(this.barButtonItem2, true),
                        new LinkPersistInfo(this.buttonQuit)
                    });
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.MenuAppearance.HeaderItemAppearance.FontSizeDelta = (int)resources.GetObject("popupMenu1.MenuAppearance.HeaderItemAppearance.FontSizeDelta");
            this.popupMenu1.MenuAppearance.HeaderItemAppearance.FontStyleDelta = (FontStyle)resources.GetObject("popupMenu1.MenuAppearance.HeaderItemAppearance.FontStyleDelta");
            this.popupMenu1.MenuAppearance.HeaderItemAppearance.GradientMode = (LinearGradientMode)resources.GetObject("popupMenu1.MenuAppearance.HeaderItemAppearance.GradientMode");
            this.popupMenu1.MenuAppearance.HeaderItemAppearance.Image = (Image)resources.GetObject("popupMenu1.MenuAppearance.HeaderItemAppearance.Image");
            this.popupMenu1.Name = "popupMenu1";
            this.popupMenu1.BeforePopup += this.popupMenu1_BeforePopup;
            // 
            // barButtonItem1
            // 
            resources.ApplyResources(this.barButtonItem1, "barButtonItem1");
            this.barButtonItem1.Id = 0;
            this.barButtonItem1.ImageOptions.ImageIndex = (int)resources.GetObject("barButtonItem1.ImageOptions.ImageIndex");
            this.barButtonItem1.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonItem1.ImageOptions.SvgImage");
            this.barButtonItem1.Name = "barButtonItem1";
            this.barButtonItem1.ItemClick += this.barButtonItem1_ItemClick;
            // 
            // barButtonItem2
            // 
            resources.ApplyResources(this.barButtonItem2, "barButtonItem2");
            this.barButtonItem2.Id = 2;
            this.barButtonItem2.ImageOptions.ImageIndex = (int)resources.GetObject("barButtonItem2.ImageOptions.ImageIndex");
            this.barButtonItem2.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonItem2.ImageOptions.SvgImage");
            this.barButtonItem2.Name = "barButtonItem2";
            this.barButtonItem2.ItemClick += this.barButtonItem2_ItemClick;
            // 
            // buttonQuit
            // 
            resources.ApplyResources(this.buttonQuit, "buttonQuit");
            this.buttonQuit.Id = 3;
            this.buttonQuit.ImageOptions.ImageIndex = (int)resources.GetObject("buttonQuit.ImageOptions.ImageIndex");
            this.buttonQuit.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonQuit.ImageOptions.SvgImage");
            this.buttonQuit.Name = "buttonQuit";
            this.buttonQuit.ItemClick += this.buttonQuit_ItemClick;
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(
                new BarItem[]
                    {
                        this.barButtonItem1,
                        this.barSubItem1,
                        this.barButtonItem2,
                        this.buttonQuit
                    });
            this.barManager1.MaxItemId = 4;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlTop.Appearance.FontSizeDelta");
            this.barDockControlTop.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlTop.Appearance.FontStyleDelta");
            this.barDockControlTop.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode");
            this.barDockControlTop.Appearance.Image = (Image)resources.GetObject("barDockControlTop.Appearance.Image");
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Manager = this.barManager1;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
            this.barDockControlBottom.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
            this.barDockControlBottom.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode");
            this.barDockControlBottom.Appearance.Image = (Image)resources.GetObject("barDockControlBottom.Appearance.Image");
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Manager = this.barManager1;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
            this.barDockControlLeft.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
            this.barDockControlLeft.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode");
            this.barDockControlLeft.Appearance.Image = (Image)resources.GetObject("barDockControlLeft.Appearance.Image");
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Manager = this.barManager1;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
            this.barDockControlRight.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
            this.barDockControlRight.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode");
            this.barDockControlRight.Appearance.Image = (Image)resources.GetObject("barDockControlRight.Appearance.Image");
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Manager = this.barManager1;
            // 
            // barSubItem1
            // 
            resources.ApplyResources(this.barSubItem1, "barSubItem1");
            this.barSubItem1.Id = 1;
            this.barSubItem1.ImageOptions.ImageIndex = (int)resources.GetObject("barSubItem1.ImageOptions.ImageIndex");
            this.barSubItem1.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("barSubItem1.ImageOptions.SvgImage");
            this.barSubItem1.MenuAppearance.HeaderItemAppearance.FontSizeDelta = (int)resources.GetObject("barSubItem1.MenuAppearance.HeaderItemAppearance.FontSizeDelta");
            this.barSubItem1.MenuAppearance.HeaderItemAppearance.FontStyleDelta = (FontStyle)resources.GetObject("barSubItem1.MenuAppearance.HeaderItemAppearance.FontStyleDelta");
            this.barSubItem1.MenuAppearance.HeaderItemAppearance.GradientMode = (LinearGradientMode)resources.GetObject("barSubItem1.MenuAppearance.HeaderItemAppearance.GradientMode");
            this.barSubItem1.MenuAppearance.HeaderItemAppearance.Image = (Image)resources.GetObject("barSubItem1.MenuAppearance.HeaderItemAppearance.Image");
            this.barSubItem1.Name = "barSubItem1";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // ErrorForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = (int)resources.GetObject("ErrorForm.Appearance.FontSizeDelta");
            this.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("ErrorForm.Appearance.FontStyleDelta");
            this.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("ErrorForm.Appearance.GradientMode");
            this.Appearance.Image = (Image)resources.GetObject("ErrorForm.Appearance.Image");
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.ControlBox = false;
            this.Controls.Add(this.contentScrollPanel);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorForm";
            this.FormClosing += this.ErrorForm_FormClosing;
            this.Load += this.ErrorForm_Load;
            this.Shown += this.ErrorForm_Shown;
            ((ISupportInitialize)this.panelControl1).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((ISupportInitialize)(this.iconPictureBox.Properties)).EndInit();
            ((ISupportInitialize)(this.popupMenu1)).EndInit();
            ((ISupportInitialize)(this.barManager1)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.contentScrollPanel.Dock = DockStyle.Fill;
            this.contentScrollPanel.AutoScroll = true;
            this.contentScrollPanel.Name = "contentScrollPanel";
            this.contentScrollPanel.Controls.Add(this.panelControl1);
            this.panelControl1.Dock = DockStyle.Top;
            this.panelControl1.AutoSize = true;
            this.panelControl1.Padding = new Padding(0);
            this.panelControl1.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
            this.panelControl1.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
            this.panelControl1.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
            this.panelControl1.SetRow(this.iconPictureBox, 0);
            this.panelControl1.SetColumn(this.iconPictureBox, 0);
            this.panelControl1.SetRow(this.textControl, 0);
            this.panelControl1.SetColumn(this.textControl, 1);
            ExtendedControlsLibrary.Skinning.SemanticIcons.ConfigureIndicator(this.iconPictureBox);
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.iconPictureBox, "sign_stop", 32);
            this.iconPictureBox.Size = new Size(32, 32);
            this.iconPictureBox.Dock = DockStyle.Top;
            this.iconPictureBox.Margin = new Padding(12, 15, 13, 15);
            this.textControl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.textControl.Dock = DockStyle.Top;
            this.textControl.Margin = new Padding(0, 15, 12, 15);
            this.textControl.MinimumSize = new Size(0, 39);
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new Padding(12);
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Dock = DockStyle.Top;
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Appearance.BackColor = Color.Transparent;
            this.footerTablePanel.Appearance.Options.UseBackColor = true;
            this.footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
            this.footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Controls.Add(this.button3);
            this.footerTablePanel.Controls.Add(this.button1);
            this.footerTablePanel.SetRow(this.button3, 0);
            this.footerTablePanel.SetColumn(this.button3, 0);
            this.footerTablePanel.SetRow(this.button1, 0);
            this.footerTablePanel.SetColumn(this.button1, 2);
            this.button1.AutoSize = true;
            this.button1.Dock = DockStyle.Fill;
            this.button1.MinimumSize = new Size(75, 28);
            this.button3.AutoSize = true;
            this.button3.Dock = DockStyle.Fill;
            this.button3.MinimumSize = new Size(32, 28);
            this.button3.AllowFocus = true;
            this.button3.TabStop = true;
            ((ISupportInitialize)this.footerTablePanel).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs after the designer code. It docks both footer buttons to Top with no margins,
        /// restyles button3 as a plain drop-down without arrow or image, and sets the tab order and
        /// accept button.
        /// </summary>
        private void InitializeErrorFooter()
        {
            this.formBottomPanel1.Padding = new Padding(12);
            this.footerTablePanel.Padding = this.footerTablePanel.Margin = Padding.Empty;
            this.footerTablePanel.UseSkinIndents = false;
            this.footerTablePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            foreach (var button in new DevExpress.XtraEditors.SimpleButton[] { this.button3, this.button1 })
            {
                button.Margin = Padding.Empty;
                button.Dock = DockStyle.Top;
                button.AutoSize = true;
                // Clears the designer limits before the logical minimum is applied. button1 takes
                // its minimum from resources, and button3 uses a fixed 75×28.
                button.MinimumSize = button.MaximumSize = Size.Empty;
                var minimum = button == this.button1
                    ? SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceButtonSize(typeof(ErrorForm), button)
                    : new Size(75, 28);
                SybeNix.Main.Helper.Layout.DialogTableLayout.KeepLogicalButtonMinimum(button, minimum);
                SybeNix.Main.Helper.Layout.DialogTableLayout.KeepCaptionVisible(button, minimum);
            }
            this.button3.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
            this.button3.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
            this.button3.Appearance.Options.UseBackColor = false;
            this.button3.Appearance.Options.UseBorderColor = false;
            this.button3.Appearance.Options.UseForeColor = false;
            this.button3.ImageOptions.Image = null;
            this.button3.ImageOptions.SvgImage = null;
            // The accessible name is the caption without ampersands, matching how the Text setter
            // treats the form's caption.
            this.button3.AccessibleName = this.button3.Text.Replace("&", string.Empty);
            // button1 comes first in tab order, matching the focus Load gives it.
            this.button3.TabIndex = 1;
            this.button1.TabIndex = 0;
            this.AcceptButton = this.button1;
            // Called here once and again at the start of each adjustSize.
            this.formBottomPanel1.NormalizeFooterLayout();
        }

        /// <summary>
        /// Sizes the dialog in two passes: first the width, from the unwrapped text width, then the
        /// height, from the label after it wraps at that width.
        /// </summary>
        private void adjustSize()
        {
            this.formBottomPanel1.NormalizeFooterLayout();
            ExtendedControlsLibrary.Specialized.DialogTextOverflow.SetOverflow(
                this.panelControl1,
                this.textControl,
                false);
            // AutoScroll is not turned back on anywhere in this method.
            this.contentScrollPanel.AutoScroll = false;
            // Sizes against the owner's screen when there is an owner, otherwise this form's
            // screen.
            var bounds = Screen.FromControl((Control?)this.Owner ?? this).WorkingArea;
            // scale is 1 when high DPI is off, so the 600-pixel cap then stays unscaled; at 120
            // DPI scale is 1.25, which gives 750.
            var scale = GarravioHighDpiBootstrap.IsEnabled ? this.DeviceDpi / 96f : 1f;
            // The dialog may use at most 90% of the working area's width and 85% of its height; a
            // 1920×1040 working area allows 1728×884.
            var workingArea = new Size((int)(bounds.Width * .9f), (int)(bounds.Height * .85f));
            // The border and caption size, added to client measurements so they can be compared
            // with limits on the outer size.
            var chrome = this.Size - this.ClientSize;
            // With unlimited width nothing wraps, so this is the width of the longest explicit
            // line, without ampersands, matching the Text setter.
            var textWidth = TextRenderer.MeasureText(
                this.textControl.Text.Replace("&", string.Empty),
                this.textControl.Appearance.GetFont(),
                new Size(int.MaxValue, 0),
                TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak).Width;
            var headerWidth = this.iconPictureBox.Width + this.iconPictureBox.Margin.Horizontal + this.textControl.Margin.Horizontal + textWidth;
            // The width is at least the resource client width (261 by default) and the icon plus
            // text plus 4 logical pixels. It is then capped at 600 pixels, scaled by DPI when high
            // DPI is on (1.5 at 144 DPI gives 900), and at the working-area width.
            var preferredWidth = Math.Max(
                SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceClientDevice(this, typeof(ErrorForm), new Size(261, 127)).Width,
                headerWidth + base.LogicalToDeviceUnits(4));
            this.Width = Math.Min(
                Math.Min(workingArea.Width, (int)(600f * scale)),
                preferredWidth + chrome.Width);
            // Layout runs after the width is set so the vertically auto-sizing label wraps before
            // the panel height is read.
            this.PerformLayout();
            this.panelControl1.PerformLayout();
            // Read only after both layouts, so it holds the panel's height with the label already
            // wrapped to the new width.
            var desiredTextLayoutHeight = this.panelControl1.Height;
            // The height is clamped between MinimumSize.Height and the working-area height.
            this.Height = Math.Min(
                workingArea.Height,
                Math.Max(
                    this.MinimumSize.Height,
                    desiredTextLayoutHeight + this.formBottomPanel1.Height + chrome.Height));
            // This second layout applies the new height, so the scroll panel's client height is
            // current for the overflow test below.
            this.PerformLayout();
            // Overflow is turned on when the text needs more height than the scroll panel shows,
            // or the text is longer than 4096 characters. The earlier reset makes the measurement
            // use the full layout.
            ExtendedControlsLibrary.Specialized.DialogTextOverflow.SetOverflow(
                this.panelControl1,
                this.textControl,
                desiredTextLayoutHeight > this.contentScrollPanel.ClientSize.Height || this.textControl.Text.Length > 4096);
        }

        private IContainer components;
        private MySimpleButton button1;
        private TablePanel panelControl1;
        private PopupMenu popupMenu1;
        private BarManager barManager1;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton button3;
        private BarButtonItem barButtonItem1;
        private BarButtonItem barButtonItem2;
        private BarSubItem barSubItem1;
        private DevExpress.XtraEditors.PictureEdit iconPictureBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl textControl;
        private BarButtonItem buttonQuit;
        private Panel contentScrollPanel;
        private TablePanel footerTablePanel;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

        private void queueAdjustSize()
        {
            // Skipped without a handle or while disposing, because BeginInvoke needs a live window
            // handle.
            if (this._adjustQueued || !this.IsHandleCreated || this.IsDisposed || this.Disposing)
            {
                return;
            }

            this._adjustQueued = true;
            // Several text, font or size changes in one pass coalesce into a single posted
            // adjustSize. The flag is cleared before sizing runs, so a change made during sizing
            // queues one more pass. Before the handle exists nothing is queued, and Load does the
            // first sizing.
            this.BeginInvoke(
                new Action(
                    () =>
                        {
                            this._adjustQueued = false;
                            if (!this.IsDisposed && !this.Disposing)
                            {
                                // Checked again because the form may be disposed between posting
                                // and running.
                                this.adjustSize();
                            }
                        }));
        }

        /// <summary>
        /// A font change alters the measured text width, so the size is recomputed in a coalesced
        /// pass.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this.queueAdjustSize();
        }

        /// <summary>
        /// A DPI change alters the scale and therefore the width cap, so the full sizing runs
        /// again.
        /// </summary>
        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            if (this.IsHandleCreated)
            {
                // Posted so sizing runs after the base DPI handling; this path is not coalesced.
                this.BeginInvoke(new Action(this.adjustSize));
            }
        }
    }
}
