/*
 * Shows the current project's attribute styles in a drop-down, with a leading placeholder item
 * whose null Tag means "no style". Initialize stores the parent object and fills the list.
 * SelectedStyle fills the list on first use if Initialize never did, and Refill rebuilds the list
 * while keeping the current choice. While a fill runs, the _filling flag stops the combo box's own
 * index changes from reaching SelectedIndexChanged, and one event is raised after the fill
 * finishes. The editor's second button asks for confirmation and then resets the child styles of
 * the stored object in a background worker with a progress window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Progress;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.Main.Attributes
{
    [Designer("System.Windows.Forms.Design.ButtonBaseDesigner, System.Design")]
    public class AttributeStyleSelectControl : ExtendedUserControlBase
    {
        /// <summary>
        /// _filled turns true after the first fill completes. _filling is true only inside
        /// FillStyles. _firstItemIsInherited picks the placeholder text.
        /// </summary>
        private bool _filled, _filling, _firstItemIsInherited;

        /// <summary>
        /// Stays null until Initialize is called; the reset button passes it on as the parent.
        /// </summary>
        private IAttributeAware _quickStyleDefaultAware;

        private IContainer components;
        private MyComboBoxEdit comboBox;
        private TablePanel editorTablePanel;

        public AttributeStyleSelectControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default reads every style from the current project's attribute manager. Subclasses
        /// can supply another list.
        /// </summary>
        protected virtual IEnumerable<AttributeStyle> GetAvailableAttributeStyles()
        {
            return MainHost.Current.CurrentProject.AttributeManager.GetAllAttributeStyles();
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AttributeStyle SelectedStyle
        {
            get
            {
                // In the designer it returns null without filling, so the designer never queries
                // the project.
                if (DesignModeHelper.IsDesignMode)
                    return null;
                // A lazy fill has no preselection, so the placeholder at index 0 ends up selected.
                if (!_filled)
                {
                    FillStyles(null);
                }
                return CurrentSelectedStyle;
            }
        }

        /// <summary>
        /// Null when the placeholder is selected, because its wrapper has no Tag, and also when
        /// nothing is selected.
        /// </summary>
        private AttributeStyle CurrentSelectedStyle => (comboBox.SelectedItem as CbiWrapper2)?.Tag;

        public event EventHandler SelectedIndexChanged;

        public void Initialize(IAttributeAware quickStyleDefaultAware, AttributeStyle selectedStyle,
            bool firstItemIsInherited)
        {
            // Both fields are stored before filling because FillStyles reads _firstItemIsInherited
            // for the placeholder text.
            _quickStyleDefaultAware = quickStyleDefaultAware;
            _firstItemIsInherited = firstItemIsInherited;

            if (!DesignModeHelper.IsDesignMode)
            {
                FillStyles(selectedStyle);
            }
        }

        /// <summary>
        /// Reloads the style list while keeping the currently selected style.
        /// </summary>
        public void Refill()
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                FillStyles(CurrentSelectedStyle);
            }
        }

        private void FillStyles(AttributeStyle selectedStyle)
        {
            // The styles are read before the items are cleared, so if that query throws, the old
            // list stays untouched.
            var styles = GetAvailableAttributeStyles().ToArray();

            _filling = true;
            try
            {
                comboBox.Properties.Items.Clear();

                // Any parentheses around the resource text are trimmed and exactly one pair is
                // added back, so both "None" and "(None)" display as "(None)".
                comboBox.Properties.Items.Add(new ComboBoxItem()
                {
                    Value = new CbiWrapper2()
                    {
                        Text = "(" + (_firstItemIsInherited
                            ? Properties.Resources.InheritFromParent
                            : Properties.Resources.SR_TestResultEditForm_UpdateUI_None).Trim('(', ')') + ")"
                    }
                });

                // Stays 0, the placeholder, when selectedStyle is null or no ID matches. Matching
                // by ID finds the style in a freshly loaded list, and if several share an ID, the
                // last one wins. For example, with styles A, B, C and B preselected, the count
                // after adding B is 2, giving index 1.
                var selectedIndex = 0;
                foreach (var style in styles)
                {
                    comboBox.Properties.Items.Add(new ComboBoxItem()
                    {
                        Value = new CbiWrapper2()
                        {
                            Text = style.Name,
                            Tag = style
                        }
                    });
                    if (selectedStyle != null && selectedStyle.ID == style.ID)
                    {
                        selectedIndex = comboBox.Properties.Items.Count - 1;
                    }
                }

                // Set while _filling is true, so the handler does not forward this change.
                comboBox.SelectedIndex = selectedIndex;

                _filled = true;
            }
            finally
            {
                _filling = false;
            }

            // Raised once, outside the try, so only after a fill that succeeded, even when the
            // selection did not change.
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            return;
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_filling)
            {
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void comboBox_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Index 1 is the second EditorButton added in InitializeComponent.
            if (e.Button.Index == 1 && ConfirmResetChildAttributeStyles())
            {
                ResetChildAttributeStyles(_quickStyleDefaultAware);
            }
        }

        /// <summary>
        /// Button2 (No) is the default, so pressing Enter cancels. The method returns true only for
        /// Yes.
        /// </summary>
        protected virtual bool ConfirmResetChildAttributeStyles()
        {
            return MyMessageBox.Show(new MyMessageBoxInformation()
            {
                Owner = Form.ActiveForm,
                Text = Properties.Resources.ConfirmResetAttributeStyleChildren,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Reset)
            .SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel)) == DialogResult.Yes;
        }

        protected virtual void ResetChildAttributeStyles(IAttributeAware parent)
        {
            // The reset cannot be cancelled, and the progress window appears only if the work
            // takes longer than the default delay.
            var parameters = new BackgroundWorkerLongProgressGuiParameters()
            {
                Worker = (_, __) =>
                {
                    new AttributeStyleResetController(MainHost.Current.CurrentProject).ResetAllChildren(parent);
                },
                CancellationMode = ProgressCancellationMode.NotCancelable,
                OwnerForm = this,
                ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay
            };
            using (new BackgroundWorkerLongProgressGui(parameters))
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(AttributeStyleSelectControl));
            var serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.editorTablePanel = new TablePanel();
            ((ISupportInitialize)(this.editorTablePanel)).BeginInit();
            this.comboBox = new MyComboBoxEdit();
            ((ISupportInitialize)(this.comboBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox
            // 
            resources.ApplyResources(this.comboBox, "comboBox");
            this.comboBox.Name = "comboBox";
            this.comboBox.Properties.AccessibleDescription = resources.GetString("comboBox.Properties.AccessibleDescription");
            this.comboBox.Properties.AccessibleName = resources.GetString("comboBox.Properties.AccessibleName");
            this.comboBox.Properties.Appearance.Font = ((Font)(resources.GetObject("comboBox.Properties.Appearance.Font")));
            this.comboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("comboBox.Properties.Appearance.GradientMode")));
            this.comboBox.Properties.Appearance.Image = ((Image)(resources.GetObject("comboBox.Properties.Appearance.Image")));
            this.comboBox.Properties.Appearance.Options.UseFont = true;
            this.comboBox.Properties.AutoHeight = ((bool)(resources.GetObject("comboBox.Properties.AutoHeight")));
            resources.ApplyResources(serializableAppearanceObject1, "serializableAppearanceObject1");
            this.comboBox.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("comboBox.Properties.Buttons")))),
                new EditorButton(((ButtonPredefines)(resources.GetObject("comboBox.Properties.Buttons1"))),
                    resources.GetString("comboBox.Properties.Buttons2"),
                    ((int)(resources.GetObject("comboBox.Properties.Buttons3"))),
                    ((bool)(resources.GetObject("comboBox.Properties.Buttons4"))),
                    ((bool)(resources.GetObject("comboBox.Properties.Buttons5"))),
                    ((bool)(resources.GetObject("comboBox.Properties.Buttons6"))),
                    ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("comboBox.Properties.Buttons7"))),
                    ((Image)(resources.GetObject("comboBox.Properties.Buttons8"))),
                    new DevExpress.Utils.KeyShortcut(Keys.None),
                    serializableAppearanceObject1,
                    resources.GetString("comboBox.Properties.Buttons9"),
                    resources.GetObject("comboBox.Properties.Buttons10"),
                    ((DevExpress.Utils.SuperToolTip)(resources.GetObject("comboBox.Properties.Buttons11"))),
                    ((bool)(resources.GetObject("comboBox.Properties.Buttons12"))))});
            this.comboBox.Properties.DropDownRows = 20;
            this.comboBox.Properties.NullValuePrompt = resources.GetString("comboBox.Properties.NullValuePrompt");
            this.comboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("comboBox.Properties.NullValuePromptShowForEmptyValue")));
            this.comboBox.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            this.comboBox.SelectedIndexChanged += new EventHandler(this.comboBox_SelectedIndexChanged);
            this.comboBox.ButtonClick += new ButtonPressedEventHandler(this.comboBox_ButtonClick);
            this.comboBox.QueryPopUp += new CancelEventHandler(this.ComboBox_QueryPopUp);
            // 
            // AttributeStyleSelectControl
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.Font = ((Font)(resources.GetObject("AttributeStyleSelectControl.Appearance.Font")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("AttributeStyleSelectControl.Appearance.GradientMode")));
            this.Appearance.Image = ((Image)(resources.GetObject("AttributeStyleSelectControl.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.editorTablePanel);
            // 
            // editorTablePanel
            // 
            this.editorTablePanel.Name = "editorTablePanel";
            this.editorTablePanel.Dock = DockStyle.Top;
            this.editorTablePanel.AutoSize = true;
            this.editorTablePanel.Padding = Padding.Empty;
            this.editorTablePanel.Margin = Padding.Empty;
            this.editorTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
            this.editorTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
            this.editorTablePanel.Controls.Add(this.comboBox);
            this.editorTablePanel.SetRow(this.comboBox, 0);
            this.editorTablePanel.SetColumn(this.comboBox, 0);
            this.comboBox.Dock = DockStyle.Top;
            this.comboBox.Margin = Padding.Empty;
            this.comboBox.MinimumSize = Size.Empty;
            this.comboBox.MaximumSize = Size.Empty;
            this.comboBox.Properties.AutoHeight = true;
            ((ISupportInitialize)(this.editorTablePanel)).EndInit();
            this.Name = "AttributeStyleSelectControl";
            ((ISupportInitialize)(this.comboBox.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        private class CbiWrapper2
        {
            /// <summary>
            /// The getter is private, so only ToString reads the text, and that is what the combo
            /// box displays.
            /// </summary>
            public string Text { private get; set; }
            public AttributeStyle Tag { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            if (editorTablePanel == null)
                return base.GetPreferredSize(proposedSize);

            // A proposed width of 0 or less, for example (0,0) during auto-sizing, falls back to
            // the current Width. The height is the table panel's height at that width plus the
            // vertical padding.
            var width = proposedSize.Width > 0 ? proposedSize.Width : Width;
            return new Size(width, editorTablePanel.GetPreferredSize(new Size(width, 0)).Height + Padding.Vertical);
        }

        private void ComboBox_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The popup is refitted to the item widths each time before it opens.
            Helper.ExtendedControl.ComboBoxLayoutHelper.FitPopupWidthToItems(comboBox);
        }
    }
}
