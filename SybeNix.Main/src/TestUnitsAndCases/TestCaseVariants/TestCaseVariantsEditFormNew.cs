/*
 * Lets the user edit which variant-value combinations a test case has. The right grid lists every
 * value of every project variant, grouped by variant, and its selection keeps at most one value
 * per variant. The left grid is bound to a DataTable built by
 * AssignedTestCaseVariantCombinationHelper, where each row holds a combination model, an order
 * position and an ActionToDo. Add, Add All, Replace, Remove and the move buttons only change these
 * rows; the database is written only when OK runs FillControlsToItem, optionally through
 * MutationHandler. Initialize must be called before the form loads, and Load fills the available
 * list before the assigned table. The layout code rebuilds the designer controls into table panels
 * and recomputes a DPI-scaled minimum window size through posted callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils.Layout;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList.Columns;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Specialized.MessageBox;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using VelbeLio;
using SybeNix.AppVersion;
using SybeNix.Main;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.TestUnitsAndCases.TestCaseVariants
{
    public partial class TestCaseVariantsEditFormNew : ExtendedFormBase
    {
        /// <summary>
        /// When false, UpdateUI runs only the base update, so bulk edits and row moves do not
        /// recompute every button once per row; each caller sets it back in a finally block.
        /// </summary>
        private bool _updateUIEnabled = true;
        /// <summary>
        /// Cache for maximumCartesianProduct, where -1 means not yet computed; InitiallyFillLists
        /// resets it whenever the available list is replaced.
        /// </summary>
        private int _maximumCartesianProduct = -1;
        /// <summary>
        /// Set by Initialize; ReadCaseCombinations, the add buttons and StoreVariantEdits
        /// dereference it, so it must be set before Load.
        /// </summary>
        private TestCase _testCase;
        /// <summary>
        /// Outer table panel inside panelControl1; its Padding is scaled in
        /// UpdateCaseVariantMetrics and its Layout event requeues the minimum-size calculation.
        /// </summary>
        private TablePanel caseVariantTablePanel;
        /// <summary>
        /// Set while a minimum-size callback is posted but not yet run, so a burst of Layout, text
        /// or font events posts only one callback.
        /// </summary>
        private bool _caseMinimumQueued;
        /// <summary>
        /// Same coalescing flag for the posted metrics update.
        /// </summary>
        private bool _caseMetricsQueued;
        /// <summary>
        /// Reentrancy guard, because changing padding or splitter width inside
        /// UpdateCaseVariantMetrics can raise layout events that lead back into it.
        /// </summary>
        private bool _updatingCaseMetrics;
        /// <summary>
        /// Button column between the two grids; it stays null until InitializeCaseVariantLayout
        /// builds it, and QueueCaseVariantMinimum does nothing while it is null because it needs
        /// its ColumnWidth and preferred height.
        /// </summary>
        private PresetLayout.VariantActionsPanel _caseActions;
        /// <summary>
        /// Table panel in the split container's first panel, holding the count label, the assigned
        /// grid with the action column, and the move buttons.
        /// </summary>
        private TablePanel _caseAssignedTable;

        public TestCaseVariantsEditFormNew()
        {
            // InitializeComponent must run first, because InitializeCaseVariantLayout reparents
            // and resizes the controls it creates.
            InitializeComponent();
            InitializeCaseVariantLayout();

            if (!DesignModeHelper.IsDesignMode)
            {
                // Keeps the designer text with its "{ItemCount}" placeholder, so that
                // updateItemCountLabel always substitutes into the original template and not into
                // text it has already replaced.
                _initialItemCountLabelText = itemCountLabel.Text;
                availableVariantsGridView.UserCellPadding = XtraGridDimensions.UserCellPaddingNarrow;
            }
        }

        /// <summary>
        /// Computes the number of combinations the available list allows, using CartesianHelper,
        /// and caches it. Its precondition is that availableVariantsGridControl.DataSource already
        /// holds the list set by InitiallyFillLists, because the getter casts it and enumerates it.
        /// </summary>
        private int maximumCartesianProduct
        {
            get
            {
                // A negative cache value means the product has not been computed for the current
                // list.
                if (_maximumCartesianProduct < 0)
                {
                    _maximumCartesianProduct = CartesianHelper.DoCalculateMaxCartesianProduct(((List<AvailableTestCaseVariantCombinationModel>)availableVariantsGridControl.DataSource).Select<AvailableTestCaseVariantCombinationModel, IAvailableVariantStuffModel>((AvailableTestCaseVariantCombinationModel t) => t).ToList<IAvailableVariantStuffModel>());
                }

                return _maximumCartesianProduct;
            }
            set
            {
                _maximumCartesianProduct = value;
            }
        }

        /// <summary>
        /// Stores the case being edited. It must be called before the form is shown, because
        /// loading reads its existing variants.
        /// </summary>
        public void Initialize(TestCase testCase)
        {
            _testCase = testCase;
        }

        /// <summary>
        /// Flattens the variants into one row per variant/value pair. For example, variant A with
        /// values x and y plus variant B with value z gives three rows. The grid groups these rows
        /// by the Variant column (GroupCount 1, sorted ascending) into two groups.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            TestVariantCollection testVariantCollection = ReadVariants();
            List<AvailableTestCaseVariantCombinationModel> list = new List<AvailableTestCaseVariantCombinationModel>();
            foreach (TestVariant testVariant in testVariantCollection)
            {
                foreach (TestVariantValue testVariantValue in ReadVariantValues(testVariant))
                {
                    list.Add(new AvailableTestCaseVariantCombinationModel
                    {
                        Variant = testVariant.Title,
                        Value = testVariantValue.Title,
                        RealVariant = testVariant,
                        RealVariantValue = testVariantValue,
                    });
                }
            }

            // The cache is reset before the new list is bound, so the next read of
            // maximumCartesianProduct recomputes from this list.
            maximumCartesianProduct = -1;
            availableVariantsGridControl.DataSource = list;
        }

        /// <summary>
        /// Builds the assigned table from the case's current combinations, resolving each stored
        /// value through ResolveCaseVariantValue. PrepareColumns runs after binding so the columns
        /// it configures already exist.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            assignedVariantsGridControl.DataSource = AssignedTestCaseVariantCombinationHelper.MakeTable(ReadCaseCombinations(), ReadVariants(), ResolveCaseVariantValue);
            AssignedTestCaseVariantCombinationHelper.PrepareColumns(assignedVariantsGridView);
        }

        /// <summary>
        /// An empty case is stored first, so that combinations added now can later be attached to a
        /// stored case. The checked rows of the available grid then become one new combination.
        /// </summary>
        private void buttonAdd_Click(object sender, System.EventArgs e)
        {
            if (_testCase.IsEmpty)
            {
                _testCase.StoreIfEmpty();
            }

            // GetSelectedRows yields row handles. The selection handler keeps at most one checked
            // value per variant, so this is at most one value per variant.
            bool flag = addOneItemCombination(from i in availableVariantsGridView.GetSelectedRows()
                                              select (AvailableTestCaseVariantCombinationModel)availableVariantsGridView.GetRow(i));
            // addOneItemCombination returns false only when an equal, non-deleted combination
            // already exists.
            if (!flag)
            {
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.CombinationNotAdded,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Information,
                });
            }
            else
            {
                updateItemCountLabel();
            }
        }

        /// <summary>
        /// Looks through every row of the bound table, including rows the filter hides, but ignores
        /// rows marked Delete. A removed combination can therefore be added again before OK. Rows
        /// are compared by HasSameVariantContent.
        /// </summary>
        private bool arePresetValuesPresent(TestCaseVariantValueCollection testCaseVariantValues)
        {
            return ((DataTable)assignedVariantsGridControl.DataSource).Rows.Cast<DataRow>()
                .Where((DataRow p) => AssignedTestCaseVariantCombinationHelper.GetAction(p) != ActionToDo.Delete)
                .Select(AssignedTestCaseVariantCombinationHelper.GetModel)
                .Any(testCaseVariantValues.HasSameVariantContent);
        }

        /// <summary>
        /// A null source is reported as success with nothing added. An empty sequence builds an
        /// empty collection, which still goes through the duplicate check and can be added as a
        /// row.
        /// </summary>
        private bool addOneItemCombination(IEnumerable<AvailableTestCaseVariantCombinationModel> sourceItems)
        {
            if (sourceItems != null)
            {
                TestCaseVariantValueCollection testCaseVariantValueCollection = new TestCaseVariantValueCollection();
                foreach (AvailableTestCaseVariantCombinationModel availableTestCaseVariantCombinationModel in sourceItems)
                {
                    TestVariantValue realVariantValue = availableTestCaseVariantCombinationModel.RealVariantValue;
                    // The new case-variant values exist only in memory here; StoreVariantEdits
                    // stores them when OK is pressed.
                    TestCaseVariantValue testCaseVariantValue = CreateCaseVariantValue();
                    testCaseVariantValue.TestVariantValue = realVariantValue;
                    testCaseVariantValueCollection.Add(testCaseVariantValue);
                }

                if (arePresetValuesPresent(testCaseVariantValueCollection))
                {
                    return false;
                }

                System.Data.DataTable dataTable = (System.Data.DataTable)assignedVariantsGridControl.DataSource;
                // The row is appended with order position Rows.Count and the Store action, so it
                // sorts after every existing row. That count includes rows marked Delete, for
                // example 4 when 3 rows are visible and 1 is deleted.
                AssignedTestCaseVariantCombinationHelper.AddRow(dataTable, testCaseVariantValueCollection, dataTable.Rows.Count, ActionToDo.Store);
            }

            return true;
        }

        /// <summary>
        /// UI updates are suspended while many rows are added. The finally block restores them and
        /// refreshes the label even when doAddAll stops early at the maximum or throws.
        /// </summary>
        private void buttonAddAll_Click(object sender, System.EventArgs e)
        {
            if (_testCase.IsEmpty)
            {
                _testCase.StoreIfEmpty();
            }

            _updateUIEnabled = false;
            try
            {
                doAddAll();
            }
            finally
            {
                _updateUIEnabled = true;
                updateItemCountLabel();
            }
        }

        /// <summary>
        /// Asks for confirmation when the possible product reaches the warning threshold, with No
        /// as the default button. It then adds every enumerated combination and stops with a
        /// message once the assigned grid holds the configured maximum. Combinations that already
        /// exist are skipped silently, because their add returns false.
        /// </summary>
        private void doAddAll()
        {
            bool flag;
            // The property is read once into a local, so the message text and the threshold test
            // use the same number.
            int maximumCartesianProduct = this.maximumCartesianProduct;
            if (maximumCartesianProduct >= ReadCombinationWarningThreshold())
            {
                string text = string.Format(Resources.ConfirmContinue, maximumCartesianProduct);
                flag = MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = text,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2,
                }
                    .SetButtonText(DialogResult.Yes, Resources.SR_Add)
                    .SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes;
            }
            else
            {
                flag = true;
            }

            if (flag)
            {
                using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(this))
                {
                    foreach (AvailableTestCaseVariantCombinationModel[] combination in EnumerateAvailableCombinations())
                    {
                        // DataRowCount counts the rows the grid shows as data rows, and rows
                        // marked Delete are filtered out, so they do not count toward the maximum.
                        if (assignedVariantsGridView.DataRowCount >= ReadCombinationMaximum())
                        {
                            MyMessageBox.Show(new MyMessageBoxInformation
                            {
                                Owner = this,
                                Text = string.Format(Resources.MaxAdded, ReadCombinationMaximum()),
                                Caption = AppVersionInfo.AppName,
                                Buttons = MessageBoxButtons.OK,
                                Icon = MessageBoxIcon.Exclamation,
                            });
                            return;
                        }

                        addOneItemCombination(combination);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates combinations like an odometer. array holds the value count of each variant
        /// group, and each digit in array2 runs from 0 (no value from that group) to the count.
        /// Example with counts {2,1}: digits go [0,0],[0,1],[1,0],[1,1],[2,0],[2,1], giving 6 =
        /// (2+1)×(1+1) combinations, including the empty one and partial ones. An empty list yields
        /// a single empty combination.
        /// </summary>
        private IEnumerable<AvailableTestCaseVariantCombinationModel[]> EnumerateAvailableCombinations()
        {
            List<AvailableTestCaseVariantCombinationModel> list = (List<AvailableTestCaseVariantCombinationModel>)availableVariantsGridControl.DataSource;
            int[] array = (from @group in (from item in @list
                                           group item by item.Variant)
                           select @group.Count()).ToArray();
            int[] array2 = new int[array.Length];
            int i;
            do
            {
                // Digit k selects item k-1 of its group. Digit 0 asks for index -1, which
                // getItemAtIndex answers with null, so that group is left out of this combination.
                yield return (from index in Enumerable.Range(0, array2.Length)
                              select getItemAtIndex(index, array2[index] - 1) into item
                              where item != null
                              select item).ToArray();
                // Increments the rightmost digit. Each digit that goes past its group count is
                // reset to 0 and carries into the digit on its left. When the leftmost digit
                // carries, i becomes -1 and the loop ends.
                i = array2.Length - 1;
                while (i >= 0 && ++array2[i] > array[i])
                {
                    array2[i] = 0;
                    i--;
                }
            }
            while (i >= 0);
        }

        /// <summary>
        /// Finds a group by its position among the distinct Variant values, then an item by its
        /// position within that group. Out-of-range indexes give null. The list is scanned again on
        /// every call, so AddAll costs grow with both list size and combination count.
        /// </summary>
        private AvailableTestCaseVariantCombinationModel getItemAtIndex(int groupIndex, int itemIndex)
        {
            List<AvailableTestCaseVariantCombinationModel> list = (List<AvailableTestCaseVariantCombinationModel>)availableVariantsGridControl.DataSource;
            List<string> list2 = (from a in list
                                  select a.Variant).Distinct().ToList();
            if (groupIndex < 0 || groupIndex > list2.Count() - 1)
            {
                return null;
            }

            string group = list2[groupIndex];
            List<AvailableTestCaseVariantCombinationModel> list3 = list.Where((AvailableTestCaseVariantCombinationModel a) => a.Variant == @group).ToList();
            if (itemIndex < 0 || itemIndex > list3.Count() - 1)
            {
                return null;
            }

            return list3[itemIndex];
        }

        /// <summary>
        /// Set while availableVariantsGridView_SelectionChanged runs, because its own SelectRow and
        /// UnselectRow calls raise SelectionChanged again.
        /// </summary>
        private bool _insideSelChanged;
        /// <summary>
        /// Label text as built by the designer, containing the "{ItemCount}" placeholder.
        /// </summary>
        private readonly string _initialItemCountLabelText;

        /// <summary>
        /// Any selection or focus change in either grid re-evaluates which buttons are enabled.
        /// </summary>
        private void assignedVariantsGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        private void assignedVariantsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        private void availableVariantsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Keeps at most one checked value per variant. When a data row becomes selected, every
        /// other row with the same Variant is unselected, and then the controller row is selected
        /// again. Example: with x checked under variant A, checking y unchecks x.
        /// </summary>
        private void availableVariantsGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_insideSelChanged)
            {
                return;
            }

            _insideSelChanged = true;
            // ControllerRow is negative for group rows and for changes that do not target one row;
            // only a real data row is handled.
            if (e.ControllerRow >= 0 && e.ControllerRow < availableVariantsGridView.DataRowCount && availableVariantsGridView.IsDataRow(e.ControllerRow))
            {
                LogCentral.Current.Info($"[SelChanged] Action = {e.Action}, Controller Row = {e.ControllerRow}");
                if (availableVariantsGridView.IsRowSelected(e.ControllerRow) || e.Action == CollectionChangeAction.Add)
                {
                    AvailableTestCaseVariantCombinationModel availableTestCaseVariantCombinationModel = (AvailableTestCaseVariantCombinationModel)availableVariantsGridView.GetRow(e.ControllerRow);
                    for (int i = 0; i < availableVariantsGridView.DataRowCount; i++)
                    {
                        AvailableTestCaseVariantCombinationModel availableTestCaseVariantCombinationModel2 = (AvailableTestCaseVariantCombinationModel)availableVariantsGridView.GetRow(i);
                        if (i != e.ControllerRow && availableTestCaseVariantCombinationModel2.Variant == availableTestCaseVariantCombinationModel.Variant)
                        {
                            availableVariantsGridView.UnselectRow(i);
                        }
                    }

                    // The controller row is selected again after its peers are cleared, so it ends
                    // up selected even when the event reported Add for a row that is not yet
                    // marked selected.
                    availableVariantsGridView.SelectRow(e.ControllerRow);
                }

                UpdateUI();
            }

            _insideSelChanged = false;
        }

        /// <summary>
        /// Hides rows marked Delete unless ShowInternalGridItems is set. Setting Handled makes the
        /// grid use e.Visible instead of its own filtering. Deleted rows stay in the table so
        /// StoreVariantEdits can delete them from the database.
        /// </summary>
        private void assignedVariantsGridView_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            if (AssignedTestCaseVariantCombinationHelper.ShowInternalGridItems)
            {
                return;
            }

            // The list-source index addresses the bound table's view, not a visible row handle.
            DataRowView dataRowView = (assignedVariantsGridControl.DataSource as DataTable)?.DefaultView[e.ListSourceRow];
            // The value is null when the grid is not bound to a DataTable, and then the grid
            // filters the row normally.
            if (dataRowView == null)
            {
                return;
            }

            ActionToDo action = AssignedTestCaseVariantCombinationHelper.GetAction(dataRowView.Row);
            e.Visible = action != ActionToDo.Delete;
            e.Handled = true;
        }

        /// <summary>
        /// Group rows cannot be collapsed, so every value stays visible and checkable under its
        /// variant header.
        /// </summary>
        private void availableVariantsGridView_GroupRowCollapsing(object sender, RowAllowEventArgs e)
        {
            e.Allow = false;
        }

        /// <summary>
        /// The combination whose stored variant is primary is drawn in bold. A row without a model
        /// or without a stored variant counts as not primary.
        /// </summary>
        private void assignedVariantsGridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            DataRowView rowView = (DataRowView)assignedVariantsGridView.GetRow(e.RowHandle);
            if (rowView == null)
            {
                return;
            }

            bool? isPrimary = AssignedTestCaseVariantCombinationHelper.GetModel(rowView.Row)?.TestCaseVariant?.IsPrimary;
            if (isPrimary.GetValueOrDefault())
            {
                e.Appearance.Font = GarravioSkinHelper.StandardFontBold;
            }
        }

        /// <summary>
        /// Replaces the designer's positioning with table panels. The outer panel holds the split
        /// container. Its first panel has three rows: the count label, the assigned grid with the
        /// action column beside it, and the move buttons. Its second panel has label3 above the
        /// available grid. Text, font, layout and footer size changes requeue the minimum-size
        /// calculation, and Shown reruns the metrics once the handle exists.
        /// </summary>
        private void InitializeCaseVariantLayout()
        {
            Padding = System.Windows.Forms.Padding.Empty;
            panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            caseVariantTablePanel = PresetLayout.Content(panelControl1, "caseVariantTablePanel", 0);
            caseVariantTablePanel.UseSkinIndents = false;
            // Neither panel is fixed, overriding the designer's Panel2 setting, so both panels
            // scale on resize; ApplyCaseVariantInitialSize then sets the split to 72 percent.
            editUsedTestVariantsSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.None;
            PresetLayout.Row(caseVariantTablePanel, editUsedTestVariantsSplitContainer, true, 0);
            TablePanel tablePanel = _caseAssignedTable = PresetLayout.Content(editUsedTestVariantsSplitContainer.Panel1, "caseAssignedTablePanel", 0);
            tablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            tablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            tablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
            tablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            DialogTableLayout.AddCell(tablePanel, itemCountLabel, 0, 0, new System.Windows.Forms.Padding(0, 0, 0, 4));
            DialogTableLayout.AddCell(tablePanel, assignedVariantsGridControl, 1, 0, new System.Windows.Forms.Padding(0, 0, 12, 0));
            // The action column stacks the add group (Add, Add All, Replace) above the remove
            // group, with a 13-unit gap before Replace.
            _caseActions = PresetLayout.VariantActions("caseVariantActions", new[] { buttonAdd, buttonAddAll, buttonReplace }, new[] { buttonRemove, buttonRemoveAll }, typeof(TestCaseVariantsEditFormNew))
                .WithGapBefore(buttonReplace, 13);
            tablePanel.Controls.Add(_caseActions);
            tablePanel.SetCell(_caseActions, 1, 1);
            System.Windows.Forms.FlowLayoutPanel flowLayoutPanel = PresetLayout.Actions("caseOrderActions", new[] { buttonMoveUp, buttonMoveDown });
            foreach (MySimpleButton button in new[] { buttonMoveUp, buttonMoveDown })
            {
                button.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
            }

            tablePanel.Controls.Add(flowLayoutPanel);
            tablePanel.SetCell(flowLayoutPanel, 2, 0);
            flowLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            TablePanel tablePanel2 = PresetLayout.Content(editUsedTestVariantsSplitContainer.Panel2, "caseAvailableTablePanel", 0);
            PresetLayout.Row(tablePanel2, label3, false, 4);
            PresetLayout.Row(tablePanel2, availableVariantsGridControl, true, 0);
            DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, true, typeof(TestCaseVariantsEditFormNew));
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            buttonOK.TabIndex = 0;
            buttonCancel.TabIndex = 1;
            buttonCancel.CausesValidation = false;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            foreach (MySimpleButton button2 in new[]
            {
                buttonAdd,
                buttonAddAll,
                buttonReplace,
                buttonRemove,
                buttonRemoveAll,
                buttonMoveUp,
                buttonMoveDown,
                buttonOK,
                buttonCancel,
            })
            {
                // A new caption or font changes a button's preferred size, which feeds the minimum
                // window size.
                button2.TextChanged += delegate
                {
                    QueueCaseVariantMinimum();
                };
                button2.FontChanged += delegate
                {
                    QueueCaseVariantMinimum();
                };
            }

            // In the constructor no handle exists yet, so the minimum-size step inside is skipped;
            // the Shown handler repeats the call after the handle is created.
            UpdateCaseVariantMetrics();
            caseVariantTablePanel.Layout += delegate
            {
                QueueCaseVariantMinimum();
            };
            formBottomPanel1.SizeChanged += delegate
            {
                QueueCaseVariantMinimum();
            };
            Shown += delegate
            {
                UpdateCaseVariantMetrics();
            };
        }

        /// <summary>
        /// saved means persisted state changed the client size. Without saved state, the base
        /// 682×525 client size is applied through ApplyOriginalClient and the dialog is centred on
        /// its parent. If no splitter distance was restored, the first panel gets 72 percent of the
        /// width, e.g. 650 → 468. The multiplication comes first so integer division does not
        /// truncate the ratio to 0.
        /// </summary>
        private void ApplyCaseVariantInitialSize(bool saved, System.Drawing.Size restored, bool splitterRestored)
        {
            DialogTableLayout.ApplyOriginalClient(this, typeof(TestCaseVariantsEditFormNew), new System.Drawing.Size(682, 525), saved, restored);
            if (!saved)
            {
                CenterToParent();
            }

            if (!splitterRestored)
            {
                editUsedTestVariantsSplitContainer.SplitterDistance = editUsedTestVariantsSplitContainer.Width * 72 / 100;
            }

            MinimumSize = DialogTableLayout.ResourceMinimumOuter(this, typeof(TestCaseVariantsEditFormNew), new System.Drawing.Size(682, 525));
            QueueCaseVariantMinimum();
        }

        /// <summary>
        /// Scales the table padding (16), splitter width (12) and checkbox column width (32) from
        /// logical units to device units; at 150 percent DPI these become 24, 18 and 48. Each value
        /// is assigned only when it differs, so repeated calls do not trigger further layout. The
        /// guard flag stops reentry.
        /// </summary>
        private void UpdateCaseVariantMetrics()
        {
            if (caseVariantTablePanel == null || _updatingCaseMetrics || IsDisposed)
            {
                return;
            }

            _updatingCaseMetrics = true;
            try
            {
                Padding padding = new Padding(LogicalToDeviceUnits(16));
                if (caseVariantTablePanel.Padding != padding)
                {
                    caseVariantTablePanel.Padding = padding;
                }

                int num = LogicalToDeviceUnits(12);
                if (editUsedTestVariantsSplitContainer.SplitterWidth != num)
                {
                    editUsedTestVariantsSplitContainer.SplitterWidth = num;
                }

                int num2 = LogicalToDeviceUnits(32);
                if (availableVariantsGridView.OptionsSelection.CheckBoxSelectorColumnWidth != num2)
                {
                    availableVariantsGridView.OptionsSelection.CheckBoxSelectorColumnWidth = num2;
                }

                QueueCaseVariantMinimum();
            }
            finally
            {
                _updatingCaseMetrics = false;
            }
        }

        /// <summary>
        /// Defers the metrics update to the message loop. Without a handle nothing is queued, and
        /// the flag keeps at most one callback pending.
        /// </summary>
        private void QueueCaseVariantMetrics()
        {
            if (_caseMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
            {
                return;
            }

            _caseMetricsQueued = true;
            BeginInvoke(new Action(delegate
            {
                _caseMetricsQueued = false;
                if (!IsDisposed && !Disposing)
                {
                    UpdateCaseVariantMetrics();
                }
            }));
        }

        /// <summary>
        /// Posts a calculation of the smallest outer window size that still fits the labels, the
        /// action column, a grid of at least 200 units, the move buttons and the footer. The form
        /// must have a handle and a built action column. The flag is cleared inside the callback,
        /// so triggers raised while it runs can queue another pass.
        /// </summary>
        private void QueueCaseVariantMinimum()
        {
            if (_caseMinimumQueued || !IsHandleCreated || IsDisposed || _caseActions == null)
            {
                return;
            }

            _caseMinimumQueued = true;
            BeginInvoke(new Action(delegate
            {
                _caseMinimumQueued = false;
                if (IsDisposed || _caseActions == null)
                {
                    return;
                }

                // The minimum from resources, based on the 682×525 design size, is the lower
                // bound.
                System.Drawing.Size size = DialogTableLayout.ResourceMinimumOuter(this, typeof(TestCaseVariantsEditFormNew), new System.Drawing.Size(682, 525));
                // Frame size (borders and caption) is the difference between the outer and client
                // sizes. It is added because MinimumSize applies to the outer window.
                System.Drawing.Size size2 = new System.Drawing.Size(Width - ClientSize.Width, Height - ClientSize.Height);
                // Header height is the taller of the two grid labels plus 4 units of spacing.
                int num = Math.Max(itemCountLabel.GetPreferredSize(System.Drawing.Size.Empty).Height, label3.GetPreferredSize(System.Drawing.Size.Empty).Height) + LogicalToDeviceUnits(4);
                int height = _caseActions.GetPreferredSize(System.Drawing.Size.Empty).Height;
                // Footer height is the taller button minimum height plus the footer's vertical
                // padding.
                int num2 = Math.Max(buttonOK.MinimumSize.Height, buttonCancel.MinimumSize.Height) + formBottomPanel1.Padding.Vertical;
                // Footer width sums, for each of OK and Cancel, the larger of its minimum and
                // preferred width, plus both buttons' margins and the footer padding.
                int num3 = Math.Max(buttonOK.MinimumSize.Width, buttonOK.GetPreferredSize(System.Drawing.Size.Empty).Width) + Math.Max(buttonCancel.MinimumSize.Width, buttonCancel.GetPreferredSize(System.Drawing.Size.Empty).Width) + buttonOK.Margin.Horizontal + buttonCancel.Margin.Horizontal + formBottomPanel1.Padding.Horizontal;
                int num4 = buttonMoveUp.GetPreferredSize(System.Drawing.Size.Empty).Height + LogicalToDeviceUnits(8);
                // Example at 100 percent DPI with padding 32, header 21, action column 200, move
                // row 31, footer 40 and frame 39: minimum height = 363. The action column counts
                // as at least 120 even when shorter.
                int num5 = caseVariantTablePanel.Padding.Vertical + num + Math.Max(height, LogicalToDeviceUnits(120)) + num4 + num2 + size2.Height;
                // The move row needs both move buttons plus 28 units for their margins and
                // spacing.
                int width = buttonMoveUp.GetPreferredSize(System.Drawing.Size.Empty).Width + buttonMoveDown.GetPreferredSize(System.Drawing.Size.Empty).Width + LogicalToDeviceUnits(28);
                // Content width = padding + action column + 164 for the available side + the
                // larger of 200 and the move row + frame.
                int num6 = caseVariantTablePanel.Padding.Horizontal + _caseActions.ColumnWidth + LogicalToDeviceUnits(164) + Math.Max(LogicalToDeviceUnits(200), width) + size2.Width;
                // Takes the largest of the resource, content and footer widths and the larger of
                // the resource and content heights, then clamps both to the working area of the
                // screen the form is on.
                System.Drawing.Size minimumSize = new System.Drawing.Size(Math.Min(System.Windows.Forms.Screen.FromControl(this).WorkingArea.Width, Math.Max(size.Width, Math.Max(num6, num3 + size2.Width))), Math.Min(System.Windows.Forms.Screen.FromControl(this).WorkingArea.Height, Math.Max(size.Height, num5)));
                // The first panel must fit the action column, the 12-unit grid margin and a grid
                // at least as wide as 200 units or the move row.
                int panel1MinSize = _caseActions.ColumnWidth + LogicalToDeviceUnits(12) + Math.Max(LogicalToDeviceUnits(200), width);
                if (editUsedTestVariantsSplitContainer.Panel1MinSize != panel1MinSize)
                {
                    editUsedTestVariantsSplitContainer.Panel1MinSize = panel1MinSize;
                }

                if (editUsedTestVariantsSplitContainer.Panel2MinSize != LogicalToDeviceUnits(140))
                {
                    editUsedTestVariantsSplitContainer.Panel2MinSize = LogicalToDeviceUnits(140);
                }

                // MinimumSize is assigned only when it changed, because assigning it can resize
                // the form and raise Layout, which would queue this calculation again.
                if (MinimumSize != minimumSize)
                {
                    MinimumSize = minimumSize;
                }
            }));
        }

        /// <summary>
        /// A font change alters every preferred size, so the metrics are recomputed after the
        /// current message finishes.
        /// </summary>
        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            QueueCaseVariantMetrics();
        }

        /// <summary>
        /// After a DPI change, the device-unit metrics are recomputed right away.
        /// </summary>
        protected override void OnDpiChanged(System.Windows.Forms.DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateCaseVariantMetrics();
        }

        /// <summary>
        /// MinimumSize is cleared so restoring saved bounds is not clamped. The client size and
        /// splitter distance are captured before each restore, so a change afterwards shows that
        /// saved state was applied. The lists are filled available first, then assigned, because
        /// UpdateUI reads maximumCartesianProduct from the available data source.
        /// </summary>
        private void testCaseVariantCombinationsEditForm_Load(object sender, System.EventArgs e)
        {
            MinimumSize = System.Drawing.Size.Empty;
            System.Drawing.Size clientSize = ClientSize;
            int splitterDistance = editUsedTestVariantsSplitContainer.SplitterDistance;
            WinFormsPersistanceHelper.RestoreState(this);
            bool saved = ClientSize != clientSize;
            System.Drawing.Size clientSize2 = ClientSize;
            RestoreState(editUsedTestVariantsSplitContainer);
            ApplyCaseVariantInitialSize(saved, clientSize2, editUsedTestVariantsSplitContainer.SplitterDistance != splitterDistance);
            InitiallyFillLists();
            FillItemToControls();
            updateItemCountLabel();
            UpdateUI();
        }

        /// <summary>
        /// Persists the window bounds and the splitter position, which Load restores next time.
        /// </summary>
        private void testCaseVariantCombinationsEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            WinFormsPersistanceHelper.SaveState(this);
            SaveState(editUsedTestVariantsSplitContainer);
        }

        /// <summary>
        /// Moves the first selected row up one place. XtraGridHelper returns the handles whose
        /// order position changed, and each of those rows is marked Store so OK persists the new
        /// order. Buttons are refreshed once at the end.
        /// </summary>
        private void buttonMoveUp_Click(object sender, System.EventArgs e)
        {
            _updateUIEnabled = false;
            try
            {
                XtraGridHelper.MoveItemUpByOne(assignedVariantsGridView, assignedVariantsGridView.GetSelectedRows().First(), ThreadPoolManager.Instance, null, AsynchronousMode.Synchronous, AssignedTestCaseVariantCombinationHelper.MakeIOrderPositionFromRow)
                    .ForEach(delegate (int handle)
                    {
                        AssignedTestCaseVariantCombinationHelper.SetAction(((DataRowView)assignedVariantsGridView.GetRow(handle)).Row, ActionToDo.Store);
                    });
            }
            finally
            {
                _updateUIEnabled = true;
            }

            UpdateUI();
        }

        /// <summary>
        /// Mirror of the move-up handler, moving one place down; rows whose positions changed are
        /// marked Store.
        /// </summary>
        private void buttonMoveDown_Click(object sender, System.EventArgs e)
        {
            _updateUIEnabled = false;
            try
            {
                XtraGridHelper.MoveItemDownByOne(assignedVariantsGridView, assignedVariantsGridView.GetSelectedRows().First(), ThreadPoolManager.Instance, null, AsynchronousMode.Synchronous, AssignedTestCaseVariantCombinationHelper.MakeIOrderPositionFromRow)
                    .ForEach(delegate (int handle)
                    {
                        AssignedTestCaseVariantCombinationHelper.SetAction(((DataRowView)assignedVariantsGridView.GetRow(handle)).Row, ActionToDo.Store);
                    });
            }
            finally
            {
                _updateUIEnabled = true;
            }

            UpdateUI();
        }

        /// <summary>
        /// Enabled only with exactly one assigned row selected. The new values replace that row's
        /// values, keeping its stored TestCaseVariant and order position, so OK updates the
        /// existing record instead of creating one. The row is marked Store.
        /// </summary>
        private void buttonReplace_Click(object sender, System.EventArgs e)
        {
            DataRowView dataRowView = (DataRowView)assignedVariantsGridView.GetRow(assignedVariantsGridView.GetSelectedRows().First());
            TestCaseVariantValueCollection model = AssignedTestCaseVariantCombinationHelper.GetModel(dataRowView.Row);
            double orderPosition = AssignedTestCaseVariantCombinationHelper.GetOrderPosition(dataRowView.Row);
            List<AvailableTestCaseVariantCombinationModel> list = (from i in availableVariantsGridView.GetSelectedRows()
                                                                   select availableVariantsGridView.GetRow(i) into a
                                                                   select (AvailableTestCaseVariantCombinationModel)a).ToList();
            TestCaseVariantValueCollection testCaseVariantValueCollection = new TestCaseVariantValueCollection
            {
                TestCaseVariant = model.TestCaseVariant,
            };
            foreach (AvailableTestCaseVariantCombinationModel availableTestCaseVariantCombinationModel in list)
            {
                TestVariantValue realVariantValue = availableTestCaseVariantCombinationModel.RealVariantValue;
                TestCaseVariantValue testCaseVariantValue = CreateCaseVariantValue();
                testCaseVariantValue.TestVariantValue = realVariantValue;
                testCaseVariantValueCollection.Add(testCaseVariantValue);
            }

            AssignedTestCaseVariantCombinationHelper.UpdateRow(dataRowView.Row, testCaseVariantValueCollection, orderPosition, ActionToDo.Store);
        }

        /// <summary>
        /// Optional wrapper that receives StoreVariantEdits and decides how to run it. It is hidden
        /// from the designer and from serialization.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<Action> MutationHandler { get; set; }

        /// <summary>
        /// When MutationHandler is set, only the handler is called; the edits are written only if
        /// the handler invokes the action it is given.
        /// </summary>
        protected override void FillControlsToItem()
        {
            if (MutationHandler != null)
            {
                MutationHandler(StoreVariantEdits);
                return;
            }

            StoreVariantEdits();
        }

        /// <summary>
        /// Walks every row of the table, hidden ones included. Delete rows delete their stored
        /// variant, and rows never stored need nothing. Other rows without a stored variant get a
        /// new variant and stored values, and are collected for the primary copy. Store rows then
        /// get the row's order position, have their old values deleted and the model's values
        /// stored.
        /// </summary>
        private void StoreVariantEdits()
        {
            base.FillControlsToItem();
            // The case must be stored before any new variant can reference it.
            _testCase.StoreIfEmpty();
            List<TestCaseVariant> list = new List<TestCaseVariant>();
            foreach (object obj in ((DataTable)assignedVariantsGridControl.DataSource).Rows)
            {
                DataRow dataRow = (DataRow)obj;
                TestCaseVariantValueCollection model = AssignedTestCaseVariantCombinationHelper.GetModel(dataRow);
                ActionToDo action = AssignedTestCaseVariantCombinationHelper.GetAction(dataRow);
                if (action == ActionToDo.Delete)
                {
                    model.TestCaseVariant?.Delete();
                }
                else
                {
                    // The combination has no stored variant yet; it was added in this dialog.
                    if (DBObjectBase.IsNullOrEmpty(model.TestCaseVariant))
                    {
                        TestCaseVariant testCaseVariant = CreateCaseVariant();
                        testCaseVariant.TestCase = _testCase;
                        testCaseVariant.Store();
                        model.TestCaseVariant = testCaseVariant;
                        foreach (TestCaseVariantValue testCaseVariantValue in model)
                        {
                            testCaseVariantValue.TestCaseVariant = testCaseVariant;
                            testCaseVariantValue.Store();
                        }

                        list.Add(testCaseVariant);
                    }

                    // The double order position is cast to int, which truncates it, e.g. 2.5
                    // becomes 2.
                    if (action == ActionToDo.Store && ((List<TestCaseVariantValue>)model).Count >= 0)
                    {
                        ((IOrderPosition)model.TestCaseVariant).OrderPosition = (int)AssignedTestCaseVariantCombinationHelper.GetOrderPosition(dataRow);
                        model.TestCaseVariant.Store();
                        // The stored values are deleted and the in-memory collection is cleared,
                        // so the model's values replace the old ones instead of being added to
                        // them.
                        ReadCaseVariantValues(model.TestCaseVariant).ForEach(delegate (TestCaseVariantValue v)
                           {
                               v.Delete();
                           });
                        ReadCaseVariantValues(model.TestCaseVariant).Clear();
                        foreach (TestCaseVariantValue testCaseVariantValue2 in model)
                        {
                            testCaseVariantValue2.TestCaseVariant = model.TestCaseVariant;
                            testCaseVariantValue2.Store();
                        }
                    }
                }
            }

            // Only variants created in this pass copy values from the primary variant, and only
            // when the project setting asks for it and a non-deleted primary exists.
            if (ReadCopyFromPrimary())
            {
                TestCaseVariant testCaseVariant2 = getPrimaryTestCaseVariant();
                if (testCaseVariant2 != null)
                {
                    list.ForEach(delegate (TestCaseVariant testCaseVariant)
                    {
                        CopyPrimaryVariantValues(testCaseVariant2, testCaseVariant);
                    });
                }
            }
        }

        /// <summary>
        /// Returns the variant of the first non-deleted row that is marked primary, or null. Rows
        /// without a stored variant are skipped.
        /// </summary>
        private TestCaseVariant getPrimaryTestCaseVariant()
        {
            foreach (object obj in ((DataTable)assignedVariantsGridControl.DataSource).Rows)
            {
                DataRow dataRow = (DataRow)obj;
                TestCaseVariantValueCollection model = AssignedTestCaseVariantCombinationHelper.GetModel(dataRow);
                if (AssignedTestCaseVariantCombinationHelper.GetAction(dataRow) != ActionToDo.Delete)
                {
                    bool? isPrimary = model.TestCaseVariant?.IsPrimary;
                    if (isPrimary.GetValueOrDefault())
                    {
                        return model.TestCaseVariant;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// If saving throws, DialogResult is reset to None so the OK button's DialogResult does not
        /// close the dialog, and the exception is rethrown.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                FillControlsToItem();
            }
            catch (System.Exception)
            {
                DialogResult = DialogResult.None;
                throw;
            }
        }

        private void buttonRemove_Click(object sender, System.EventArgs e)
        {
            doRemove(assignedVariantsGridView.GetSelectedRows());
            updateItemCountLabel();
        }

        /// <summary>
        /// Collects handles 0 to DataRowCount-1, which are the visible data rows; rows already
        /// marked Delete are hidden and are not included.
        /// </summary>
        private void buttonRemoveAll_Click(object sender, System.EventArgs e)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < assignedVariantsGridView.DataRowCount; i++)
            {
                list.Add(i);
            }

            doRemove(list.ToArray());
            updateItemCountLabel();
        }

        /// <summary>
        /// Rows are marked Delete instead of being removed, so StoreVariantEdits can still delete
        /// their stored variants. Rows never stored are removed without a prompt. If any selected
        /// variant is referenced by a test plan, removal needs the project setting plus a
        /// confirmation, and without the setting nothing is removed. Otherwise the user confirms
        /// with No as the default.
        /// </summary>
        private void doRemove(int[] rowIDs)
        {
            List<DataRow> list = new List<DataRow>();
            TestCaseVariantCollection testCaseVariantCollection = new TestCaseVariantCollection();
            foreach (int num in rowIDs)
            {
                DataRowView dataRowView = (DataRowView)assignedVariantsGridView.GetRow(num);
                TestCaseVariant testCaseVariant = AssignedTestCaseVariantCombinationHelper.GetModel(dataRowView.Row).TestCaseVariant;
                if (!DBObjectBase.IsNullOrEmpty(testCaseVariant))
                {
                    testCaseVariantCollection.Add(testCaseVariant);
                }

                list.Add(dataRowView.Row);
            }

            bool flag;
            if (testCaseVariantCollection.Count > 0)
            {
                if (HaveCaseVariantReferences(testCaseVariantCollection))
                {
                    if (CanDeleteReferencedVariants())
                    {
                        flag = MyMessageBox.Show(new MyMessageBoxInformation
                        {
                            Owner = this,
                            Text = Resources.ConfirmDeleteVariant,
                            Caption = AppVersionInfo.AppName,
                            Buttons = MessageBoxButtons.YesNo,
                            Icon = MessageBoxIcon.Question,
                            DefaultButton = MessageBoxDefaultButton.Button2,
                        }
                            .SetButtonText(DialogResult.Yes, Resources.SR_Delete)
                            .SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes;
                    }
                    else
                    {
                        MyMessageBox.Show(new MyMessageBoxInformation
                        {
                            Owner = this,
                            Text = Resources.CannotRemoveVariant,
                            Caption = AppVersionInfo.AppName,
                            Buttons = MessageBoxButtons.OK,
                            Icon = MessageBoxIcon.Information,
                        });
                        flag = false;
                    }
                }
                else
                {
                    // The message depends on whether every selected row has a stored variant.
                    string text = testCaseVariantCollection.Count == list.Count ? Resources.ConfirmeSome : Resources.ConfirmAll;
                    flag = MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = this,
                        Text = text,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.YesNo,
                        Icon = MessageBoxIcon.Question,
                        DefaultButton = MessageBoxDefaultButton.Button2,
                    }
                        .SetButtonText(DialogResult.Yes, Resources.SR_Remove)
                        .SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes;
                }
            }
            else
            {
                flag = true;
            }

            if (flag)
            {
                foreach (DataRow dataRow in list)
                {
                    AssignedTestCaseVariantCombinationHelper.SetAction(dataRow, ActionToDo.Delete);
                }
            }

            updateItemCountLabel();
        }

        /// <summary>
        /// The protected virtual hooks below route every project read, creation and setting lookup;
        /// by default they go to the current project through MainHost.
        /// </summary>
        protected virtual TestVariantCollection ReadVariants()
        {
            return MainHost.Current.CurrentProject.TestVariantManager.GetAllTestVariants();
        }

        protected virtual TestVariantValueCollection ReadVariantValues(TestVariant variant)
        {
            return variant.Values;
        }

        /// <summary>
        /// Returns one value collection per variant the case already has; MakeTable turns each
        /// collection into a row.
        /// </summary>
        protected virtual IEnumerable<TestCaseVariantValueCollection> ReadCaseCombinations()
        {
            return from variant in _testCase.Variants
                   select variant.TestCaseVariantValues;
        }

        protected virtual TestCaseVariantValueCollection ReadCaseVariantValues(TestCaseVariant variant)
        {
            return variant.TestCaseVariantValues;
        }

        /// <summary>
        /// Resolver that MakeTable uses to map a case value to its variant value.
        /// </summary>
        protected virtual TestVariantValue ResolveCaseVariantValue(TestCaseVariantValue value)
        {
            return value.TestVariantValue;
        }

        protected virtual TestCaseVariant CreateCaseVariant()
        {
            return MainHost.Current.CurrentProject.TestCaseManager.CreateNewTestCaseVariant();
        }

        protected virtual TestCaseVariantValue CreateCaseVariantValue()
        {
            return MainHost.Current.CurrentProject.TestCaseManager.CreateNewTestCaseVariantValue();
        }

        protected virtual bool ReadCopyFromPrimary()
        {
            return _testCase.Project.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant;
        }

        protected virtual void CopyPrimaryVariantValues(TestCaseVariant primary, TestCaseVariant target)
        {
            SybeNix.Main.TestUnitsAndCases.TestCasesQuick.QuickTestCopyHelper.CopyQuickTestValuesFromPrimaryVariant(primary, target);
        }

        protected virtual bool HaveCaseVariantReferences(TestCaseVariantCollection variants)
        {
            return MainHost.Current.CurrentProject.TestCaseManager.HasElementOrChildrenTestPlanReferences(variants);
        }

        protected virtual bool CanDeleteReferencedVariants()
        {
            return MainHost.Current.CurrentProject.Settings.CanDeletePoolElementsThatHaveTestPlanReferences;
        }

        /// <summary>
        /// Upper limit on the number of assigned combinations; it gates Add and Add All and stops
        /// the doAddAll loop.
        /// </summary>
        protected virtual int ReadCombinationMaximum()
        {
            return MainHost.Current.CurrentProject.Settings.TestVariantCombinationsAddMaximumAmount;
        }

        /// <summary>
        /// When the possible product reaches this value, Add All asks for confirmation first.
        /// </summary>
        protected virtual int ReadCombinationWarningThreshold()
        {
            return MainHost.Current.CurrentProject.Settings.TestVariantCombinationsAddWarningThreshold;
        }

        /// <summary>
        /// OK is always enabled, so the other conditions come down to counts. Replace needs exactly
        /// one selected row and Remove at least one. Add All is disabled when the full product
        /// reaches the maximum; e.g. with a maximum of 100 and a product of 120 it stays off even
        /// with no rows assigned. Move up is off on the first handle and move down on the last.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();

            if (_updateUIEnabled)
            {
                // Counts selected data rows only, so group rows do not count.
                int selectedCount = DevExpressGridExtensions.GetSelectedDataRowCount(assignedVariantsGridView);

                buttonOK.Enabled = true;
                buttonReplace.Enabled = buttonOK.Enabled && selectedCount == 1;
                buttonRemove.Enabled = buttonOK.Enabled && selectedCount > 0;
                buttonRemoveAll.Enabled = buttonOK.Enabled && assignedVariantsGridView.DataRowCount > 0;

                int maximum = ReadCombinationMaximum();
                buttonAdd.Enabled = buttonOK.Enabled && assignedVariantsGridView.DataRowCount < maximum;
                buttonAddAll.Enabled = buttonOK.Enabled &&
                                       availableVariantsGridView.DataRowCount > 0 &&
                                       assignedVariantsGridView.DataRowCount < maximum &&
                                       maximumCartesianProduct < maximum;

                buttonMoveUp.Enabled = selectedCount == 1 &&
                                       assignedVariantsGridView.GetSelectedRows().First() > 0;
                buttonMoveDown.Enabled = selectedCount == 1 &&
                                         assignedVariantsGridView.GetSelectedRows().First() < assignedVariantsGridView.RowCount - 1;
            }
        }

        /// <summary>
        /// Writes the visible row count into the template, e.g. 3 rows puts "3" where "{ItemCount}"
        /// was. RefreshData reruns CustomRowFilter, so rows just marked Delete disappear, and
        /// UpdateUI then refreshes the buttons.
        /// </summary>
        private void updateItemCountLabel()
        {
            itemCountLabel.Text = _initialItemCountLabelText.Replace("{ItemCount}", assignedVariantsGridView.DataRowCount.ToString(CultureInfo.InvariantCulture));
            assignedVariantsGridView.RefreshData();
            UpdateUI();
        }
    }
}
