/*
 * Shows a modal dialog that asks for a new database name and enables OK only while the trimmed
 * text is valid. A name is valid when it is non-blank, has no apostrophe or square bracket, and
 * does not match any name given to Initialize, ignoring case. NewDatabaseName returns the accepted
 * name, or null. Initialize must run before non-blank text is checked, because validation reads
 * the ignore list. Size-affecting events post one deferred fit, which widens the footer buttons to
 * their text and grows the client height to fit the wrapped label, text box and footer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SybeNix.Main.Project.Moving
{
    public class NewSqlServerDatabaseForm : SybeNix.Main.Helper.Base.ExtendedFormBase
    {
        /// <summary>
        /// Names the user may not choose. Initialize sets it, and it is compared case-insensitively
        /// against the trimmed input.
        /// </summary>
        private List<string> _namesToIgnore;
        private IContainer components;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit nameTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        /// <summary>
        /// Set while FitHeightToContent runs. Setting ClientSize raises SizeChanged, and this flag
        /// stops that event from queuing another fit.
        /// </summary>
        private bool _fittingHeight;
        /// <summary>
        /// Set between posting a fit and running it, so a burst of events produces only one pending
        /// fit.
        /// </summary>
        private bool _fitQueued;
        public NewSqlServerDatabaseForm()
        {
            InitializeComponent();
            InitializeNameLayout();
        }

        #region properties
        /// <summary>
        /// Returns the trimmed text only when it passes validation. For example, "  Sales " gives
        /// "Sales" and "a[b" gives null.
        /// </summary>
        public string NewDatabaseName
        {
            get
            {
                if (!isAllowedName(nameTextBox.Text.Trim()))
                {
                    return null;
                }
                return nameTextBox.Text.Trim();
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// A null or empty array becomes an empty list, so All accepts any name that passes the
        /// earlier checks.
        /// </summary>
        public void Initialize(string[] namesToIgnore)
        {
            _namesToIgnore = (namesToIgnore == null || namesToIgnore.Length <= 0)
                ? new List<string>()
                : namesToIgnore.ToList();
        }

        private bool isAllowedName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length <= 0)
            {
                return false;
            }

            // Apostrophes and square brackets are rejected outright, whatever else the name
            // contains.
            if (name.Contains("'") || name.Contains("[") || name.Contains("]"))
            {
                return false;
            }

            // Ordinal, case-insensitive match against the trimmed name, so ignoring "master" also
            // rejects " MASTER ".
            return _namesToIgnore.All(nameToIgnore => String.Compare(nameToIgnore, name.Trim(), StringComparison.OrdinalIgnoreCase) != 0);
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // Re-run on every text change, so the OK state always follows the current text.
            buttonOK.Enabled = isAllowedName(nameTextBox.Text.Trim());
        }

        #endregion

        #region event handling
        private void NewSqlServerDatabaseForm_Load(object sender, EventArgs e)
        {
            // Takes the client size from the form's resources scaled to device units, passing
            // 374x132 as the base size; FitHeightToContent may later make it taller.
            ClientSize = SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceClientDevice(this, typeof(NewSqlServerDatabaseForm), new Size(374, 132));
            CenterToParent();

            InitiallyFillLists();
            FillItemToControls();

            UpdateUI();
        }

        private void NewSqlServerDatabaseForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
        #endregion

        private void NewSqlServerDatabaseForm_Shown(object sender, EventArgs e)
        {
            nameTextBox.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NewSqlServerDatabaseForm));
            nameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((ISupportInitialize)nameTextBox.Properties).BeginInit();
            ((ISupportInitialize)barManager).BeginInit();
            formBottomPanel1.SuspendLayout();
            contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((ISupportInitialize)contentTablePanel).BeginInit();
            footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((ISupportInitialize)footerTablePanel).BeginInit();
            SuspendLayout();
            // 
            // nameTextBox
            // 
            resources.ApplyResources(nameTextBox, "nameTextBox");
            nameTextBox.Bold = false;
            nameTextBox.Name = "nameTextBox";
            nameTextBox.Properties.AccessibleDescription = resources.GetString("nameTextBox.Properties.AccessibleDescription");
            nameTextBox.Properties.AccessibleName = resources.GetString("nameTextBox.Properties.AccessibleName");
            nameTextBox.Properties.Appearance.Font = (Font)resources.GetObject("nameTextBox.Properties.Appearance.Font");
            nameTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("nameTextBox.Properties.Appearance.FontSizeDelta");
            nameTextBox.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("nameTextBox.Properties.Appearance.FontStyleDelta");
            nameTextBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("nameTextBox.Properties.Appearance.GradientMode");
            nameTextBox.Properties.Appearance.Image = (Image)resources.GetObject("nameTextBox.Properties.Appearance.Image");
            nameTextBox.Properties.Appearance.Options.UseFont = true;
            nameTextBox.Properties.AutoHeight = (bool)resources.GetObject("nameTextBox.Properties.AutoHeight");
            nameTextBox.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("nameTextBox.Properties.Mask.AutoComplete");
            nameTextBox.Properties.Mask.BeepOnError = (bool)resources.GetObject("nameTextBox.Properties.Mask.BeepOnError");
            nameTextBox.Properties.Mask.EditMask = resources.GetString("nameTextBox.Properties.Mask.EditMask");
            nameTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("nameTextBox.Properties.Mask.IgnoreMaskBlank");
            nameTextBox.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("nameTextBox.Properties.Mask.MaskType");
            nameTextBox.Properties.Mask.PlaceHolder = (char)resources.GetObject("nameTextBox.Properties.Mask.PlaceHolder");
            nameTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("nameTextBox.Properties.Mask.SaveLiteral");
            nameTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("nameTextBox.Properties.Mask.ShowPlaceHolders");
            nameTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("nameTextBox.Properties.Mask.UseMaskAsDisplayFormat");
            nameTextBox.Properties.NullValuePrompt = resources.GetString("nameTextBox.Properties.NullValuePrompt");
            nameTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("nameTextBox.Properties.NullValuePromptShowForEmptyValue");
            nameTextBox.TextChanged += new EventHandler(nameTextBox_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Appearance.Font = (Font)resources.GetObject("label1.Appearance.Font");
            label1.Appearance.FontSizeDelta = (int)resources.GetObject("label1.Appearance.FontSizeDelta");
            label1.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("label1.Appearance.FontStyleDelta");
            label1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label1.Appearance.GradientMode");
            label1.Appearance.Image = (Image)resources.GetObject("label1.Appearance.Image");
            label1.Appearance.Options.UseFont = true;
            label1.Name = "label1";
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = (Font)resources.GetObject("buttonOK.Appearance.Font");
            buttonOK.Appearance.FontSizeDelta = (int)resources.GetObject("buttonOK.Appearance.FontSizeDelta");
            buttonOK.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonOK.Appearance.FontStyleDelta");
            buttonOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode");
            buttonOK.Appearance.Image = (Image)resources.GetObject("buttonOK.Appearance.Image");
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.ImageOptions.ImageIndex = (int)resources.GetObject("buttonOK.ImageOptions.ImageIndex");
            buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage");
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = (Font)resources.GetObject("buttonCancel.Appearance.Font");
            buttonCancel.Appearance.FontSizeDelta = (int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta");
            buttonCancel.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta");
            buttonCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode");
            buttonCancel.Appearance.Image = (Image)resources.GetObject("buttonCancel.Appearance.Image");
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.ImageOptions.ImageIndex = (int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
            buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
            barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlTop.Appearance.FontSizeDelta");
            barDockControlTop.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlTop.Appearance.FontStyleDelta");
            barDockControlTop.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode");
            barDockControlTop.Appearance.Image = (Image)resources.GetObject("barDockControlTop.Appearance.Image");
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Manager = barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
            barDockControlBottom.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
            barDockControlBottom.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode");
            barDockControlBottom.Appearance.Image = (Image)resources.GetObject("barDockControlBottom.Appearance.Image");
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Manager = barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
            barDockControlLeft.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
            barDockControlLeft.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode");
            barDockControlLeft.Appearance.Image = (Image)resources.GetObject("barDockControlLeft.Appearance.Image");
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Manager = barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
            barDockControlRight.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
            barDockControlRight.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode");
            barDockControlRight.Appearance.Image = (Image)resources.GetObject("barDockControlRight.Appearance.Image");
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Manager = barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex");
            buttonMenuImport.ImageOptions.LargeImageIndex = (int)resources.GetObject("buttonMenuImport.ImageOptions.LargeImageIndex");
            buttonMenuImport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuImport.ImageOptions.SvgImage");
            buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex");
            buttonMenuLink.ImageOptions.LargeImageIndex = (int)resources.GetObject("buttonMenuLink.ImageOptions.LargeImageIndex");
            buttonMenuLink.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuLink.ImageOptions.SvgImage");
            buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(buttonOK);
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // NewSqlServerDatabaseForm
            // 
            AcceptButton = buttonOK;
            resources.ApplyResources(this, "$this");
            Appearance.FontSizeDelta = (int)resources.GetObject("NewSqlServerDatabaseForm.Appearance.FontSizeDelta");
            Appearance.FontStyleDelta = (FontStyle)resources.GetObject("NewSqlServerDatabaseForm.Appearance.FontStyleDelta");
            Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("NewSqlServerDatabaseForm.Appearance.GradientMode");
            Appearance.Image = (Image)resources.GetObject("NewSqlServerDatabaseForm.Appearance.Image");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7f, 17f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(nameTextBox);
            Controls.Add(label1);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NewSqlServerDatabaseForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(NewSqlServerDatabaseForm_FormClosing);
            Load += new EventHandler(NewSqlServerDatabaseForm_Load);
            Shown += new EventHandler(NewSqlServerDatabaseForm_Shown);
            // 
            // contentTablePanel
            // 
            Controls.Add(contentTablePanel);
            contentTablePanel.Name = "contentTablePanel";
            contentTablePanel.Dock = DockStyle.Fill;
            contentTablePanel.AutoSize = false;
            contentTablePanel.Padding = new Padding(12, 12, 12, 0);
            contentTablePanel.TabIndex = 0;
            contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            contentTablePanel.Controls.Add(label1);
            contentTablePanel.SetRow(label1, 0);
            contentTablePanel.SetColumn(label1, 0);
            label1.Dock = DockStyle.Top;
            label1.Margin = new Padding(0, 0, 0, 3);
            label1.TabIndex = 0;
            label1.MinimumSize = Size.Empty;
            label1.MaximumSize = Size.Empty;
            label1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            label1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            contentTablePanel.Controls.Add(nameTextBox);
            contentTablePanel.SetRow(nameTextBox, 1);
            contentTablePanel.SetColumn(nameTextBox, 0);
            nameTextBox.Dock = DockStyle.Top;
            nameTextBox.Margin = new Padding(0);
            nameTextBox.TabIndex = 1;
            nameTextBox.MinimumSize = Size.Empty;
            nameTextBox.MaximumSize = Size.Empty;
            nameTextBox.Properties.AutoHeight = true;
            formBottomPanel1.Dock = DockStyle.Bottom;
            formBottomPanel1.AutoSize = true;
            formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            formBottomPanel1.Padding = new Padding(12);
            formBottomPanel1.TabIndex = 1;
            // 
            // footerTablePanel
            // 
            formBottomPanel1.Controls.Add(footerTablePanel);
            footerTablePanel.Name = "footerTablePanel";
            footerTablePanel.Dock = DockStyle.Top;
            footerTablePanel.BackColor = Color.Transparent;
            footerTablePanel.AutoSize = true;
            footerTablePanel.Padding = new Padding(0);
            footerTablePanel.TabIndex = 0;
            footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            footerTablePanel.Controls.Add(buttonOK);
            footerTablePanel.SetRow(buttonOK, 0);
            footerTablePanel.SetColumn(buttonOK, 1);
            buttonOK.Dock = DockStyle.Fill;
            buttonOK.Margin = new Padding(3);
            buttonOK.TabIndex = 0;
            buttonOK.MinimumSize = Size.Empty;
            buttonOK.MaximumSize = Size.Empty;
            footerTablePanel.Controls.Add(buttonCancel);
            footerTablePanel.SetRow(buttonCancel, 0);
            footerTablePanel.SetColumn(buttonCancel, 2);
            buttonCancel.Dock = DockStyle.Fill;
            buttonCancel.Margin = new Padding(3);
            buttonCancel.TabIndex = 1;
            buttonCancel.MinimumSize = Size.Empty;
            buttonCancel.MaximumSize = Size.Empty;
            buttonOK.AutoSize = true;
            buttonOK.MinimumSize = new Size(75, 28);
            buttonCancel.AutoSize = true;
            buttonCancel.MinimumSize = new Size(75, 28);
            ClientSize = new Size(374, 132);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            contentTablePanel.BringToFront();
            ((ISupportInitialize)nameTextBox.Properties).EndInit();
            ((ISupportInitialize)barManager).EndInit();
            formBottomPanel1.ResumeLayout(false);
            ((ISupportInitialize)contentTablePanel).EndInit();
            ((ISupportInitialize)footerTablePanel).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private void InitializeNameLayout()
        {
            foreach (ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton button in new[] { buttonOK, buttonCancel })
            {
                // Any change to button text, font, handle or DPI can change the needed size, so
                // each one queues a refit.
                button.TextChanged += (_, _) => QueueFitHeight();
                button.FontChanged += (_, _) => QueueFitHeight();
                button.HandleCreated += (_, _) => QueueFitHeight();
                button.DpiChangedAfterParent += (_, _) => QueueFitHeight();
            }

            label1.TextChanged += (_, _) => QueueFitHeight();
            label1.FontChanged += (_, _) => QueueFitHeight();
            FontChanged += (_, _) => QueueFitHeight();
            SizeChanged += (_, _) => QueueFitHeight();
            // Runs the first fit once the form is visible, after all controls have their final
            // fonts.
            Shown += (_, _) => QueueFitHeight();
        }

        /// <summary>
        /// Posts the fit with BeginInvoke so it runs after the current event and layout pass
        /// finish. A handle is required because BeginInvoke needs one.
        /// </summary>
        private void QueueFitHeight()
        {
            if (_fitQueued || _fittingHeight || !IsHandleCreated || IsDisposed || Disposing)
            {
                return;
            }

            _fitQueued = true;
            BeginInvoke(new Action(() =>
            {
                _fitQueued = false;
                FitHeightToContent();
            }));
        }

        private void FitFooterButtons()
        {
            foreach (ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton button in new[] { buttonOK, buttonCancel })
            {
                // Each button's width is the larger of its resource size and its text width plus
                // 30 logical pixels plus 4. For example, text 60 px wide at 96 DPI gives
                // 60+30+4=94.
                Size resourceSize = LogicalToDeviceUnits(SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceButtonSize(typeof(NewSqlServerDatabaseForm), button));
                // Removes '&' before measuring and passes NoPrefix, so the width reflects the
                // visible characters.
                int textWidth = TextRenderer.MeasureText(button.Text.Replace("&", string.Empty), button.Appearance.GetFont(), Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding).Width;
                button.AutoSize = false;
                button.MinimumSize = resourceSize;
                button.MaximumSize = Size.Empty;

                Size preferred = new Size(
                    Math.Max(resourceSize.Width, textWidth + this.LogicalToDeviceUnits(30) + 4),
                    Math.Max(resourceSize.Height, button.GetPreferredSize(Size.Empty).Height));

                // Assigns only on change, to avoid extra resize events.
                if (button.Size != preferred)
                {
                    button.Size = preferred;
                }
            }
        }

        private void FitHeightToContent()
        {
            if (_fittingHeight || !IsHandleCreated || IsDisposed || Disposing)
            {
                return;
            }

            _fittingHeight = true;
            try
            {
                FitFooterButtons();

                Size resourceSize = SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceClientDevice(this, typeof(NewSqlServerDatabaseForm), new Size(374, 132));
                int contentWidth = ClientSize.Width - contentTablePanel.Padding.Horizontal;
                // Adds the content top padding, the label height wrapped to the content width, the
                // label's bottom margin, the text box height, the footer height and 4 logical
                // pixels of slack.
                int contentHeight =
                    contentTablePanel.Padding.Top
                    + label1.GetPreferredSize(new Size(contentWidth, 0)).Height
                    + label1.Margin.Bottom
                    + nameTextBox.Height
                    + formBottomPanel1.Height
                    + LogicalToDeviceUnits(4);

                // Never smaller than the resource height. For example, resource 132 and content
                // 150 gives 150, while content 120 stays 132.
                int preferredHeight = Math.Max(resourceSize.Height, contentHeight);
                if (ClientSize.Height != preferredHeight)
                {
                    ClientSize = new Size(ClientSize.Width, preferredHeight);
                }
            }
            finally
            {
                // Cleared in finally so a failed measurement does not block every later fit.
                _fittingHeight = false;
            }
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            // Scaled fonts and minimum sizes change with DPI, so the height is fitted again.
            QueueFitHeight();
        }
    }
}
