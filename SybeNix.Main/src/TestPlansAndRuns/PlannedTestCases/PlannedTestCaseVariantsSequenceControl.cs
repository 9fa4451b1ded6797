/*
 * Shows the planned test case variants of a test plan as a checklist grid and reports which rows
 * are checked. There is one row per variant and one column per test variant definition. The user
 * can check, uncheck, invert and reorder the rows. On Load, outside design mode,
 * InitiallyFillLists reads definitions and rows through the overridable Read* methods, rebuilds
 * the columns and nodes, checks every row and sets _isLoaded. Button clicks and tree events lead
 * to UpdateUI, which enables buttons from the selection and check counts, and to
 * notifyCheckChanged, which raises CheckChanged. The shared _omitUpdate flag mutes both during
 * bulk changes so that listeners get one notification at the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SybeNix.Main.Helper.ExtendedTree;

using VelbeLio;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Columns;

using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases
{
	public class PlannedTestCaseVariantsSequenceControl : ExtendedUserControlBase
	{
		/// <summary>
		/// Set once InitiallyFillLists has filled the tree; until then SelectedVariantValues
		/// returns null instead of a collection.
		/// </summary>
		private bool _isLoaded = false;

		/// <summary>
		/// While true, UpdateUI leaves the button states alone and notifyCheckChanged raises
		/// nothing; bulk operations turn it on around their work.
		/// </summary>
		private bool _omitUpdate = false;

		private System.ComponentModel.IContainer components = null;
		private MySimpleButton buttonMoveDown;
		private MySimpleButton buttonMoveUp;
		private MySimpleButton buttonSelectFlip;
		private MySimpleButton buttonSelectNone;
		private MySimpleButton buttonSelectAll;
		private ExtendedTreeListControl variantsListView;
		private TablePanel sequenceTablePanel;
		private RepositoryItemMemoEdit sequenceValueEditor;
		private FlowLayoutPanel sequenceActions;
		private HostedContentPadding _sequenceContentPadding;

		/// <summary>
		/// Stored in each node's Tag: it carries the row's value collection and reports the node's
		/// live index as its order position, so nothing here needs renumbering after a move.
		/// </summary>
		private sealed class TagWrapper : IOrderPosition
		{
			private TreeListNode _lvi = null;
			private TreeList _treeList = null;

			public TagWrapper(TreeListNode lvi, PlannedTestCaseVariantValueCollection item, TreeList treeList)
			{
				this._lvi = lvi;
				this._treeList = treeList;
				Item = item;
			}

			public PlannedTestCaseVariantValueCollection Item { get; }

			int IOrderPosition.OrderPosition
			{
				get
				{
					// Read from the node's current index, so after MoveItemUpByOne the same
					// wrapper reports the new place.
					return _lvi.GetIndex(_treeList);
				} 
				set
				{
					// do nothing
					// (cannot set this!)
				}
			}

			void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
			{
				// do nothing ...
				// (cannot store this!)
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TestPlan TestPlan { private get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CheckCount
		{
			get { return this.variantsListView.CheckedNodeCount; }
		}
			
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		/// <summary>
		/// list of all selected <see cref="PlannedTestCaseVariantValueCollection"/>
		/// </summary>
		public PlannedTestCaseVariantValueCollectionCollection SelectedVariantValues
		{
			get
			{
				// Callers must tell null (not yet loaded) apart from an empty collection (loaded,
				// nothing checked).
				if (_isLoaded)
				{
					PlannedTestCaseVariantValueCollectionCollection collections =
							new PlannedTestCaseVariantValueCollectionCollection();
					// Unwraps each checked node's TagWrapper into its Item, in the order
					// CheckedNodes yields them; a row whose ReadSequenceValues gave null passes a
					// null Item.
					collections.AddRange(
						variantsListView.CheckedNodes.Select(
						delegate (DevExpress.XtraTreeList.Nodes.TreeListNode item)
						{
							return ((TagWrapper)item.Tag);
						}).Select(delegate (TagWrapper coll)
						{
							return coll.Item;
						})
						);
					return collections;
				}
				return null;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		/// <summary>
		/// are there any selected items (<see cref="PlannedTestCaseVariantValueCollection"/>)
		/// </summary>
		public bool HasSelectedItems
		{
			get
			{
				// Counts checked rows, not the highlighted selection.
				return variantsListView.CheckedNodes.Count > 0;
			}
		}

		public override void UpdateUI()
		{
			base.UpdateUI();
			if (!_omitUpdate)
			{
				var totalNodeCount = variantsListView.TotalNodeCount;
				var checkedNodeCount = variantsListView.CheckedNodeCount;
				// Moving needs exactly one selected row; with 3 rows and index 2 selected, up is
				// enabled and down is not, since 2 < 2 fails.
				buttonMoveUp.Enabled = variantsListView.Selection.Count == 1 && variantsListView.Selection[0].GetIndex(variantsListView) > 0;
				buttonMoveDown.Enabled = variantsListView.Selection.Count == 1 && variantsListView.Selection[0].GetIndex(variantsListView) < totalNodeCount - 1;
				// With 4 rows all checked, Select all is off and Select none is on; flip only
				// needs at least one row.
				buttonSelectAll.Enabled = totalNodeCount > 0 && checkedNodeCount < totalNodeCount;
				buttonSelectNone.Enabled = totalNodeCount > 0 && checkedNodeCount > 0;
				buttonSelectFlip.Enabled = totalNodeCount > 0;
			}
		}

		public PlannedTestCaseVariantsSequenceControl()
		{
			// The designer controls must exist before the layout step moves the list and buttons
			// into the table panel.
			InitializeComponent();
			InitializePlannedSequenceLayout();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlannedTestCaseVariantsSequenceControl));
			buttonMoveDown = new MySimpleButton();
			buttonMoveUp = new MySimpleButton();
			buttonSelectFlip = new MySimpleButton();
			buttonSelectNone = new MySimpleButton();
			buttonSelectAll = new MySimpleButton();
			variantsListView = new ExtendedTreeListControl();
			((System.ComponentModel.ISupportInitialize)(variantsListView)).BeginInit();
			SuspendLayout();
			// 
			// buttonMoveDown
			// 
			resources.ApplyResources(buttonMoveDown, "buttonMoveDown");
			buttonMoveDown.Appearance.Font = (Font)resources.GetObject("buttonMoveDown.Appearance.Font");
			buttonMoveDown.Appearance.FontSizeDelta = (int)resources.GetObject("buttonMoveDown.Appearance.FontSizeDelta");
			buttonMoveDown.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonMoveDown.Appearance.FontStyleDelta");
			buttonMoveDown.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonMoveDown.Appearance.GradientMode");
			buttonMoveDown.Appearance.Image = (Image)resources.GetObject("buttonMoveDown.Appearance.Image");
			buttonMoveDown.Appearance.Options.UseFont = true;
			buttonMoveDown.Name = "buttonMoveDown";
			buttonMoveDown.WantDrawFocusRectangle = true;
			buttonMoveDown.Click += new System.EventHandler(buttonMoveDown_Click);
			// 
			// buttonMoveUp
			// 
			resources.ApplyResources(buttonMoveUp, "buttonMoveUp");
			buttonMoveUp.Appearance.Font = (Font)resources.GetObject("buttonMoveUp.Appearance.Font");
			buttonMoveUp.Appearance.FontSizeDelta = (int)resources.GetObject("buttonMoveUp.Appearance.FontSizeDelta");
			buttonMoveUp.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonMoveUp.Appearance.FontStyleDelta");
			buttonMoveUp.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonMoveUp.Appearance.GradientMode");
			buttonMoveUp.Appearance.Image = (Image)resources.GetObject("buttonMoveUp.Appearance.Image");
			buttonMoveUp.Appearance.Options.UseFont = true;
			buttonMoveUp.Name = "buttonMoveUp";
			buttonMoveUp.WantDrawFocusRectangle = true;
			buttonMoveUp.Click += new System.EventHandler(buttonMoveUp_Click);
			// 
			// buttonSelectFlip
			// 
			resources.ApplyResources(buttonSelectFlip, "buttonSelectFlip");
			buttonSelectFlip.Appearance.Font = (Font)resources.GetObject("buttonSelectFlip.Appearance.Font");
			buttonSelectFlip.Appearance.FontSizeDelta = (int)resources.GetObject("buttonSelectFlip.Appearance.FontSizeDelta");
			buttonSelectFlip.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonSelectFlip.Appearance.FontStyleDelta");
			buttonSelectFlip.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonSelectFlip.Appearance.GradientMode");
			buttonSelectFlip.Appearance.Image = (Image)resources.GetObject("buttonSelectFlip.Appearance.Image");
			buttonSelectFlip.Appearance.Options.UseFont = true;
			buttonSelectFlip.Name = "buttonSelectFlip";
			buttonSelectFlip.WantDrawFocusRectangle = true;
			buttonSelectFlip.Click += new System.EventHandler(buttonSelectFlip_Click);
			// 
			// buttonSelectNone
			// 
			resources.ApplyResources(buttonSelectNone, "buttonSelectNone");
			buttonSelectNone.Appearance.Font = (Font)resources.GetObject("buttonSelectNone.Appearance.Font");
			buttonSelectNone.Appearance.FontSizeDelta = (int)resources.GetObject("buttonSelectNone.Appearance.FontSizeDelta");
			buttonSelectNone.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonSelectNone.Appearance.FontStyleDelta");
			buttonSelectNone.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonSelectNone.Appearance.GradientMode");
			buttonSelectNone.Appearance.Image = (Image)resources.GetObject("buttonSelectNone.Appearance.Image");
			buttonSelectNone.Appearance.Options.UseFont = true;
			buttonSelectNone.Name = "buttonSelectNone";
			buttonSelectNone.WantDrawFocusRectangle = true;
			buttonSelectNone.Click += new System.EventHandler(buttonSelectNone_Click);
			// 
			// buttonSelectAll
			// 
			resources.ApplyResources(buttonSelectAll, "buttonSelectAll");
			buttonSelectAll.Appearance.Font = (Font)resources.GetObject("buttonSelectAll.Appearance.Font");
			buttonSelectAll.Appearance.FontSizeDelta = (int)resources.GetObject("buttonSelectAll.Appearance.FontSizeDelta");
			buttonSelectAll.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonSelectAll.Appearance.FontStyleDelta");
			buttonSelectAll.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonSelectAll.Appearance.GradientMode");
			buttonSelectAll.Appearance.Image = (Image)resources.GetObject("buttonSelectAll.Appearance.Image");
			buttonSelectAll.Appearance.Options.UseFont = true;
			buttonSelectAll.Name = "buttonSelectAll";
			buttonSelectAll.WantDrawFocusRectangle = true;
			buttonSelectAll.Click += new System.EventHandler(buttonSelectAll_Click);
			// 
			// variantsListView
			// 
			resources.ApplyResources(variantsListView, "variantsListView");
            this.variantsListView.DataSource = null;
            this.variantsListView.Name = "variantsListView";
			this.variantsListView.OptionsBehavior.Editable = false;
			this.variantsListView.OptionsBehavior.ResizeNodes = false;
			this.variantsListView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.variantsListView.OptionsView.ShowButtons = false;
			this.variantsListView.OptionsView.ShowCheckBoxes = true;
			this.variantsListView.OptionsView.ShowHorzLines = false;
			this.variantsListView.OptionsView.ShowIndicator = false;
			this.variantsListView.OptionsView.ShowRoot = false;
			this.variantsListView.OptionsView.ShowVertLines = false;
			this.variantsListView.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.variantsListView_AfterCheckNode);
			this.variantsListView.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.variantsListView_FocusedNodeChanged);
			this.variantsListView.SelectionChanged += new System.EventHandler(this.variantsListView_SelectionChanged);
			// 
			// PlannedTestCaseVariantsSequenceControl
			// 
			resources.ApplyResources(this, "$this");
			this.Appearance.BackColor = (Color)resources.GetObject("PlannedTestCaseVariantsSequenceControl.Appearance.BackColor");
			this.Appearance.Font = (Font)resources.GetObject("PlannedTestCaseVariantsSequenceControl.Appearance.Font");
			this.Appearance.FontSizeDelta = (int)resources.GetObject("PlannedTestCaseVariantsSequenceControl.Appearance.FontSizeDelta");
			this.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("PlannedTestCaseVariantsSequenceControl.Appearance.FontStyleDelta");
			this.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("PlannedTestCaseVariantsSequenceControl.Appearance.GradientMode");
			this.Appearance.Image = (Image)resources.GetObject("PlannedTestCaseVariantsSequenceControl.Appearance.Image");
			this.Appearance.Options.UseBackColor = true;
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.variantsListView);
			this.Controls.Add(this.buttonMoveDown);
			this.Controls.Add(this.buttonMoveUp);
			this.Controls.Add(this.buttonSelectFlip);
			this.Controls.Add(this.buttonSelectNone);
			this.Controls.Add(this.buttonSelectAll);
			this.Name = "PlannedTestCaseVariantsSequenceControl";
			this.Load += new System.EventHandler(this.plannedTestCaseVariantsSequenceControl_Load);
			((System.ComponentModel.ISupportInitialize)(variantsListView)).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// Turns off the padding helper made in InitializePlannedSequenceLayout; the field is only
		/// set after construction.
		/// </summary>
		internal void UseParentContentPadding()
		{
			_sequenceContentPadding.Enabled = false;
		}

		private void InitializePlannedSequenceLayout()
		{
			// Captured by the closures below so they can query and post to this control.
			var candidate = this;
			Padding = Padding.Empty;
			sequenceTablePanel = new TablePanel { Name = "plannedSequenceTablePanel", Dock = DockStyle.Fill, Padding = new Padding(12) };
			var table = sequenceTablePanel;
			// One full-width column: row 0 takes the remaining height for the list, and row 1
			// sizes to the button strip.
			table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
			table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
			table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
			base.Controls.Add(table);
			_sequenceContentPadding = new HostedContentPadding(this, table, 12);
			// Re-parents the list into cell (0,0) with an 8 px gap above the buttons.
			DialogTableLayout.AddCell(table, variantsListView, 0, 0, new Padding(0, 0, 0, 8));
			sequenceValueEditor = new RepositoryItemMemoEdit { WordWrap = true };
			variantsListView.RepositoryItems.Add(sequenceValueEditor);
			variantsListView.OptionsBehavior.AutoNodeHeight = true;
			variantsListView.OptionsView.AutoWidth = true;
			variantsListView.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
			variantsListView.Appearance.HeaderPanel.TextOptions.WordWrap = WordWrap.Wrap;
			variantsListView.Appearance.HeaderPanel.Options.UseTextOptions = true;
			var actions = new FlowLayoutPanel
			{
				Name = "plannedSequenceActions",
				AutoSize = false,
				WrapContents = true,
				FlowDirection = FlowDirection.LeftToRight,
				Margin = Padding.Empty
			};
			sequenceActions = actions;
			var buttons = SequenceButtons();
			// Moves each designer button into the flow panel and overrides its docking so the
			// buttons run left to right and wrap.
			foreach (SimpleButton button in buttons)
			{
				actions.Controls.Add(button);
				button.Dock = DockStyle.None;
				button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				button.AutoSize = true;
				button.TabStop = true;
				DialogTableLayout.ConfigureSelectionAction(button);
			}
			DialogTableLayout.AddCell(table, actions, 1, 0, Padding.Empty);
			// Coalesces bursts of Layout and visibility events into one posted recalculation; it
			// is reset in finally so an exception does not block later runs.
			bool queued = false;
			void updateSize()
			{
				// No handle means BeginInvoke cannot be posted; HandleCreated calls updateSize
				// again later.
				if (queued || !candidate.IsHandleCreated || candidate.IsDisposed)
				{
					return;
				}
				queued = true;
				// Deferred so the buttons' positions are read after the current layout pass has
				// placed them.
				candidate.BeginInvoke(new Action(delegate
				{
					try
					{
						if (candidate.IsDisposed || !candidate.Visible)
						{
							return;
						}
						actions.PerformLayout();
						// Height of the wrapped strip: with two rows of 30 px buttons and 8 px
						// bottom margins, the second row's bottom is 68, so required is 76.
						var required = buttons.Max(button => button.Bottom + button.Margin.Bottom);
						var size = new Size(0, required);
						// Min and max are pinned to the same height so the auto-size row takes
						// exactly the wrapped buttons.
						if (actions.MinimumSize != size)
						{
							actions.MinimumSize = size;
						}
						if (actions.MaximumSize != size)
						{
							actions.MaximumSize = size;
						}
						// Width is at least 320 logical units or the widest button plus table
						// padding. At 100 % with required 76, header 30 and data 34, the height is
						// 76 + max(120, 30+34+24) = 196, plus padding and margins.
						candidate.MinimumSize = new Size(
							Math.Max(
								candidate.LogicalToDeviceUnits(320),
								buttons.Max(button => button.Width + button.Margin.Horizontal) + table.Padding.Horizontal),
							required + Math.Max(
								candidate.LogicalToDeviceUnits(120),
								variantsListView.ViewInfo.ColumnPanelHeight + MinimumSequenceDataHeight() +
									candidate.LogicalToDeviceUnits(24)) +
								table.Padding.Vertical + variantsListView.Margin.Vertical);
					}
					finally
					{
						queued = false;
					}
				}));
			}
			// Re-measure when the strip lays out or visibility changes; handle creation and DPI
			// changes first rescale fonts and margins.
			actions.Layout += delegate { updateSize(); };
			VisibleChanged += delegate { updateSize(); };
			HandleCreated += delegate { UpdateSequenceMetrics(); updateSize(); };
			DpiChangedAfterParent += delegate { UpdateSequenceMetrics(); };
			// Applies the initial font; sequenceTablePanel is already set here, so the guard
			// passes.
			UpdateSequenceMetrics();
		}

		private int MinimumSequenceDataHeight()
		{
			// A floor of two text lines, used for an empty list or when rows are shorter.
			int headerHeight = Font.Height * 2;
			if (variantsListView.Nodes.Count == 0)
			{
				return headerHeight;
			}
			// Clamped so a stale top index cannot fall outside Nodes. The height of the first
			// visible row is used, since AutoNodeHeight lets rows differ.
			int topIndex = Math.Clamp(variantsListView.TopVisibleNodeIndex, 0, variantsListView.Nodes.Count - 1);

			return Math.Max(headerHeight, variantsListView.ViewInfo.GetTotalNodeHeight(variantsListView.Nodes[topIndex]));
		}

		/// <summary>
		/// Builds a new array on each call; the order sets the flow order in the strip.
		/// </summary>
		private SimpleButton[] SequenceButtons() => new SimpleButton[]
		{
			buttonSelectAll, buttonSelectNone, buttonSelectFlip, buttonMoveUp, buttonMoveDown
		};

		private void UpdateSequenceMetrics()
		{
			// OnFontChanged can run before the table exists; this check skips those early calls.
			if (sequenceTablePanel == null)
			{
				return;
			}
			foreach (var button in SequenceButtons())
			{
				button.Font = Font;
				DialogTableLayout.ConfigureSelectionAction(button);
				button.Margin = new Padding(0, 0, LogicalToDeviceUnits(8), LogicalToDeviceUnits(8));
			}
			variantsListView.Font = Font;
			variantsListView.Appearance.Row.Font = variantsListView.Appearance.HeaderPanel.Font = Font;
			variantsListView.Appearance.Row.Options.UseFont =
				variantsListView.Appearance.HeaderPanel.Options.UseFont = true;
			// With a 17 px font at 100 %, the row height is max(24, 17+8) = 25.
			variantsListView.RowHeight = Math.Max(LogicalToDeviceUnits(24), Font.Height + LogicalToDeviceUnits(8));
			// Resets the header height to its default so ColumnHeaderAutoHeight can size wrapped
			// captions.
			variantsListView.ColumnPanelRowHeight = -1;
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			UpdateSequenceMetrics();
		}

		public override void InitiallyFillLists()
		{
			base.InitiallyFillLists();

			var definitions = ReadSequenceColumns().ToArray();
			// Maps each definition ID to its column index; ToDictionary throws on a duplicate ID.
			var positions = definitions.Select((TestVariant definition, int index) => (definition.ID, index))
				.ToDictionary(item => item.ID, item => item.index);
			// Keeps at least one cell per row so slot 0 can hold a name when there are no
			// definitions.
			var columnCount = Math.Max(1, definitions.Length);
			var sequences = ReadSequenceRows().Select(variant =>
			{
				var collection = ReadSequenceValues(variant);
				// Rows with values start with a dash in every cell. With definitions A and B and a
				// row that only sets B, the cells become ["—", valueB].
				var values = Enumerable.Repeat<object>(
					collection is { Count: > 0 } ? "—" : string.Empty,
					columnCount).ToArray();
				if (collection is not { Count: > 0 })
				{
					var rowName = ReadSequenceRowName(variant);
					// Null and empty names both fall back to the project's primary variant name.
					values[0] = rowName?.Length > 0
						? rowName
						: ReadSequencePrimaryName();
				}
				if (collection != null)
				{
					foreach (var value in collection)
					{
						var source = ReadSequenceValue(value);
						// Values without a definition are skipped; a definition not returned by
						// ReadSequenceColumns makes the lookup throw.
						if (source.Definition != null)
						{
							values[positions[source.Definition.ID]] = source.Value;
						}
					}
				}
				return (values, item: collection, primary: variant?.IsPrimary == true);
			}).ToArray();

			// AppendNode fills cells by column position, so VisibleIndex = index lines up with the
			// value arrays built above.
			var columns = definitions.Select((TestVariant definition, int index) => new TreeListColumn
			{
				Caption = definition.Title,
				FieldName = "Variant" + definition.ID,
				Name = "sequenceColumn" + index,
				Visible = true,
				VisibleIndex = index,
				MinWidth = LogicalToDeviceUnits(120),
				Width = LogicalToDeviceUnits(200),
				ColumnEdit = sequenceValueEditor
			}).ToArray();
			// With no definitions, a single column shows the name placed in values[0].
			if (columns.Length == 0)
			{
				columns = new[] { new TreeListColumn {
					Caption = ReadSequencePrimaryName(), FieldName = "Primary",
					Name = "sequencePrimaryColumn", Visible = true, VisibleIndex = 0,
					ColumnEdit = sequenceValueEditor } };
			}
			// The grid is read-only and unsorted, so the node order stays the sequence order that
			// moves change.
			foreach (var column in columns)
			{
				column.OptionsColumn.AllowSort = false;
				column.OptionsColumn.AllowMove = false;
				column.OptionsColumn.AllowEdit = false;
			}

			// The previous value is restored, not cleared, so an outer bulk operation stays muted.
			var oldOUV = _omitUpdate;
			_omitUpdate = true;
			variantsListView.BeginUnboundLoad();
			try
			{
				foreach (TreeListNode node in variantsListView.Nodes)
				{
					variantsListView.SetNodeNonBold(node);
				}
				variantsListView.ClearNodes();
				variantsListView.Columns.Clear();
				variantsListView.Columns.AddRange(columns);
				foreach (var sequence in sequences)
				{
					var node = variantsListView.AppendNode(sequence.values, null);
					node.Tag = new TagWrapper(node, sequence.item, variantsListView);
					if (sequence.primary)
					{
						variantsListView.SetNodeBold(node);
					}
					// Every row starts checked. The AfterCheckNode calls are muted here, and one
					// notifyCheckChanged follows below.
					node.Checked = true;
				}
				_isLoaded = true;
			}
			finally
			{
				// The nested finally restores _omitUpdate even if EndUnboundLoad throws.
				try
				{
					variantsListView.EndUnboundLoad();
				}
				finally
				{
					_omitUpdate = oldOUV;
				}
			}
			// Run again so the fonts and row height apply to the new columns and nodes.
			UpdateSequenceMetrics();

			UpdateUI();
			notifyCheckChanged();
		}

		private void plannedTestCaseVariantsSequenceControl_Load(object sender, EventArgs e)
		{
			// load lists
			if (!DesignModeHelper.IsDesignMode)
			{
				// Skipped in the designer, where no current project is available to read.
				InitiallyFillLists();
			}
		}

		private void buttonMoveUp_Click(object sender, EventArgs e)
		{
			// Mutes UpdateUI during the move; the buttons are refreshed once afterwards. Checks do
			// not change, so CheckChanged is not raised.
			_omitUpdate = true;
			try
			{
				// make sure, we have initial numbering
				variantsListView.EnsureItemsOrderPositionsSet(SybeNix.Runtime.Code.ThreadPooling.ThreadPoolManager.Instance);
				var items = variantsListView.SelectedNodes;
				// UpdateUI enables this button only for exactly one selected row, so the first
				// entry is that row.
				var item = items.Count > 0 ? items[0] : null;
				variantsListView.MoveItemUpByOne(item);
				// Renumbers after the move so the positions match the new node order.
				variantsListView.EnsureItemsOrderPositionsSet(SybeNix.Runtime.Code.ThreadPooling.ThreadPoolManager.Instance);
			}
			finally
			{
				_omitUpdate = false;
			}

			UpdateUI();
		}

		private void buttonMoveDown_Click(object sender, EventArgs e)
		{
			_omitUpdate = true;
			try
			{
				// make sure, we have initial numbering
				variantsListView.EnsureItemsOrderPositionsSet(SybeNix.Runtime.Code.ThreadPooling.ThreadPoolManager.Instance);
				var items = variantsListView.SelectedNodes;
				var item = items.Count > 0 ? items[0] : null;
				// Mirrors the move up, shifting the single selected row one place down.
				variantsListView.MoveItemDownByOne(item);
				variantsListView.EnsureItemsOrderPositionsSet(SybeNix.Runtime.Code.ThreadPooling.ThreadPoolManager.Instance);
			}
			finally
			{
				_omitUpdate = false;
			}

			UpdateUI();
		}

		private void buttonSelectAll_Click(object sender, EventArgs e)
		{
			SetSequenceChecks(_ => true);
		}

		private void buttonSelectNone_Click(object sender, EventArgs e)
		{
			SetSequenceChecks(_ => false);
		}

		/// <summary>
		/// Applies state to each root node; the tree is flat because every node is appended without
		/// a parent. The flip reads each node's current check.
		/// </summary>
		private void SetSequenceChecks(Func<TreeListNode, bool> state)
		{
			var oldOUV = _omitUpdate;
			_omitUpdate = true;
			variantsListView.BeginUpdate();
			try
			{
				foreach (TreeListNode node in variantsListView.Nodes)
				{
					node.Checked = state(node);
				}
			}
			finally
			{
				try
				{
					variantsListView.EndUpdate();
				}
				finally
				{
					_omitUpdate = oldOUV;
				}
			}

			// A single refresh and notification replaces the per-node AfterCheckNode calls that
			// were muted above.
			UpdateUI();
			notifyCheckChanged();
		}

		public event EventHandler CheckChanged;

		private void variantsListView_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
		{
			// focus changed ...
			UpdateUI();
		}

		private void variantsListView_SelectionChanged(object sender, EventArgs e)
		{
			// selection changed ...
			UpdateUI();
		}

		private void variantsListView_AfterCheckNode(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
		{
			// A check by the user notifies listeners at once; during bulk changes _omitUpdate
			// mutes this.
			UpdateUI();
			notifyCheckChanged();
		}

		private void notifyCheckChanged()
		{
			if (_omitUpdate)
            {
                return;
            }

            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null invocation.
            var ev = CheckChanged;
			if (ev != null)
			{
				ev(this, EventArgs.Empty);
			}
		}

		private void buttonSelectFlip_Click(object sender, EventArgs e)
		{
			SetSequenceChecks(node => !node.Checked);
		}

		/// <summary>
		/// Overridable data sources; by default they read from the current project.
		/// ReadSequenceRows uses TestPlan, which must be set before Load.
		/// </summary>
		protected virtual IEnumerable<TestVariant> ReadSequenceColumns() =>
			MainHost.Current.CurrentProject.TestVariantManager.GetAllTestVariants();

		protected virtual IEnumerable<PlannedTestCaseVariant> ReadSequenceRows() =>
			MainHost.Current.CurrentProject.TestRunManager.GetAllDistinctPlannedTestCaseVariants(TestPlan);

		protected virtual PlannedTestCaseVariantValueCollection ReadSequenceValues(PlannedTestCaseVariant variant) =>
			variant?.PlannedTestCaseVariantValues;

		protected virtual string ReadSequenceRowName(PlannedTestCaseVariant variant) => variant?.ElementName;

		protected virtual string ReadSequencePrimaryName() =>
			MainHost.Current.CurrentProject.Settings.GetPrimaryTestCaseVariantName();

		protected virtual (TestVariant Definition, string Value) ReadSequenceValue(PlannedTestCaseVariantValue value)
		{
			// The cell text is the Name of the linked TestVariantValue, and its TestVariant picks
			// the column.
			var planned = value.TestVariantValue;
			return (planned.TestVariant, planned.Name);
		}
	}
}
