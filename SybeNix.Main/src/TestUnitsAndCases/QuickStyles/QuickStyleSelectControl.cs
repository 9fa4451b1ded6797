using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Progress;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Quicks;

namespace SybeNix.Main.TestUnitsAndCases.QuickStyles {
    /// <summary>
    /// Allows connecting with a class derived from QuickStyleDefaultAware, but if it doesn't, you'll need to override these methods in a derived class.
    /// (We need SelectControls for Artefacts / TestCodeSheetMeasurements, which receive a QuickStyle; these classes do not inherit from QuickStyleDefaultAware - but you can set a QuickStyle for them.)
    /// </summary>
    /// <seealso cref="SybeNix.Main.TestUnitsAndCases.QuickStyles.QuickStyleSelectControl" />
    [Designer("System.Windows.Forms.Design.ButtonBaseDesigner, System.Design")]
    public class QuickStyleSelectControl : ExtendedUserControlBase {

        /// <summary>
        /// When this control is filled with the quickstyles by their referring objects.
        /// </summary>
        private bool _filled = false, _filling = false, _resetting = false;

        /// <summary>
        /// if we want to show "(inherit from parent)" item as the first one
        /// </summary>
        private bool _firstItemIsInherited;

        /// <summary>
        /// To refill the control, we need to keep a reference of the QuickStyle capable owner (TestCods, QuickStyleHolders, Artefacts, TCSMs, ...).
        /// </summary>
        private IQuickStyleDefaultAware _quickStyleDefaultAware = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        //     ---- OVERRIDES ----

        /// <summary>
        /// Gets the available quick styles. You should override this method to hook the actual list.
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerable<QuickStyle> GetAvailableQuickStyles() {
            // By default this offers every style of the current project, and an override can
            // narrow the list per owner.
            return AppHost.MainHost.Current.CurrentProject.QuickManager.GetAllQuickStyles();
        }

        /// <summary>
        /// Asks for reseting child quick styles and returns if the are confirmed by user to reset or not.
        /// </summary>
        /// <returns></returns>
        protected virtual bool ConfirmResetChildQuickStyles() {
            // Button2 (No) is the default, and only an explicit Yes confirms. Any other result
            // counts as declined.
            return MyMessageBox.Show(
                 new MyMessageBoxInformation {
                     Owner = System.Windows.Forms.Form.ActiveForm,
                     Text = Properties.Resources.ConfirmResetQuickStyleChildren,
                     Caption = AppVersionInfo.AppName,
                     Buttons = MessageBoxButtons.YesNo,
                     Icon = MessageBoxIcon.Question,
                     DefaultButton = MessageBoxDefaultButton.Button2
                 }
                 .SetButtonText(DialogResult.Yes, Properties.Resources.SR_Reset)
                 .SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel)
                ) == DialogResult.Yes;
        }

        /// <summary>
        /// Resets the child quick styles.
        /// </summary>
        /// <param name="parent">The parent.</param>
        protected virtual void ResetChildQuickStyles(IQuickStyleDefaultAware parent) {
            // The project is read here and captured by the worker lambda, so the worker does not
            // read AppHost itself.
            var project = AppHost.MainHost.Current.CurrentProject;

            using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters {
                Worker = (sender, args) =>
                    new QuickStyleResetController(project)
                        .ResetAllChildren(parent),
                CancellationMode = ProgressCancellationMode.NotCancelable,
                OwnerForm = this,
                ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay
            })) {
            }
        }

        //     ---- END OVERRIDES ----


        public QuickStyleSelectControl() {
            // this call is required by designer
            InitializeComponent();
            // This must follow InitializeComponent because it moves the comboBox created there
            // into the table panel.
            InitializeQuickStyleLayout();
            // No owner is set yet, so this leaves the reset button disabled until the first fill.
            UpdateQuickStyleAvailability();
                            
         } // Konstrukt

        /// <summary>
        /// Gets the selected style.
        /// </summary>
        /// <value>
        /// The selected style.
        /// </value>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QuickStyle? SelectedStyle {
            get {
                // Designer crash related:
                // This property is getting accessed in the designer, and filling the styles there
                // causes the designer to crash.
                // If in design mode, simply return null.
                if (DesignModeHelper.IsDesignMode) return null;
                
                // If currently a project is being opened, no styles are filled,
                // queue the fill-method if not already.
                if (!_filled && !this.IsBusy) FillStyles(_quickStyleDefaultAware, null, _firstItemIsInherited);
                // This returns null when the inherited/none entry is selected.
                return CurrentSelectedStyle;
            }
        }

        /// <summary>
        /// Informs whether this control is displaying possible quick styles. In this case if you want to set <see cref="SelectedStyle" />, you need to wait for the <see cref="IsBusy" /> to return <c>false</c>.
        /// </summary>
        [Browsable(false)]
        public bool IsBusy => this._filling || this._resetting;

        /// <summary>
        /// Gets the current selected style.
        /// </summary>
        /// <value>
        /// The current selected style.
        /// </value>
        private QuickStyle? CurrentSelectedStyle {
            get {
                return ((this.comboBox.SelectedItem as CbiWrapper2)?.Tag);
            }
        }

        /// <summary>
        /// Occurs when the selected index of the inner combobox was changed.
        /// </summary>
        public event EventHandler? SelectedIndexChanged;

        /// <summary>
        /// Initializes this control with the needed parameters to show the relevant QuickStyles.
        /// </summary>
        /// <param name="quickStyleDefaultAware">The instance, for which this control shows the QuickStyles (normally a TestCode, Artefact SAE or TCSM).</param>
        /// <param name="selectedStyle">The desired style to select.</param>
        /// <param name="withOrWithoutNoQuickStyle">if the first item of controll is an inherited from parent (true) or none (false).</param>
        public void Initialize(IQuickStyleDefaultAware quickStyleDefaultAware, QuickStyle? selectedStyle, bool withOrWithoutNoQuickStyle) {
            // Design mode crash related:
            if (!DesignModeHelper.IsDesignMode) {
                // fill styles
                FillStyles(quickStyleDefaultAware, selectedStyle, withOrWithoutNoQuickStyle);
            }
        }

        /// <summary>
        /// Re-fills the available options of the <see cref="QuickStyles" /> behind this selector. Useful, i.e. after the style list of its parent was updated.
        /// </summary>
        public void Refill() {
            // Passing the current selection keeps the same style (by ID) selected after the
            // refill, if it is still available.
            if (!DesignModeHelper.IsDesignMode)
                this.FillStyles(this._quickStyleDefaultAware, CurrentSelectedStyle, _firstItemIsInherited);
        }

        /// <summary>
        /// Fills the styles.
        /// </summary>
        /// <param name="owner">The QuickStyle-capable object for which this select shall display values. If <c>null</c>, no styles are set.</param>
        /// <param name="selectedStyle">The style to be pre-selected.</param>
        /// <param name="firstItemIsInherited">The first item is inherited.</param>
        private void FillStyles(IQuickStyleDefaultAware? owner, QuickStyle? selectedStyle, bool firstItemIsInherited) {
            // FillStyles refuses to run while a fill or a reset is in progress. The lazy fill in
            // SelectedStyle checks IsBusy first, so reading the selection during those phases
            // returns the current item instead of throwing.
            if (this.IsBusy) throw new InvalidOperationException("Cannot rebind quick style selection during loading or resetting children.");

            // _filling is set before the availability update so the combo is disabled for the
            // whole fill.
            this._filling = true;
            this.UpdateQuickStyleAvailability();
            try {
                // what comes from the overridable method!
                var availableStyles = this.GetAvailableQuickStyles().Select(
                    style => (style, style.Name)
                ).ToArray();

                // The owner and the inherit flag are stored only after GetAvailableQuickStyles
                // returns. If that call throws, the previous owner is kept and _filled is not set.
                this._quickStyleDefaultAware = owner;
                this._firstItemIsInherited = firstItemIsInherited;

                // Clear the existing items:
                this.comboBox.Properties.Items.Clear();


                // first item and use "inherited quickstyle from parent".
                this.comboBox.Properties.Items.Add(new ComboBoxItem {
                    Value = new CbiWrapper2 {
                        Text = $"({(firstItemIsInherited ? Properties.Resources.InheritFromParent : Properties.Resources.SR_TestResultEditForm_UpdateUI_None).Trim('(', ')')})"
                    }
                });

                // Index 0 is the inherited/none entry, whose Tag is null. If selectedStyle is null
                // or no style has its ID, the selection stays on that entry and SelectedStyle
                // returns null.
                int indexToSelect = 0;
                foreach (var availableItem in availableStyles) {
                    this.comboBox.Properties.Items.Add(new ComboBoxItem {
                        Value = new CbiWrapper2 {
                            Text = availableItem.Name,
                            Tag = availableItem.style
                        }
                    });
                    // Styles are matched by ID, not by reference. If several available styles
                    // share the ID, the last one wins.
                    if (selectedStyle != null && availableItem.style.ID == selectedStyle.ID) {
                        // The item was just added, so its index is Count - 1. The first style
                        // therefore lands at index 1.
                        indexToSelect = this.comboBox.Properties.Items.Count - 1;
                    }
                }


                // Set the selection, if none is available, set to none:
                this.comboBox.SelectedIndex = indexToSelect;


                // Mark this control as filled, so nobody else can fill it again with the same data.
                this._filled = true;
            }
            finally {
                // This runs in finally, so a failing fill still re-enables the combo and leaves
                // IsBusy false.
                this._filling = false;
                this.UpdateQuickStyleAvailability();
            }

            // Raise the SelectedIndexChanged event.
            this.SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the comboBox control to forward the event to the user control in use.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // Setting SelectedIndex inside FillStyles raises this handler. While filling it is
            // skipped, and FillStyles raises SelectedIndexChanged once itself after the flags are
            // cleared.
            if (this._filling) return;
            // Raise the SelectedIndexChanged event.
            this.SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the ButtonClick event of the comboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ButtonPressedEventArgs"/> instance containing the event data.</param>
        private void comboBox_ButtonClick(object sender, ButtonPressedEventArgs e) {
            // Button 1 is the second editor button (the reset button), and button 0 is the
            // dropdown. The other checks mirror the button's enabled state, so a stale click does
            // nothing.
            if (e.Button.Index != 1 || this.IsBusy || !this.Enabled || this.comboBox.Properties.ReadOnly || this._quickStyleDefaultAware is null) return;

            // The owner is captured before flagging busy. Since FillStyles throws while busy, the
            // owner cannot be swapped during the confirmation or the reset.
            var parent = this._quickStyleDefaultAware;
            // Marking the control busy before the dialog opens disables the combo and the reset
            // button. It also blocks any refill while the modal confirmation and the reset run.
            this._resetting = true;
            this.UpdateQuickStyleAvailability();
            try {
                if (this.ConfirmResetChildQuickStyles()) {
                    this.ResetChildQuickStyles(parent);
                }
            }
            finally {
                // The flags are cleared in finally, so a failing reset does not leave the control
                // disabled.
                this._resetting = false;
                this.UpdateQuickStyleAvailability();
            }
        }

        private void UpdateQuickStyleAvailability() {
            // This is called from the constructor and from finally blocks. The comboBox field is
            // nullable, and the control may already be disposed.
            if (this.comboBox == null || this.IsDisposed) return;

            this.comboBox.Enabled = !this.IsBusy;
            // The reset button comes from resources, so its presence is checked before indexing.
            if (this.comboBox.Properties.Buttons.Count > 1) {
                // The reset button needs an owner, matching the null check in
                // comboBox_ButtonClick.
                this.comboBox.Properties.Buttons[1].Enabled = !this.IsBusy && this._quickStyleDefaultAware != null;
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the Control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickStyleSelectControl));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.comboBox = new MyComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox
            // 
            resources.ApplyResources(this.comboBox, "comboBox");
            this.comboBox.Name = "comboBox";
            this.comboBox.Properties.AccessibleDescription = resources.GetString("comboBox.Properties.AccessibleDescription");
            this.comboBox.Properties.AccessibleName = resources.GetString("comboBox.Properties.AccessibleName");
            this.comboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("comboBox.Properties.Appearance.Font")));
            this.comboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("comboBox.Properties.Appearance.GradientMode")));
            this.comboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("comboBox.Properties.Appearance.Image")));
            this.comboBox.Properties.Appearance.Options.UseFont = true;
            this.comboBox.Properties.AutoHeight = ((bool)(resources.GetObject("comboBox.Properties.AutoHeight")));
            resources.ApplyResources(serializableAppearanceObject1, "serializableAppearanceObject1");
            this.comboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBox.Properties.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBox.Properties.Buttons1"))), resources.GetString("comboBox.Properties.Buttons2"), ((int)(resources.GetObject("comboBox.Properties.Buttons3"))), ((bool)(resources.GetObject("comboBox.Properties.Buttons4"))), ((bool)(resources.GetObject("comboBox.Properties.Buttons5"))), ((bool)(resources.GetObject("comboBox.Properties.Buttons6"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("comboBox.Properties.Buttons7"))), ((System.Drawing.Image)(resources.GetObject("comboBox.Properties.Buttons8"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, resources.GetString("comboBox.Properties.Buttons9"), resources.GetObject("comboBox.Properties.Buttons10"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("comboBox.Properties.Buttons11"))), ((bool)(resources.GetObject("comboBox.Properties.Buttons12"))))});
            this.comboBox.Properties.DropDownRows = 20;
            this.comboBox.Properties.NullValuePrompt = resources.GetString("comboBox.Properties.NullValuePrompt");
            this.comboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("comboBox.Properties.NullValuePromptShowForEmptyValue")));
            this.comboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            this.comboBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.comboBox_ButtonClick);
            // 
            // QuickStyleSelectControl
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("QuickStyleSelectControl.Appearance.Font")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("QuickStyleSelectControl.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("QuickStyleSelectControl.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBox);
            this.Name = "QuickStyleSelectControl";
            ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        private TablePanel? editorTablePanel;
        private MyComboBoxEdit? comboBox;
        private bool _quickStyleHeightQueued;

        private void InitializeQuickStyleLayout() {
            editorTablePanel = new TablePanel {
                Name = "editorTablePanel",
                Dock = DockStyle.Top,
                AutoSize = true,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            editorTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
            editorTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            // Adding the combo to the panel's Controls takes it out of this control's Controls,
            // because a WinForms control has only one parent.
            editorTablePanel.Controls.Add(this.comboBox);
            editorTablePanel.SetRow(this.comboBox, 0);
            editorTablePanel.SetColumn(this.comboBox, 0);
            this.comboBox.Dock = DockStyle.Top;
            this.comboBox.Margin = Padding.Empty;
            // This clears any fixed size from resources, so the height follows the font through
            // AutoHeight.
            this.comboBox.MinimumSize = this.comboBox.MaximumSize = Size.Empty;
            this.comboBox.Properties.AutoHeight = true;
            // The popup width is recomputed each time it opens, so it fits the items filled since
            // the last open.
            this.comboBox.QueryPopUp += (_, _) => ComboBoxLayoutHelper.FitPopupWidthToItems(this.comboBox);
            Controls.Add(editorTablePanel);
            // The height is not driven by AutoSize; SetBoundsCore forces it from the width
            // instead.
            AutoSize = false;
            UpdateQuickStyleMetrics();
        }

        private void UpdateQuickStyleMetrics() {
            if (editorTablePanel == null || IsDisposed) return;
            // The panel and combo take this control's font, so their preferred height tracks it.
            editorTablePanel.Font = this.comboBox.Font = this.Font;
            this.comboBox.Properties.Appearance.Font = Font;
            this.comboBox.Properties.Appearance.Options.UseFont = true;
            this.comboBox.Properties.AppearanceDropDown.Font = Font;
            this.comboBox.Properties.AppearanceDropDown.Options.UseFont = true;
            // BeginInvoke needs a window handle, so before the handle exists the height is applied
            // synchronously.
            if (!IsHandleCreated) {
                Height = QuickStylePreferredHeight(Width);
                return;
            }
            // Several font or DPI changes arriving before the queued call runs are coalesced into
            // one height update.
            if (_quickStyleHeightQueued) return;
            _quickStyleHeightQueued = true;
            BeginInvoke(new Action(() => {
                _quickStyleHeightQueued = false;
                // The control can be disposed between queueing and running this call.
                if (IsDisposed || Disposing) return;
                Height = QuickStylePreferredHeight(Width);
                PerformLayout();
            }));
        }

        public override Size GetPreferredSize(Size proposedSize) {
            if (editorTablePanel == null) return base.GetPreferredSize(proposedSize);
            // A proposed width of 0 means unconstrained, so the current width is used.
            var width = proposedSize.Width > 0 ? proposedSize.Width : Width;
            return new Size(width, QuickStylePreferredHeight(width));
        }

        private int QuickStylePreferredHeight(int width) {
            // The width is clamped to at least 1. For example, a Width of 10 with 12 pixels of
            // horizontal padding would otherwise ask the combo for a size at -2.
            var contentWidth = Math.Max(1, width - Padding.Horizontal - editorTablePanel!.Padding.Horizontal);
            var content = comboBox!.GetPreferredSize(new Size(contentWidth, 0));
            // For example, a combo preferred height of 24 plus 4 pixels of vertical padding gives
            // 28.
            return content.Height + Padding.Vertical + editorTablePanel.Padding.Vertical;
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
            // Any height passed by callers or the designer is replaced by the computed one. While
            // InitializeComponent runs, the panel is still null and the requested height is kept.
            if (editorTablePanel != null) height = QuickStylePreferredHeight(width);
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// A font change alters the combo's preferred height, so the metrics and height are
        /// recomputed.
        /// </summary>
        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            UpdateQuickStyleMetrics();
        }

        /// <summary>
        /// A DPI change rescales the font, so the height is recomputed after the parent has
        /// adjusted.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e) {
            base.OnDpiChangedAfterParent(e);
            UpdateQuickStyleMetrics();
        }

        /// <summary>
        /// Class to wrap text and QuickStyle data.
        /// </summary>
        private class CbiWrapper2 {

            #region Properties
            /// <summary>
            /// Gets or sets the text.
            /// </summary>
            /// <value>The text.</value>
            public string Text { private get; set; }

            /// <summary>
            /// Gets or sets the quick style tag.
            /// </summary>
            /// <value>The tag.</value>
            public QuickStyle? Tag { get; set; }
            #endregion

            #region Method: ToString
            /// <summary>
            /// Returns a <see cref="string" /> that represents this instance.
            /// </summary>
            /// <returns>A <see cref="string" /> that represents this instance.</returns>
            public override string ToString() {
                // zeigt in der Box den Text an:
                return this.Text;
            } // ToString
            #endregion


        } // CbiWrapper2
    }
} // ns
