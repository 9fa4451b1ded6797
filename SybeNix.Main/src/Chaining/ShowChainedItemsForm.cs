/*
 * Shows the items chained to one element in a read-only grid and lets the user jump to a selected
 * item or remove its link. The caller passes the element to Initialize before showing the form. On
 * Load the form restores its size, fills the grid with Wrapper rows built from ReadChainedItems,
 * and sets the buttons from the selection in UpdateUI. After the form closes, the caller reads
 * ObjectToGoTo, which is set together with DialogResult.OK, and SomethingChanged, which is set
 * after a removal. Handle creation, font, DPI, Shown and button-text changes all go through
 * QueueChainMetrics, which merges them into one deferred pass that rebuilds fonts, margins, column
 * widths and the minimum form size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.RuntimeWindowsMain.Code.UI;
using SybeNix.Main.Tools.Introductions;
using Control = System.Windows.Forms.Control;

namespace SybeNix.Main.Chaining
{
    public class ShowChainedItemsForm : ExtendedFormBase
    {
        /// <summary>
        /// Grid row adapter. Its property names must match the FieldName strings of the columns, so
        /// renaming one breaks that column's binding.
        /// </summary>
        private class Wrapper
        {
            public Wrapper(IChainElement chainElement)
            {
                ChainElement = chainElement;
            }

            public IChainElement ChainElement { get; }

            public int ChainItemID
            {
                get { return ChainElement.ChainItemID; }
            }

            public string ChainItemName
            {
                get { return ChainElement.ChainItemName; }
            }

            public string ChainItemUserReadableType
            {
                get { return ChainElement.ChainItemUserReadableType; }
            }

            public string ChainItemVisualParentPath
            {
                get { return ChainElement.ChainItemVisualParentPath; }
            }

            /// <summary>
            /// Joins the review edit state, used only when the element is IReviewable, with the
            /// custom status, and trims the result. Review state "Open" with a null custom status
            /// gives "Open"; neither value gives an empty string.
            /// </summary>
            public string UserReadableReviewItemEditState
            {
                get
                {
                    var custom = ChainElement.ChainItemCustomStatus ?? string.Empty;
                    var reviewable = ChainElement as SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable;
                    return ((reviewable == null ? string.Empty : reviewable.UserReadableReviewItemEditState) + " " + custom).Trim();
                }
            }
        }
        /// <summary>
        /// The element whose chain is shown, set by Initialize. fill, UpdateUI and
        /// IsCurrentChainElement read it without a null check, so it must be set before Load.
        /// </summary>
        private IChainElement _chainElement;

        private IContainer components;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panel3;
        private DevExpress.Utils.Layout.TablePanel chainedItemsTablePanel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonGotoItem;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl itemsGridControl;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView itemsGridView;
        private GridColumn idGridColumn;
        private GridColumn nameGridColumn;
        private GridColumn typeGridColumn;
        private GridColumn pathGridColumn;
        private GridColumn statusGridColumn;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDelete;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        /// <summary>
        /// True while a metrics pass is queued, so several triggers before it runs produce only one
        /// pass; the pass's finally block clears it.
        /// </summary>
        private bool _chainMetricsQueued;
        /// <summary>
        /// Bold copy of the form font for the current element's row. Each metrics pass replaces it,
        /// and the form's Disposed handler disposes the last one.
        /// </summary>
        private Font _currentChainFont;
        private DevExpress.Utils.Layout.TablePanel _chainFooter;
        /// <summary>
        /// Starts as a no-op so a metrics pass can call it unconditionally; InitializeChainFooter
        /// replaces it with the measuring action from ResourceButtonSizes.Bind.
        /// </summary>
        private Action _measureChainActions = () => { };

        public ShowChainedItemsForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it moves and restyles the controls the
            // designer code creates.
            InitializeChainLayout();
            if (!DesignModeHelper.IsDesignMode)
                itemsGridView.OptionsBehavior.AllowPixelScrolling = DefaultBoolean.True;
        }

        public DBObjectBase ObjectToGoTo { get; private set; }
        public bool SomethingChanged { get; private set; }

        public void Initialize(IChainElement chainElement)
        {
            _chainElement = chainElement;
        }

        private void ShowLinkedItemsForm_Load(object sender, EventArgs e)
        {
            // The saved size is restored before the metrics pass is queued and before the grid is
            // filled, so the deferred pass measures the final font and size.
            ResourceFormSize.ApplyStartAndMinimum(this, typeof(ShowChainedItemsForm), new Size(654, 411), new Size(500, 450), () => this.RestoreState());
            PresetLayout.RemeasureActions(this);
            QueueChainMetrics();
            InitiallyFillLists();
            this.CenterToParent();
            FillItemToControls();
            UpdateUI();
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            fill();
            UpdateUI();
        }

        private void fill()
        {
            // Each call replaces the data source with a fresh array snapshot, so a removed link
            // disappears and the previous selection is not kept.
            itemsGridControl.DataSource = ReadChainedItems(_chainElement).Select(i => new Wrapper(i)).ToArray();
        }

        public override void UpdateUI()
        {
            // Grid selection and focus events can reach this during teardown, so it returns early
            // once disposal has started.
            if (IsDisposed || Disposing)
                return;

            base.UpdateUI();

            // Both buttons act on exactly one selected row; no selection or several selected rows
            // disables both.
            if (itemsGridView.GetSelectedDataRowCount() == 1)
            {
                var element = ((Wrapper)itemsGridView.GetRow(itemsGridView.GetSelectedRows()[0])).ChainElement;
                buttonGotoItem.Enabled = element.IsHotLinkable;
                // Delete stays disabled for the row that is the shown element itself. That row is
                // matched on both ID and table name, so an item from another table with the same
                // ID can still be deleted.
                buttonDelete.Enabled = _chainElement.ChainItemID != element.ChainItemID || _chainElement.ChainItemTableName != element.ChainItemTableName;
            }
            else
            {
                buttonGotoItem.Enabled = false;
                buttonDelete.Enabled = false;
            }
        }

        private void buttonGotoItem_Click(object sender, EventArgs e)
        {
            // Relies on a selected row existing; UpdateUI enables this button only when exactly
            // one row is selected.
            var row = itemsGridView.GetRow(itemsGridView.GetSelectedRows()[0]);
            if (row != null)
            {
                // Set before DialogResult so the caller can read it as soon as the modal call
                // returns OK.
                ObjectToGoTo = (DBObjectBase)((Wrapper)row).ChainElement;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void workbookGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        private void workbookGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        private void itemsGridView_DoubleClick(object sender, EventArgs e)
        {
            var gridView = itemsGridView;
            // Hit-tests the current cursor position in grid coordinates, so double-clicks on
            // headers or empty space do nothing.
            var hit = gridView.CalcHitInfo(itemsGridControl.PointToClient(Control.MousePosition));

            if (hit.InRow && hit.InRowCell)
            {
                // Focusing the grid and refreshing the buttons first makes the Enabled check below
                // reflect the row that was just double-clicked.
                gridView.GridControl.Focus();
                gridView.GridControl.Select();
                UpdateUI();

                if (buttonGotoItem.Enabled)
                    buttonGotoItem.PerformClick();
            }
        }

        private void ShowLinkedItemsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SaveState();
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // The removal introduction may appear before the confirmation box.
            ShowChainIntroduction(true);

            // The No button is the default, so pressing Enter does not remove the link.
            if (MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = this,
                Text = Resources.ConfirmDeleteLink,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }.SetButtonText(DialogResult.Yes, Resources.SR_Delete)
                .SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes)
            {
                // The row is read again after the dialog closes; the modal box does not change the
                // grid selection.
                var linkedItem = ((Wrapper)itemsGridView.GetRow(itemsGridView.GetSelectedRows()[0])).ChainElement;
                RemoveChainedItem(_chainElement, linkedItem);
                // The flag is set before the refill so the caller learns of the change even if
                // nothing else happens in the dialog.
                SomethingChanged = true;
                fill();
                UpdateUI();
            }
        }

        private void itemsGridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            // Negative row handles are skipped because they do not refer to data rows. Only the
            // row of the shown element matches IsCurrentChainElement.
            if (e.RowHandle >= 0 && sender is GridView view && view.GetRow(e.RowHandle) is Wrapper row && IsCurrentChainElement(row.ChainElement))
            {
                // Falls back to the form font if no metrics pass has run yet; HighPriority lets
                // this font override other row appearance.
                e.Appearance.Font = _currentChainFont ?? Font;
                e.HighPriority = true;
            }
        }

        private void ShowLinkedItemsForm_Shown(object sender, EventArgs e)
        {
            // On first display the non-removal introduction is offered.
            ShowChainIntroduction(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowChainedItemsForm));
            this.panel3 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.itemsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.itemsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.idGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.nameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.typeGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.statusGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.pathGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonGotoItem = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.panel3)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itemsGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel3.Appearance.BackColor")));
            this.panel3.Appearance.FontSizeDelta = ((int)(resources.GetObject("panel3.Appearance.FontSizeDelta")));
            this.panel3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panel3.Appearance.FontStyleDelta")));
            this.panel3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panel3.Appearance.GradientMode")));
            this.panel3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panel3.Appearance.Image")));
            this.panel3.Appearance.Options.UseBackColor = true;
            this.panel3.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panel3.Controls.Add(this.itemsGridControl);
            this.panel3.Name = "panel3";
            resources.ApplyResources(this.itemsGridControl, "itemsGridControl");
            this.itemsGridControl.Cursor = System.Windows.Forms.Cursors.Default;
            this.itemsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("itemsGridControl.EmbeddedNavigator.AccessibleDescription");
            this.itemsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("itemsGridControl.EmbeddedNavigator.AccessibleName");
            this.itemsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("itemsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            this.itemsGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("itemsGridControl.EmbeddedNavigator.Anchor")));
            this.itemsGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("itemsGridControl.EmbeddedNavigator.BackgroundImage")));
            this.itemsGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("itemsGridControl.EmbeddedNavigator.BackgroundImageLayout")));
            this.itemsGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("itemsGridControl.EmbeddedNavigator.ImeMode")));
            this.itemsGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("itemsGridControl.EmbeddedNavigator.MaximumSize")));
            this.itemsGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("itemsGridControl.EmbeddedNavigator.TextLocation")));
            this.itemsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("itemsGridControl.EmbeddedNavigator.ToolTip");
            this.itemsGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("itemsGridControl.EmbeddedNavigator.ToolTipIconType")));
            this.itemsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("itemsGridControl.EmbeddedNavigator.ToolTipTitle");
            this.itemsGridControl.MainView = this.itemsGridView;
            this.itemsGridControl.Name = "itemsGridControl";
            this.itemsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.itemsGridView});
            resources.ApplyResources(this.itemsGridView, "itemsGridView");
            this.itemsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.idGridColumn,
            this.nameGridColumn,
            this.typeGridColumn,
            this.statusGridColumn,
            this.pathGridColumn});
            this.itemsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.itemsGridView.GridControl = this.itemsGridControl;
            this.itemsGridView.Name = "itemsGridView";
            this.itemsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.itemsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.itemsGridView.OptionsBehavior.Editable = false;
            this.itemsGridView.OptionsCustomization.AllowFilter = false;
            this.itemsGridView.OptionsCustomization.AllowGroup = false;
            this.itemsGridView.OptionsDetail.EnableMasterViewMode = false;
            this.itemsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.itemsGridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.itemsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.itemsGridView.OptionsView.ShowGroupPanel = false;
            this.itemsGridView.OptionsView.ShowIndicator = false;
            this.itemsGridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.itemsGridView_RowStyle);
            this.itemsGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.workbookGridView_SelectionChanged);
            this.itemsGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.workbookGridView_FocusedRowChanged);
            this.itemsGridView.DoubleClick += new System.EventHandler(this.itemsGridView_DoubleClick);
            // 
            // idGridColumn
            // 
            resources.ApplyResources(this.idGridColumn, "idGridColumn");
            this.idGridColumn.FieldName = "ChainItemID";
            this.idGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("idGridColumn.ImageOptions.ImageIndex")));
            this.idGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("idGridColumn.ImageOptions.SvgImage")));
            this.idGridColumn.MaxWidth = 60;
            this.idGridColumn.MinWidth = 60;
            this.idGridColumn.Name = "idGridColumn";
            this.idGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // nameGridColumn
            // 
            this.nameGridColumn.AppearanceCell.FontSizeDelta = ((int)(resources.GetObject("nameGridColumn.AppearanceCell.FontSizeDelta")));
            this.nameGridColumn.AppearanceCell.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("nameGridColumn.AppearanceCell.FontStyleDelta")));
            this.nameGridColumn.AppearanceCell.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("nameGridColumn.AppearanceCell.GradientMode")));
            this.nameGridColumn.AppearanceCell.Image = ((System.Drawing.Image)(resources.GetObject("nameGridColumn.AppearanceCell.Image")));
            this.nameGridColumn.AppearanceCell.Options.UseTextOptions = true;
            this.nameGridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.nameGridColumn, "nameGridColumn");
            this.nameGridColumn.FieldName = "ChainItemName";
            this.nameGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("nameGridColumn.ImageOptions.ImageIndex")));
            this.nameGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("nameGridColumn.ImageOptions.SvgImage")));
            this.nameGridColumn.Name = "nameGridColumn";
            this.nameGridColumn.OptionsColumn.AllowEdit = false;
            // 
            // typeGridColumn
            // 
            resources.ApplyResources(this.typeGridColumn, "typeGridColumn");
            this.typeGridColumn.FieldName = "ChainItemUserReadableType";
            this.typeGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("typeGridColumn.ImageOptions.ImageIndex")));
            this.typeGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("typeGridColumn.ImageOptions.SvgImage")));
            this.typeGridColumn.MinWidth = 10;
            this.typeGridColumn.Name = "typeGridColumn";
            this.typeGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // statusGridColumn
            // 
            resources.ApplyResources(this.statusGridColumn, "statusGridColumn");
            this.statusGridColumn.FieldName = "UserReadableReviewItemEditState";
            this.statusGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("statusGridColumn.ImageOptions.ImageIndex")));
            this.statusGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("statusGridColumn.ImageOptions.SvgImage")));
            this.statusGridColumn.Name = "statusGridColumn";
            this.statusGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // pathGridColumn
            // 
            resources.ApplyResources(this.pathGridColumn, "pathGridColumn");
            this.pathGridColumn.FieldName = "ChainItemVisualParentPath";
            this.pathGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("pathGridColumn.ImageOptions.ImageIndex")));
            this.pathGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("pathGridColumn.ImageOptions.SvgImage")));
            this.pathGridColumn.Name = "pathGridColumn";
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Appearance.Font")));
            this.buttonDelete.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonDelete.Appearance.FontSizeDelta")));
            this.buttonDelete.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonDelete.Appearance.FontStyleDelta")));
            this.buttonDelete.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonDelete.Appearance.GradientMode")));
            this.buttonDelete.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelete.Appearance.Image")));
            this.buttonDelete.Appearance.Options.UseFont = true;
            this.buttonDelete.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonDelete.ImageOptions.ImageIndex")));
            this.buttonDelete.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonDelete.ImageOptions.SvgImage")));
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.WantDrawFocusRectangle = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            resources.ApplyResources(this.buttonGotoItem, "buttonGotoItem");
            this.buttonGotoItem.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonGotoItem.Appearance.Font")));
            this.buttonGotoItem.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonGotoItem.Appearance.FontSizeDelta")));
            this.buttonGotoItem.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonGotoItem.Appearance.FontStyleDelta")));
            this.buttonGotoItem.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonGotoItem.Appearance.GradientMode")));
            this.buttonGotoItem.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonGotoItem.Appearance.Image")));
            this.buttonGotoItem.Appearance.Options.UseFont = true;
            this.buttonGotoItem.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.buttonGotoItem.ImageToTextIndent = 6;
            this.buttonGotoItem.ImageOptions.Image = null;
            this.buttonGotoItem.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("navigate_right", false);
            this.buttonGotoItem.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            this.buttonGotoItem.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.None;
            this.buttonGotoItem.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonGotoItem.ImageOptions.ImageIndex")));
            this.buttonGotoItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonGotoItem.ImageOptions.SvgImage")));
            this.buttonGotoItem.Name = "buttonGotoItem";
            this.buttonGotoItem.WantDrawFocusRectangle = true;
            this.buttonGotoItem.Click += new System.EventHandler(this.buttonGotoItem_Click);
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
            this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
            this.barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager;
            this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager;
            this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager;
            this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager;
            this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Controls.Add(this.buttonDelete);
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonGotoItem);
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // ShowChainedItemsForm
            // 
            this.AcceptButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("ShowChainedItemsForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ShowChainedItemsForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ShowChainedItemsForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ShowChainedItemsForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShowChainedItemsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ShowLinkedItemsForm_FormClosing);
            this.Load += new System.EventHandler(this.ShowLinkedItemsForm_Load);
            this.Shown += new System.EventHandler(this.ShowLinkedItemsForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.panel3)).EndInit();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.itemsGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Rebuilds the designer layout: the grid is placed in a TablePanel inside panel3, the
        /// footer is replaced by a table, and the text columns get memo editors so their rows can
        /// grow.
        /// </summary>
        private void InitializeChainLayout()
        {
            panel3.Dock = DockStyle.Fill;
            chainedItemsTablePanel = PresetLayout.Content(panel3, nameof(chainedItemsTablePanel), 16);
            PresetLayout.Row(chainedItemsTablePanel, itemsGridControl, true, 0);
            InitializeChainFooter();
            buttonGotoItem.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("navigate_right", false);
            buttonGotoItem.ImageOptions.SvgImageSize = new Size(16, 16);
            buttonGotoItem.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            // Cancel is both the accept and the cancel button, so Enter and Esc close the form
            // without navigating.
            AcceptButton = buttonCancel;
            CancelButton = buttonCancel;
            buttonDelete.TabIndex = 0;
            buttonGotoItem.TabIndex = 1;
            buttonCancel.TabIndex = 2;
            itemsGridView.OptionsView.ColumnAutoWidth = true;
            itemsGridView.OptionsView.RowAutoHeight = true;
            // Each text column gets its own memo editor so RowAutoHeight can size rows. Only the
            // name column wraps; the others stay on one line and end with an ellipsis.
            foreach (var column in new[] { nameGridColumn, typeGridColumn, statusGridColumn, pathGridColumn })
            {
                var repository = new RepositoryItemMemoEdit();
                itemsGridControl.RepositoryItems.Add(repository);
                column.ColumnEdit = repository;
                var wraps = ReferenceEquals(column, nameGridColumn);
                column.AppearanceCell.TextOptions.WordWrap = wraps ? WordWrap.Wrap : WordWrap.NoWrap;
                column.AppearanceCell.TextOptions.Trimming = wraps ? Trimming.None : Trimming.EllipsisCharacter;
            }
            FormBorderStyle = FormBorderStyle.Sizable;
            // All these triggers funnel into QueueChainMetrics, which merges repeated calls into
            // one pass.
            HandleCreated += (_, _) => QueueChainMetrics();
            FontChanged += (_, _) => QueueChainMetrics();
            DpiChanged += (_, _) => QueueChainMetrics();
            Shown += (_, _) => QueueChainMetrics();
            // Only the last bold font is disposed here; each metrics pass disposes the one it
            // replaces.
            Disposed += (_, _) => _currentChainFont?.Dispose();
        }

        /// <summary>
        /// Four-column footer: Delete sits in column 0, column 1 is left empty and separates it
        /// from Go to and Cancel in columns 2 and 3.
        /// </summary>
        private void InitializeChainFooter()
        {
            // Removes the buttons the designer placed in the panel so they can be re-added as
            // table cells.
            formBottomPanel1.Controls.Clear();
            formBottomPanel1.Dock = DockStyle.Bottom;
            formBottomPanel1.AutoSize = true;
            formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            formBottomPanel1.CausesValidation = false;
            _chainFooter = new DevExpress.Utils.Layout.TablePanel
            {
                Name = "chainFooterTablePanel",
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                UseSkinIndents = false,
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                CausesValidation = false
            };
            _chainFooter.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1));
            _chainFooter.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 100));
            _chainFooter.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1));
            _chainFooter.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1));
            _chainFooter.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1));
            formBottomPanel1.Controls.Add(_chainFooter);
            DialogTableLayout.AddCell(_chainFooter, buttonDelete, 0, 0, Padding.Empty);
            DialogTableLayout.AddCell(_chainFooter, buttonGotoItem, 0, 2, new Padding(6, 0, 0, 0));
            DialogTableLayout.AddCell(_chainFooter, buttonCancel, 0, 3, new Padding(6, 0, 0, 0));
            foreach (var button in new[] { buttonDelete, buttonGotoItem, buttonCancel })
            {
                button.Dock = DockStyle.Top;
                button.TextChanged += (_, _) => QueueChainMetrics();
            }
            _measureChainActions = ResourceButtonSizes.Bind(typeof(ShowChainedItemsForm), new SimpleButton[] { buttonDelete, buttonGotoItem, buttonCancel }, true, false);
        }

        private void QueueChainMetrics()
        {
            // Skips the pass when one is already queued, when there is no handle for BeginInvoke
            // (HandleCreated queues it later), or while the form is being disposed.
            if (_chainMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
                return;
            _chainMetricsQueued = true;
            // BeginInvoke defers the work to the message loop, so triggers raised in the same turn
            // collapse into one pass.
            BeginInvoke(() =>
            {
                try
                {
                    if (IsDisposed || Disposing)
                        return;
                    // The old bold font is kept until the new one is in place and the grid layout
                    // is refreshed, then disposed at the end.
                    var previous = _currentChainFont;
                    _currentChainFont = new Font(Font, FontStyle.Bold);
                    itemsGridView.Appearance.Row.Font = itemsGridView.Appearance.HeaderPanel.Font = itemsGridControl.Font = Font;
                    itemsGridView.Appearance.Row.Options.UseFont = itemsGridView.Appearance.HeaderPanel.Options.UseFont = true;
                    foreach (var button in new[] { buttonCancel, buttonGotoItem, buttonDelete })
                        button.Font = Font;
                    _chainFooter.Font = Font;
                    buttonDelete.Margin = Padding.Empty;
                    // Six logical pixels scaled to the current DPI; at 150 percent scaling this
                    // becomes 9 device pixels.
                    buttonGotoItem.Margin = buttonCancel.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
                    _measureChainActions();
                    formBottomPanel1.NormalizeFooterLayout();
                    _chainFooter.PerformLayout();
                    // Minimum widths grow with the font size relative to 10 points, with a factor
                    // of at least 1. For the name column at 12 pt: 120 × 1.2 = 144, then
                    // DPI-scaled; its width becomes the larger of that and the scaled default 340.
                    // At 9 pt the factor stays 1, giving 120.
                    var widths = new[] { 50, 120, 100, 80, 70 };
                    var defaults = new[] { 60, 340, 150, 110, 90 };
                    var columns = new[] { idGridColumn, nameGridColumn, typeGridColumn, statusGridColumn, pathGridColumn };
                    for (var i = 0; i < columns.Length; i++)
                    {
                        var column = columns[i];
                        column.AppearanceCell.Font = column.AppearanceHeader.Font = Font;
                        column.AppearanceCell.Options.UseFont = column.AppearanceHeader.Options.UseFont = true;
                        // Clears the maximum width the designer set on the id column, so the new
                        // minimum and width are not capped.
                        column.MaxWidth = 0;
                        column.MinWidth = LogicalToDeviceUnits((int)Math.Ceiling(widths[i] * Math.Max(1f, (Font.SizeInPoints / 10f))));
                        column.Width = Math.Max(column.MinWidth, LogicalToDeviceUnits(defaults[i]));
                    }
                    // The minimum size is the larger of the resource minimum and what the content
                    // needs: seven font lines plus the footer in height, and the three buttons
                    // with their margins plus footer padding and 12 logical pixels in width. For
                    // example, a font height of 15 and a footer of 40 give a client height of 145,
                    // which is then converted to outer size.
                    var minimumClient = ResourceFormSize.Minimum(this, typeof(ShowChainedItemsForm), new Size(500, 450));
                    var heightPadding = Font.Height * 7 + formBottomPanel1.Height;
                    var minimumOuterHeight = SizeFromClientSize(new Size(0, heightPadding)).Height;
                    var buttonsWidth = new[] { buttonDelete, buttonGotoItem, buttonCancel }.Sum(button => button.Width + button.Margin.Horizontal);
                    var widthPadding = formBottomPanel1.Padding.Horizontal + LogicalToDeviceUnits(12);
                    var minimumOuterWidth = SizeFromClientSize(new Size(buttonsWidth + widthPadding, 0)).Width;
                    MinimumSize = new Size(Math.Max(minimumClient.Width, minimumOuterWidth), Math.Max(minimumClient.Height, minimumOuterHeight));
                    // Forces the grid to re-apply the new fonts and column widths.
                    itemsGridView.LayoutChanged();
                    previous?.Dispose();
                }
                finally
                {
                    // Runs even after an exception or the early return, so later triggers are not
                    // blocked forever.
                    _chainMetricsQueued = false;
                }
            });
        }

        /// <summary>
        /// Matches on both ID and table name, the same test UpdateUI uses to disable Delete.
        /// </summary>
        private bool IsCurrentChainElement(IChainElement element)
        {
            return element.ChainItemID == _chainElement.ChainItemID && element.ChainItemTableName == _chainElement.ChainItemTableName;
        }

        protected virtual IChainElement[] ReadChainedItems(IChainElement element)
        {
            // Returns an empty list when no user is signed in. Both methods here are virtual, so a
            // subclass can replace where items are read from and how links are removed.
            return MainHost.Current.CurrentUser == null ? Array.Empty<IChainElement>() : ChainingManager.GetChainedItems(element, true, true).ToArray();
        }

        protected virtual void RemoveChainedItem(IChainElement source, IChainElement target)
        {
            ChainingManager.RemoveElementFromChainUniqueID(source, target, null);
        }

        protected virtual void ShowChainIntroduction(bool removing)
        {
            // The removing flag selects the RemoveLink introduction; otherwise the LinkedItems
            // introduction is used.
            IntroductionController.CheckAskShowIntroduction(removing ? KnownIntroductions.RemoveLink : KnownIntroductions.LinkedItems);
        }
    }
}
