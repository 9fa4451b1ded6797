/*
 * Shows a hierarchy of WordStructureItem objects as a checkable tree, lets the user tick nodes,
 * and reports which items are ticked. Fill rebuilds the tree recursively. Ticking a node pushes
 * its state down to the nodes below it. The bulk select buttons set every node. CheckCount is
 * updated incrementally by these paths, and SelectionChanged fires after each of them.
 * CheckedItems walks the tree on demand, and the constructor builds the designer controls first
 * and then places them in a table layout whose font is kept in step with the control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary.Skinning.CustomButton;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.StructureParsing;

namespace SybeNix.Main.Requirements.WordImporting
{
	/// <summary>
	/// Tree nodes carry their WordStructureItem in Tag, and CheckCount mirrors how many nodes are
	/// ticked.
	/// </summary>
	public class WordStructureTreeControl : ExtendedUserControlBase
	{
		/// <summary>
		/// True only between the assignment in treeView_AfterCheckNode and its finally block.
		/// </summary>
		private bool _insideTraverseAfterCheck;

		private System.ComponentModel.IContainer? components = null;
		private TablePanel? wordStructureTablePanel;
		private ExtendedTreeListControl treeView;
		private TreeListColumn treeListColumn1;
		private MySimpleButton buttonCollapseAll;
		private MySimpleButton buttonSelectNone;
		private MySimpleButton buttonSelectAll;
		private MySimpleButton buttonExpandAll;

		/// <summary>
		/// InitializeComponent must run first, because InitializeWordStructureLayout places
		/// treeView and the buttons into the panel and assigns the column editor.
		/// </summary>
		public WordStructureTreeControl()
		{
			InitializeComponent();
			InitializeWordStructureLayout();
		}

		public void Fill(IEnumerable<WordStructureItem> rootItems)
		{
			// Resets both the nodes and the count, and still raises SelectionChanged when no items
			// are passed.
			treeView.Nodes.Clear();
			CheckCount = 0;

			// Each root's subtree is added depth first, parent before children.
			foreach (var rootItem in rootItems)
			{
				this.addNode(rootItem, parent: null);
			}

			this.notifySelectionChanged();
		}//Fill


		/// <summary>
		/// Example: a root with children A and B, where A has child C, is appended in the order
		/// root, A, C, B.
		/// </summary>
		private void addNode(WordStructureItem item, TreeListNode? parent)
		{
			// The item is stored as the node's Tag, and CheckedItems casts it back.
			var node = this.treeView.AppendNode(new[] { item.Name }, parent, item);
			foreach (var childNode in item.ChildItems)
			{
				addNode(childNode, node);
			}
		}

		public void ExpandAll()
		{
			this.treeView.ExpandAll();
		}


		#region button events
		private void buttonSelectAll_Click(object? sender, EventArgs? e)
		{
			// The wait cursor stays up across both the bulk change and the UI refresh.
			using (new WaitCursor(this, WaitCursorOption.ShortSleep))
			{
				this.setAllCheckState(CheckState.Checked);
				this.UpdateUI();
			}
		}

		private void buttonSelectNone_Click(object? sender, EventArgs? e)
		{
			using (new WaitCursor(this, WaitCursorOption.ShortSleep))
			{
				this.setAllCheckState(CheckState.Unchecked);
				this.UpdateUI();
			}
		}

		private void buttonExpandAll_Click(object? sender, EventArgs? e)
		{
			this.treeView.ExpandAll();
		}

		private void buttonCollapseAll_Click(object? sender, EventArgs? e)
		{
			this.treeView.CollapseAll();
		}
		#endregion

		/// <summary>
		/// Reset by Fill and otherwise changed only in setAllCheckState and
		/// treeView_AfterCheckNode, so it is not recounted from the tree.
		/// </summary>
		public int CheckCount { get; private set; }

		/// <summary>
		/// Built fresh on every get, and it returns an empty array when nothing is ticked. The cast
		/// relies on every node having been created by addNode with its item as Tag.
		/// </summary>
		public WordStructureItem[] CheckedItems
		{
			get
			{
				// Parents and children are listed independently, in traversal order.
				var result = new List<WordStructureItem>();

				treeView.Traverse(traverseInfo =>
				{
					if (traverseInfo.Node.Checked)
					{
						result.Add((WordStructureItem)traverseInfo.Node.Tag!);
					}
					// Continue on every node so that the whole tree is visited.
					traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
				});


				return result.ToArray();
			}
		}

		private void setAllCheckState(CheckState checkState)
		{
			// Any state other than Checked, including Indeterminate, clears the boxes.
			var value = checkState == CheckState.Checked ? true : false;

			this.treeView.Traverse(traverseInfo =>
			{
				// Only nodes whose state changes move the count, so pressing Select All twice
				// leaves the count unchanged.
				if (traverseInfo.Node.Checked != value)
				{
					traverseInfo.Node.Checked = value;
					if (traverseInfo.Node.Checked)
					{
						this.CheckCount++;
					}
					else
					{
						this.CheckCount--;
						// Keeps the count from going below zero.
						CheckCount = Math.Max(0, CheckCount);
					}
				}
				traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
			}
			);
			// Raised once for the whole bulk change, not once per node.
			this.notifySelectionChanged();
		}//setAllCheckState


		public event EventHandler? SelectionChanged;

		private void notifySelectionChanged()
		{
			this.SelectionChanged?.Invoke(this, EventArgs.Empty);
		}
		private void treeView_AfterCheckNode(object sender, NodeEventArgs e)
		{
			// First counts the clicked node itself, then cascades unless this is a nested call.
			if (e.Node.Checked)
			{
				this.CheckCount++;
			}
			else
			{
				this.CheckCount--;
				CheckCount = Math.Max(0, CheckCount);
			}

			// Set while this handler itself changes check states, so a nested call only adjusts
			// the count and skips the cascade; the finally clears it even if the traversal throws.
			if (!this._insideTraverseAfterCheck)
			{
				using (new WaitCursor(this))
				{
					this._insideTraverseAfterCheck = true;

					try
					{
						// If the traversal also visits e.Node, its state already matches, so the
						// before and after check keeps it from being counted twice. Example:
						// unchecking a ticked parent with three ticked children takes the count
						// from 4 to 3 here, then down to 0.
						this.treeView.Traverse(e.Node, traverseInfo =>
						{
							var before = traverseInfo.Node.Checked;

							// Every node below the clicked one takes the clicked node's state, and
							// the count moves only for nodes whose state actually flipped.
							traverseInfo.Node.Checked = e.Node.Checked;

							var after = traverseInfo.Node.Checked;
							if (after && !before)
							{
								this.CheckCount++;
							}
							else if (!after && before)
							{
								this.CheckCount--;
							}

							traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
						});


						// Direct children that are still ticked under an unticked parent are
						// cleared, and each one lowers the count by one.
						foreach (TreeListNode childNode in e.Node.Nodes)
						{
							if (childNode.Checked && !e.Node.Checked)
							{
								this.CheckCount--;
								childNode.Checked = false;
							}
						}
					}
					finally
					{
						this._insideTraverseAfterCheck = false;
					}
				}
			}//if

			// Runs on every call, nested ones included, so listeners hear about each change.
			this.UpdateUI();
			this.notifySelectionChanged();
		}//treeView_AfterCheckNode

		public void SelectAll()
		{
			// Goes through the button handler so the wait cursor and UpdateUI apply here too.
			this.buttonSelectAll_Click(sender: null, e: null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets up a non-editable checkbox tree with one column bound to Name, and hooks
		/// AfterCheckNode and the four button Click handlers. Texts, fonts and colours come from
		/// the resource file.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(WordStructureTreeControl));
			this.treeView = new ExtendedTreeListControl();
			this.treeListColumn1 = new TreeListColumn();
			this.buttonCollapseAll = new MySimpleButton();
			this.buttonSelectNone = new MySimpleButton();
			this.buttonSelectAll = new MySimpleButton();
			this.buttonExpandAll = new MySimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.treeView)).BeginInit();
			this.SuspendLayout();
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("treeView.Appearance.HideSelectionRow.BackColor")));
			this.treeView.Appearance.HideSelectionRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("treeView.Appearance.HideSelectionRow.BackColor2")));
			this.treeView.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("treeView.Appearance.SelectedRow.BackColor")));
			this.treeView.Appearance.SelectedRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("treeView.Appearance.SelectedRow.BackColor2")));
			this.treeView.Columns.AddRange(new TreeListColumn[] {
			this.treeListColumn1});
			this.treeView.Name = "treeView";
			this.treeView.OptionsBehavior.Editable = false;
			this.treeView.OptionsBehavior.ResizeNodes = false;
			this.treeView.OptionsMenu.EnableColumnMenu = false;
			this.treeView.OptionsMenu.EnableFooterMenu = false;
			this.treeView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.treeView.OptionsView.ShowCheckBoxes = true;
			this.treeView.OptionsView.ShowColumns = false;
			this.treeView.OptionsView.FocusRectStyle = DrawFocusRectStyle.None;
			this.treeView.OptionsView.ShowHorzLines = false;
			this.treeView.OptionsView.ShowIndicator = false;
			this.treeView.OptionsView.ShowVertLines = false;
			this.treeView.AfterCheckNode += new NodeEventHandler(this.treeView_AfterCheckNode);
			// 
			// treeListColumn1
			// 
			resources.ApplyResources(this.treeListColumn1, "treeListColumn1");
			this.treeListColumn1.FieldName = "Name";
			this.treeListColumn1.Name = "treeListColumn1";
			// 
			// buttonCollapseAll
			// 
			resources.ApplyResources(this.buttonCollapseAll, "buttonCollapseAll");
			this.buttonCollapseAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCollapseAll.Appearance.Font")));
			this.buttonCollapseAll.Appearance.Options.UseFont = true;
			this.buttonCollapseAll.Name = "buttonCollapseAll";
			this.buttonCollapseAll.WantDrawFocusRectangle = true;
			this.buttonCollapseAll.Click += new EventHandler(this.buttonCollapseAll_Click);
			// 
			// buttonSelectNone
			// 
			resources.ApplyResources(this.buttonSelectNone, "buttonSelectNone");
			this.buttonSelectNone.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectNone.Appearance.Font")));
			this.buttonSelectNone.Appearance.Options.UseFont = true;
			this.buttonSelectNone.Name = "buttonSelectNone";
			this.buttonSelectNone.WantDrawFocusRectangle = true;
			this.buttonSelectNone.Click += new EventHandler(this.buttonSelectNone_Click);
			// 
			// buttonSelectAll
			// 
			resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
			this.buttonSelectAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectAll.Appearance.Font")));
			this.buttonSelectAll.Appearance.Options.UseFont = true;
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.WantDrawFocusRectangle = true;
			this.buttonSelectAll.Click += new EventHandler(this.buttonSelectAll_Click);
			// 
			// buttonExpandAll
			// 
			resources.ApplyResources(this.buttonExpandAll, "buttonExpandAll");
			this.buttonExpandAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonExpandAll.Appearance.Font")));
			this.buttonExpandAll.Appearance.Options.UseFont = true;
			this.buttonExpandAll.Name = "buttonExpandAll";
			this.buttonExpandAll.WantDrawFocusRectangle = true;
			this.buttonExpandAll.Click += new EventHandler(this.buttonExpandAll_Click);
			// 
			// WordStructureTreeControl
			// 
			this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("WordStructureTreeControl.Appearance.Font")));
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.buttonCollapseAll);
			this.Controls.Add(this.buttonSelectNone);
			this.Controls.Add(this.buttonSelectAll);
			this.Controls.Add(this.buttonExpandAll);
			this.Name = "WordStructureTreeControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.treeView)).EndInit();
			this.ResumeLayout(false);
		}


		/// <summary>
		/// Assigning wordStructureTablePanel here is what lets ApplyWordStructureFont stop
		/// returning early.
		/// </summary>
		private void InitializeWordStructureLayout()
		{
			this.wordStructureTablePanel = PresetLayout.Content(this, "wordStructureTablePanel", 0);
			PresetLayout.Row(this.wordStructureTablePanel, this.treeView, true, 8);
			PresetLayout.Row(this.wordStructureTablePanel, PresetLayout.SelectionActions("wordStructureActions", this.buttonSelectAll, this.buttonSelectNone, this.buttonExpandAll, this.buttonCollapseAll), false, 0);

			this.treeView.OptionsNavigation.UseTabKey = false;
			this.treeView.OptionsBehavior.AutoNodeHeight = true;
			this.treeView.Appearance.Row.TextOptions.WordWrap = WordWrap.Wrap;

			// A read-only memo editor together with AutoNodeHeight lets long item names wrap onto
			// several lines and makes the row grow to fit them.
			var wordStructureNodeEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit
			{
				Name = "wordStructureText",
				ReadOnly = true,
				WordWrap = true
			};
			this.treeView.RepositoryItems.Add(wordStructureNodeEdit);
			this.treeListColumn1.ColumnEdit = wordStructureNodeEdit;
			// With UseFont set, the row and button fonts no longer follow this control's font on
			// their own, so they are re-applied on each of these events and once now.
			this.FontChanged += (_, _) => this.ApplyWordStructureFont();
			this.Load += (_, _) => this.ApplyWordStructureFont();
			this.VisibleChanged += (_, _) => this.ApplyWordStructureFont();
			this.DpiChangedAfterParent += (_, _) => this.ApplyWordStructureFont();
			this.ApplyWordStructureFont();
		}

		internal void ApplyWordStructureFont()
		{
			// Wired to font, load, visibility and DPI events, so it returns early until the layout
			// panel exists and once the control is being torn down.
			if (this.wordStructureTablePanel is null || this.IsDisposed || this.Disposing)
			{
				return;
			}

			// Both the control font and the appearance font are set, with UseFont, so the skin's
			// own font does not override them.
			this.treeView.Font = this.Font;
			this.treeView.Appearance.Row.Font = this.Font;
			this.treeView.Appearance.Row.Options.UseFont = true;
			foreach (var button in new SimpleButton[] { this.buttonSelectAll, this.buttonSelectNone, this.buttonExpandAll, this.buttonCollapseAll })
			{
				button.Font = this.Font;
				button.Appearance.Font = this.Font;
				button.Appearance.Options.UseFont = true;
			}
			// New font sizes change row and button heights, so the panel is laid out again.
			this.wordStructureTablePanel.PerformLayout();
		}
	}
}
