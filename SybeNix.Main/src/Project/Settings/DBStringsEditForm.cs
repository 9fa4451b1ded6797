/*
 * Shows the current project's stored DB strings in an editable grid and stores every row when OK
 * is clicked. The constructor runs the designer setup and then moves the footer into a single row.
 * On Load the form restores its saved size, centers itself and binds the grid to the collection
 * from GetStoredDBStrings. Saving casts the grid's DataSource back to that collection, so fillGrid
 * must have run before OK is clicked.
 */
#nullable disable
using System;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Strings;

namespace SybeNix.Main.Project.Settings
{
    public partial class DBStringsEditForm : ExtendedFormBase
    {
        protected virtual DBStringCollection GetStoredDBStrings()
        {
            return MainHost.Current.CurrentProject.DBStringManager.GetDBStrings();
        }

        public DBStringsEditForm()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it repositions the footer controls that
            // InitializeComponent creates and places.
            InitializeDbStringsLayout();
        }

        private void DBStringsEditForm_Load(object sender, EventArgs e)
        {
            DialogTableLayout.LoadWithOriginalSize(this, typeof(DBStringsEditForm), new System.Drawing.Size(634, 461), () => { });
            CenterToParent();
            InitiallyFillLists();
            FillItemToControls();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // OKButton has DialogResult.OK, so the form closes after this handler returns, and the
            // rows are stored before it does.
            FillControlsToItem();
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();

            fillGrid();
        }

        protected override void FillControlsToItem()
        {
            // Each row in the bound collection is stored with a null argument, whether or not it
            // was edited.
            base.FillControlsToItem();

            ((DBStringCollection)stringsGridControl.DataSource).ForEach(s => s.Store(null));
        }

        private void fillGrid()
        {
            var list = GetStoredDBStrings();
            stringsGridControl.DataSource = list;
        }

        private void stringsGridView_RowUpdated(object sender, DevExpress.XtraGrid.Views.Base.RowObjectEventArgs e)
        {
            UpdateUI();
        }

        private void InitializeDbStringsLayout()
        {
            // The designer put the label in row 0 across all three columns, with the buttons in
            // row 1. Here a single row holds the label in the relative-width column and the
            // buttons in the two auto-size columns.
            footerTablePanel.Rows.Clear();
            footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            footerTablePanel.SetRow(labelControl2, 0);
            footerTablePanel.SetColumn(labelControl2, 0);
            footerTablePanel.SetColumnSpan(labelControl2, 1);
            footerTablePanel.SetRow(OKButton, 0);
            footerTablePanel.SetRow(buttonCancel, 0);
            labelControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            labelControl2.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
            labelControl2.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            OKButton.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
            buttonCancel.Margin = System.Windows.Forms.Padding.Empty;
            formBottomPanel1.Padding = new System.Windows.Forms.Padding(15);

            ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton[] buttons = new[]
            {
                OKButton,
                buttonCancel
            };
            foreach (var button in buttons)
            {
                // Sets each button's minimum size from the size stored in the form's resources.
                DialogTableLayout.KeepLogicalButtonMinimum(button, DialogTableLayout.ResourceButtonSize(typeof(DBStringsEditForm), button));
            }
        }
    }
}
