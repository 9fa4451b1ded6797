/*
 * Edits the current project's default attribute style for each element in a two-column grid. Fill
 * puts every available style into a combo box, with an empty entry first, and binds wrappers of
 * the settings entries as grid rows, sorted by element text. Store commits any open cell edit and
 * then writes the wrapped settings back and persists them. On load, both InitiallyFillLists and
 * FillItemToControls call Fill, so the lists are rebuilt twice. Rows wrap the settings objects
 * themselves, so a combo choice changes the underlying entry at once.
 */
using DevExpress.Utils.Layout;
using DevExpress.XtraBars.Navigation;
using ExtendedControlsLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main.Attributes
{
    public class AttributeDefaultStylesEditUserControl : Helper.Base.ExtendedUserControlBase
    {
        private System.ComponentModel.IContainer components;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl settingsGridControl;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView settingsGridView;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox roleRepositoryItemComboBox;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit textRepositoryItemMemoEdit;

        /// <summary>
        /// These three virtual members are the only code here that reaches MainHost, so an override
        /// can supply or save styles elsewhere.
        /// </summary>
        protected virtual IEnumerable<AttributeStyle> GetAvailableAttributeStyles() => MainHost.Current.CurrentProject.AttributeManager.GetAllAttributeStyles();
        protected virtual IEnumerable<ProjectSettingsAttributeStyle> GetDefaultStyleSettings() => MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.All;
        protected virtual void SaveDefaultStyleSettings(IEnumerable<ProjectSettingsAttributeStyle> settings)
        {
            MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.All = settings;
            MainHost.Current.CurrentProject.Settings.Store();
        }

        public AttributeDefaultStylesEditUserControl()
        {
            InitializeComponent();
        }

        public override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            if (!DesignModeHelper.IsDesignMode)
                Fill();
        }

        public override void FillItemToControls()
        {
            base.FillItemToControls();
            if (!DesignModeHelper.IsDesignMode)
                Fill();
        }

        public override void FillControlsToItem()
        {
            base.FillControlsToItem();
            if (!DesignModeHelper.IsDesignMode)
                Store();
        }


        /// <summary>
        /// Fills the lists, then the item, then refreshes the UI, in that order; in design mode
        /// nothing runs.
        /// </summary>
        private void AttributeDefaultStylesEditUserControl_Load(object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                InitiallyFillLists();
                FillItemToControls();
                UpdateUI();
            }
        }

        public void Fill()
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                var availableStyles = GetAvailableAttributeStyles()
                    .Select(s => new AttributeStyleInListModel
                    {
                        Style = s
                    })
                    .ToList();
                // The null-style entry at index 0 lets the user clear a default and is listed
                // first.
                availableStyles.Insert(0, new AttributeStyleInListModel { Style = null });

                roleRepositoryItemComboBox.Items.Clear();
                roleRepositoryItemComboBox.Items.AddRange([.. availableStyles.Cast<object>()]);

                var settings = GetDefaultStyleSettings()
                    .Select(s => new AttributeDefaultStyleWrapper(s))
                    .ToList();
                // Rows are ordered case-insensitively by their displayed element text, for example
                // "body" before "Heading".
                settings.Sort((x, y) => x.Element.CompareNoCase(y.Element));
                settingsGridControl.DataSource = settings;
            }
        }

        public void Store()
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                // PostEditor and UpdateCurrentRow push a combo value still in the editor into its
                // wrapper; without them the last change before saving could be lost.
                settingsGridView.PostEditor();
                settingsGridView.UpdateCurrentRow();
                // Fill sets DataSource to a list of wrappers; if Fill has not run, the pattern
                // fails and nothing is saved.
                if (settingsGridControl.DataSource is IEnumerable<AttributeDefaultStyleWrapper> wrappers)
                    SaveDefaultStyleSettings(wrappers
                        .Select(w => w.Item)
                        .ToArray());
            }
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeDefaultStylesEditUserControl));
            settingsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            settingsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            roleRepositoryItemComboBox = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            ((System.ComponentModel.ISupportInitialize)settingsGridControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)settingsGridView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)roleRepositoryItemComboBox).BeginInit();
            contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            textRepositoryItemMemoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            ((System.ComponentModel.ISupportInitialize)contentTablePanel).BeginInit();
            ((System.ComponentModel.ISupportInitialize)textRepositoryItemMemoEdit).BeginInit();
            SuspendLayout();
            // 
            // settingsGridControl
            // 
            resources.ApplyResources(settingsGridControl, "settingsGridControl");
            settingsGridControl.MainView = settingsGridView;
            settingsGridControl.Name = "settingsGridControl";
            settingsGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { roleRepositoryItemComboBox });
            settingsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { settingsGridView });
            // 
            // settingsGridView
            // 
            settingsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { gridColumn1, gridColumn2 });
            resources.ApplyResources(settingsGridView, "settingsGridView");
            settingsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
            settingsGridView.GridControl = settingsGridControl;
            settingsGridView.Name = "settingsGridView";
            settingsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            settingsGridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            settingsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            settingsGridView.OptionsCustomization.AllowFilter = false;
            settingsGridView.OptionsCustomization.AllowGroup = false;
            settingsGridView.OptionsDetail.EnableMasterViewMode = false;
            settingsGridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            settingsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            settingsGridView.OptionsView.ShowGroupPanel = false;
            settingsGridView.OptionsView.ShowIndicator = false;
            // 
            // gridColumn1
            // 
            gridColumn1.AppearanceCell.Options.UseTextOptions = true;
            gridColumn1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(gridColumn1, "gridColumn1");
            gridColumn1.FieldName = "Element";
            gridColumn1.Name = "gridColumn1";
            gridColumn1.OptionsColumn.AllowEdit = false;
            // 
            // gridColumn2
            // 
            gridColumn2.AppearanceCell.Options.UseTextOptions = true;
            gridColumn2.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(gridColumn2, "gridColumn2");
            gridColumn2.ColumnEdit = roleRepositoryItemComboBox;
            gridColumn2.FieldName = "RoleWrapper";
            gridColumn2.Name = "gridColumn2";
            // 
            // roleRepositoryItemComboBox
            // 
            resources.ApplyResources(roleRepositoryItemComboBox, "roleRepositoryItemComboBox");
            roleRepositoryItemComboBox.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("roleRepositoryItemComboBox.Buttons")) });
            roleRepositoryItemComboBox.Name = "roleRepositoryItemComboBox";
            roleRepositoryItemComboBox.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // AttributeDefaultStylesEditUserControl
            // 
            Appearance.Font = (System.Drawing.Font)resources.GetObject("AttributeDefaultStylesEditUserControl.Appearance.Font");
            Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            AutoScaleDimensions = new System.Drawing.SizeF(7f, 17f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(settingsGridControl);
            Name = "AttributeDefaultStylesEditUserControl";
            Load += AttributeDefaultStylesEditUserControl_Load;
            // 
            // contentTablePanel
            // 
            Controls.Add(contentTablePanel);
            contentTablePanel.Name = "contentTablePanel";
            contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            contentTablePanel.Padding = new System.Windows.Forms.Padding(12);
            contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            contentTablePanel.Controls.Add(settingsGridControl);
            contentTablePanel.SetColumn(settingsGridControl, 0);
            contentTablePanel.SetRow(settingsGridControl, 0);
            settingsGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            settingsGridControl.Margin = System.Windows.Forms.Padding.Empty;
            // 
            // textRepositoryItemMemoEdit
            // 
            settingsGridControl.RepositoryItems.Add(textRepositoryItemMemoEdit);
            textRepositoryItemMemoEdit.Name = "textRepositoryItemMemoEdit";
            textRepositoryItemMemoEdit.WordWrap = true;
            textRepositoryItemMemoEdit.ReadOnly = true;
            gridColumn1.ColumnEdit = textRepositoryItemMemoEdit;
            gridColumn2.ColumnEdit = textRepositoryItemMemoEdit;
            gridColumn1.Width = 180;
            gridColumn2.Width = 340;
            settingsGridView.OptionsView.RowAutoHeight = true;
            settingsGridView.CustomRowCellEditForEditing += SettingsGridView_CustomRowCellEditForEditing;
            roleRepositoryItemComboBox.QueryPopUp += RoleRepositoryItemComboBox_QueryPopUp;
            ((System.ComponentModel.ISupportInitialize)contentTablePanel).EndInit();
            ((System.ComponentModel.ISupportInitialize)textRepositoryItemMemoEdit).EndInit();
            ((System.ComponentModel.ISupportInitialize)settingsGridControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)settingsGridView).EndInit();
            ((System.ComponentModel.ISupportInitialize)roleRepositoryItemComboBox).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// InitializeComponent gives both columns the read-only word-wrapping memo editor for
        /// display, so this swaps in the style combo box only while a cell in the role column is
        /// being edited.
        /// </summary>
        private void SettingsGridView_CustomRowCellEditForEditing(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            if (e.Column == gridColumn2)
            {
                e.RepositoryItem = roleRepositoryItemComboBox;
            }
        }

        /// <summary>
        /// Widens the popup to fit its entries before it opens.
        /// </summary>
        private void RoleRepositoryItemComboBox_QueryPopUp(object sender, CancelEventArgs e)
        {
            if (sender is DevExpress.XtraEditors.ComboBoxEdit comboBox)
            {
                ComboBoxLayoutHelper.FitPopupWidthToItems(comboBox);
            }
        }
    }

    /// <summary>
    /// One grid row that reads and writes one settings entry directly rather than a copy.
    /// </summary>
    sealed class AttributeDefaultStyleWrapper(ProjectSettingsAttributeStyle item)
    {
        public ProjectSettingsAttributeStyle Item { get; } = item;
        public string Element => Item.StyleFor.GetEnumDescription(true);
        public AttributeStyle? Role
        {
            get => Item.StyleValue;
            set => Item.StyleValue = value;
        }
        /// <summary>
        /// The getter builds a new list model on every read; the setter maps a null selection, or
        /// the empty entry, to no style.
        /// </summary>
        public AttributeStyleInListModel? RoleWrapper
        {
            get => new AttributeStyleInListModel
            {
                Style = Role
            };
            set => Item.StyleValue = value?.Style;
        }
    }
}
