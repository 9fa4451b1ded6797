/*
 * Runs the dialog that edits an AttributeStyleField's name and type and shows that type's advanced
 * settings in a property grid. Initialize must supply the field first: LoadField runs from the
 * Load handler, or at once if the handle already exists. LoadField fills the type list, copies the
 * field into the controls, then raises _isInitialized. Only after that does fillAdvancedSettings
 * write the controls back into the field, store it if it is still empty, and bind a type-specific
 * settings object. After loading, each type change rebuilds those settings, and OK copies the
 * controls into the field.
 */
#nullable enable

using DevExpress.XtraEditors.Controls;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using System;
using System.Windows.Forms;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Attributes
{
    /// <summary>
    /// Summary description for AttributeStyleFieldEditForm.
    /// </summary>
    public partial class AttributeStyleFieldEditForm : ExtendedFormBase
    {
        /// <summary>
        /// Stays false while controls are being filled, so SelectedIndexChanged cannot call
        /// fillAdvancedSettings. That call would write half-filled controls back into the field.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Set only by Initialize; LoadField reads its members, so Initialize must run before Load.
        /// </summary>
        private AttributeStyleField _styleField;

        #region Methods

        protected virtual void InitializeFieldInformation(AttributeStyleField field)
        {
            if (CheckHideInformationTabPage(informationTabPage))
                BindInformationsToPropertyGrid(field, propertyGrid);
        }

        protected virtual void StoreNewField(AttributeStyleField field)
        {
            field.StoreIfEmpty();
        }
        
        public AttributeStyleFieldEditForm()
        {
            InitializeComponent();
            // Must follow InitializeComponent because the tuples hold the button references. Once
            // the array is non-null, OnLayout applies the DPI-scaled minimum sizes, and
            // PerformLayout applies them now.
            _attributeButtonMetrics = ReadAttributeButtonMetrics();
            PerformLayout();
            // Must follow InitializeComponent, since it rearranges rows of the designer's
            // contentTablePanel.
            InitializeFieldIdentity();
            typeComboBox.QueryPopUp += (_, _) => ComboBoxLayoutHelper.FitPopupWidthToItems(typeComboBox);
        }

        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            typeComboBox.Properties.Items.Clear();
            // Distinct keeps one entry per value if several enum names share the same number.
            foreach (AttributeStyleFieldType attributeStyleFieldType in Enum.GetValues(typeof (AttributeStyleFieldType)).Cast<AttributeStyleFieldType>().Distinct())
            {
                var cbi = new ComboBoxItem
                {
                    Value = new CbiWrapper
                    {
                        Text = StringHelper.GetEnumDescription(attributeStyleFieldType, true),
                        Tag = attributeStyleFieldType
                    }
                };

                typeComboBox.Properties.Items.Add(cbi);
            }

		    InitializeFieldInformation(_styleField);
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();

            // Starts from the first item, so a type with no match in the list still leaves a
            // selection. A match then replaces it.
            typeComboBox.SelectedIndex = 0;
            foreach (CbiWrapper cbiWrapper in typeComboBox.Properties.Items)
            {
                if (((AttributeStyleFieldType)cbiWrapper.Tag) == _styleField.FieldType)
                {
                    typeComboBox.SelectedItem = cbiWrapper;
                    break;
                }
            }
            textBoxName.Text = _styleField.Name;
        }

        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();

            // The cast throws if nothing is selected; UpdateUI keeps OK disabled in that state.
            _styleField.FieldType = ((CbiWrapper) typeComboBox.SelectedItem).Tag;
            _styleField.Name = textBoxName.Text;
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // A name of only spaces trims to length 0 and keeps OK disabled.
            buttonOK.Enabled = textBoxName.Text.Trim().Length > 0
                               && (typeComboBox.SelectedItem is CbiWrapper
                                   );
        }
        #endregion

        #region EventHandlers

        private void AttributeStyleFieldEditForm_Load(object sender, EventArgs e)
        {
            WinFormsPersistanceHelper.RestoreState(this);
            // Runs after RestoreState, so the centred position replaces any restored location.
            CenterToParent();

            LoadField();
        }

        private void LoadField()
        {
            _isInitialized = false;

            advancedSettingsPropertyGrid.SelectedObject = null;
            
            InitiallyFillLists();
            FillItemToControls();

            _isInitialized = true;

            // Runs once, after the flag is raised, so the grid is built from fully filled
            // controls.
            fillAdvancedSettings();

            UpdateUI();
        }

        private void AttributeStyleFieldEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            WinFormsPersistanceHelper.SaveState(this);
        }

        #endregion

        #region Public

        public void Initialize(AttributeStyleField styleField)
        {
            ArgumentNullException.ThrowIfNull(styleField);

            _isInitialized = false;
            _styleField = styleField;

            // Before the handle exists, the Load handler loads the field instead.
            if (IsHandleCreated)
            {
                LoadField();
            }
        }

        #endregion

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();

            // Skipped during LoadField, where _isInitialized is still false.
            if (_isInitialized && typeComboBox.SelectedItem is CbiWrapper)
                fillAdvancedSettings();
        }

        private sealed class CbiWrapper
        {
            /// <summary>
            /// The getter is private, so only ToString reads the text, and it is what the combo
            /// displays.
            /// </summary>
            public string Text { private get; set; }

            public AttributeStyleFieldType Tag { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }

        private void fillAdvancedSettings()
        {
            FillControlsToItem();

            // An empty field gets a GUID name if it has none and is stored before its settings
            // object is created.
            if (_styleField.IsEmpty)
            {
                if (string.IsNullOrEmpty(_styleField.Name))
                    _styleField.Name = Guid.NewGuid().ToString();
                StoreNewField(_styleField);
            }

            // Clearing first makes the grid drop the old object before it binds the new one.
            advancedSettingsPropertyGrid.SelectedObject = null;
            advancedSettingsPropertyGrid.SelectedObject = AttributeStyleFieldTypeInfoBase.CreateByFieldType(_styleField);
            _fieldIdentity.Text = DescribeFieldIdentity(_styleField);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The button's DialogResult is OK, so the form closes after this copy.
            FillControlsToItem();
        }

        private void AttributeStyleFieldEditForm_Shown(object sender, EventArgs e)
        {
            // Deferred to Shown because focus needs the controls to be visible.
            textBoxName.Focus();
        }

        private void InitializeFieldIdentity()
        {
            _fieldIdentity = new DevExpress.XtraEditors.LabelControl
            {
                Name = "attributeFieldIdentity",
                AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical,
                Dock = DockStyle.Top,
                AccessibleName = Resources.AttributeProvenanceDetails
            };
            _fieldIdentity.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;

            // The new AutoSize row at index 2 pushes label3 from row 2 to 3 and the grid from row
            // 3 to 4. The identity label then fills row 2 across both columns.
            contentTablePanel.Rows.Insert(2, new DevExpress.Utils.Layout.TablePanelRow(
                DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            contentTablePanel.SetRow(label3, 3);
            contentTablePanel.SetRow(advancedSettingsPropertyGrid, 4);
            contentTablePanel.Controls.Add(_fieldIdentity);
            contentTablePanel.SetRow(_fieldIdentity, 2);
            contentTablePanel.SetColumn(_fieldIdentity, 0);
            contentTablePanel.SetColumnSpan(_fieldIdentity, 2);
        }

        /// <summary>
        /// Virtual so subclasses can change the identity text; the default delegates to the Excel
        /// import resolver.
        /// </summary>
        protected virtual string DescribeFieldIdentity(AttributeStyleField field)
        {
            return ExcelImportAttributeResolution.DescribeField(field);
        }
    }
}
