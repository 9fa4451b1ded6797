/*
 * Hosts the main left tree (a CoreMainTreeControlNew) and links it to the rest of the application.
 * When a project is loaded, it fills the tree using the current user's project settings. It sends
 * commands and keyboard shortcuts to the holder tagged on the first selected node, and reports
 * selection changes to the main form and the command routing engine. On Application.Idle it
 * handles at most one queued item of each kind: node icon updates, IPC object calls and aggregated
 * column data. Column width changes are deferred through BeginInvoke and merged by a flag, so a
 * burst of layout events leads to one width pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Workbook;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.App;
using SybeNix.RuntimeWindowsMain.Code;
using SybeNix.RuntimeWindowsMain.Code.UI;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using System.Drawing;

namespace SybeNix.Main.Main.LeftTree
	{
	public class MainTreeControlNew : SybeNix.Main.Helper.Base.ExtendedUserControlBase, SybeNix.Main.CommandRouting.IUICommandRoutingTarget
		{
		private System.ComponentModel.IContainer? components;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;

		/// <summary>
		/// InitializeComponent must run first because initializeMainTreeLayout uses TreeView and
		/// treeListColumn1, which it creates.
		/// </summary>
		public MainTreeControlNew ()
			{
			InitializeComponent ();
			this.initializeMainTreeLayout ();

			// In the designer the control is not registered for routing and gets no images, so no
			// runtime services are touched.
			if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
				{
				SybeNix.Main.CommandRouting.UICommandRoutingEngine.Current.AddTarget (this);
				SybeNix.Main.Main.LeftTree.TreeImages.TreeImageResourceHelper.BindTreeImages (this.TreeView, true);
				}
			}

		protected override bool ProcessCmdKey (
			ref Message msg,
			Keys keyData)
			{
			// The selected holder sees the key before base processing does; if it returns true,
			// the key is treated as handled and base processing is skipped.
			return this.HandleKeyboardShortcuts (keyData) || base.ProcessCmdKey (ref msg, keyData);
			}

		private bool HandleKeyboardShortcuts (Keys keys)
			{
			var nodeList = this.TreeView.SelectedNodes;
			// Only the first selected node is asked, even under multi-select; a Tag that is not a
			// TreeItemHolderBase yields false.
			return nodeList.Count > 0 && nodeList [0].Tag is TreeItemHolderBase && ((TreeItemHolderBase)nodeList [0].Tag).HandleKeyboardShortcut (keys);
			}

		/// <summary>
		/// Hidden from the designer and property grid; assigned once in InitializeComponent.
		/// </summary>
		[System.ComponentModel.Browsable (false), System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public CoreMainTreeControlNew TreeView
			{
			get;
			private set;
			}

		/// <summary>
		/// Delegates to the first selected node's Tag when it is a routing target; otherwise
		/// ContinueRouting lets the engine ask other targets.
		/// </summary>
		SybeNix.Main.CommandRouting.UICommandResultInformation SybeNix.Main.CommandRouting.IUICommandRoutingTarget.CheckCommandEnabled (
			ref bool isEnabled,
			SybeNix.Main.CommandRouting.UICommand command,
			SybeNix.Main.CommandRouting.UICommandEventArgs args)
			{
			var nodeList = this.TreeView.SelectedNodes;
			return nodeList.Count > 0 && nodeList [0].Tag is SybeNix.Main.CommandRouting.IUICommandRoutingTarget ?
				((SybeNix.Main.CommandRouting.IUICommandRoutingTarget)nodeList [0].Tag).CheckCommandEnabled (ref isEnabled, command, args) :
				SybeNix.Main.CommandRouting.UICommandResultInformation.ContinueRouting;
			}

		SybeNix.Main.CommandRouting.UICommandResultInformation SybeNix.Main.CommandRouting.IUICommandRoutingTarget.ExecuteCommand (
			SybeNix.Main.CommandRouting.UICommand command,
			SybeNix.Main.CommandRouting.UICommandEventArgs args)
			{
			var nodeList = this.TreeView.SelectedNodes;

			// With no selection, or a Tag that cannot take commands, the command passes on to
			// other targets.
			if (nodeList.Count <= 0 || !(nodeList [0].Tag is SybeNix.Main.CommandRouting.IUICommandRoutingTarget))
				return SybeNix.Main.CommandRouting.UICommandResultInformation.ContinueRouting;

			// RefreshReviewDisplay also goes to the first top-level workbook holder, and its
			// result is ignored. If there is none, the null-conditional calls skip this, and the
			// selected node still receives the command.
			if (command == SybeNix.Main.CommandRouting.AppCommandTypes.RefreshReviewDisplay)
				{
				((SybeNix.Main.CommandRouting.IUICommandRoutingTarget)this.TreeView.Nodes.FirstOrDefault (x => x.Tag is WorkbookTreeItemHolder)?.Tag)?.ExecuteCommand (command, args);
				}

			return ((SybeNix.Main.CommandRouting.IUICommandRoutingTarget)nodeList [0].Tag).ExecuteCommand (command, args);
			}

		/// <summary>
		/// The engine observes the inner tree rather than this wrapper.
		/// </summary>
		System.Windows.Forms.Control SybeNix.Main.CommandRouting.IUICommandRoutingTarget.ObservableControl => this.TreeView;

		/// <summary>
		/// Runs on Load and again on each project open. The tree is only set up and filled while a
		/// project is loaded; the Idle handler is attached either way.
		/// </summary>
		public override void InitiallyFillLists ()
			{
			base.InitiallyFillLists ();

			if (SybeNix.Main.AppHost.MainHost.Current.CurrentProject.IsLoaded)
				{
				// Prepare tree.
				var user = SybeNix.Main.AppHost.MainHost.Current.CurrentUser;
				// If there is no usable user, the settings below are skipped, but the tree is
				// still filled with the defaults from InitializeComponent.
				if (!SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty (user) && user != null)
					{
					var treeFilterInformationObjectID = user.ProjectSettings.TreeFilterInformationObjectID;
					var treeFilterInformation = SybeNix.Main.AppHost.MainHost.Current.CurrentProject.FilterManager.GetFilterByObjectID (treeFilterInformationObjectID);
					var canMultiSelect = user.ProjectSettings.CanMultiSelectInMainTree;
					// Drag mode comes from two settings: drag off gives None whatever the
					// multi-select setting; drag on with multi-select gives Multiple, and without
					// it gives Single.
					this.TreeView.OptionsDragAndDrop.DragNodesMode = user.ProjectSettings.CanDragDropInMainTree ? canMultiSelect ? DragNodesMode.Multiple : DragNodesMode.Single : DragNodesMode.None;
					this.TreeView.OptionsBehavior.KeepSelectedOnClick = true;
					this.TreeView.OptionsSelection.MultiSelect = canMultiSelect;
					this.TreeView.OptionsView.FocusRectStyle = canMultiSelect ? DevExpress.XtraTreeList.DrawFocusRectStyle.RowFocus : DevExpress.XtraTreeList.DrawFocusRectStyle.None;
					if (canMultiSelect)
						{
						this.TreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
						this.TreeView.OptionsSelection.EnableAppearanceFocusedRow = true;
						}
					// A filter ID that resolves to no filter leaves the tree unfiltered.
					if (treeFilterInformation != null)
						this.TreeView.SetFilterInformation (treeFilterInformation, false, false);
					}
				this.TreeView.Fill ();

				// Handle IPC call parameters.
				var commandLineInfo = new SybeNix.Runtime.Code.App.SybeNixCommandLineInfo (SybeNix.Main.AppHost.MainHost.Current);
				// The object requested through the URL is read before ClearUrl runs, then selected
				// once the tree is filled.
				var command = commandLineInfo.GetObjectViaUrlInfo ();
				commandLineInfo.ClearUrl ();
				this.HandleIpcObjectCall (command);
				}

			// Filled again on each project open: the handler is attached once.
			Application.Idle -= this.application_Idle;
			Application.Idle += this.application_Idle;
			}

		/// <summary>
		/// Logs each field of the call, then loads the object, selects it or a parent in the tree
		/// and brings the active form forward. A null object is only logged.
		/// </summary>
		public void HandleIpcObjectCall (SybeNix.Runtime.Code.App.UriSchemaActionObjectInfo? obj)
			{
			LogCentral.Current.Info ($"About to handle IPC object call. Object is null: '{obj == null}'.");
			LogCentral.Current.Info ($".    Object ID      = '{obj?.ObjectID}'.");
			LogCentral.Current.Info (".    Object Type    = '" + obj?.ObjectType + "'.");
			LogCentral.Current.Info (".    Project unique = '" + obj?.ProjectUnique + "'.");
			// The server token's value is never written; the log shows only *** or an empty
			// string.
			LogCentral.Current.Info (".    Server token   = '" + (obj?.ServerToken == null ? string.Empty : "***") + "'.");
			LogCentral.Current.Info (".    URL            = '" + obj?.Url + "'.");
			LogCentral.Current.Info (".    Verb           = '" + obj?.Verb + "'.");
			if (obj != null)
				{
				var dbObject = SybeNix.Main.AppHost.MainHost.Current.CurrentProject.LoadDynamicDBObject (obj.ObjectID, obj.ObjectType, false);

				// If the object cannot be loaded, result stays null and no warning appears below.
				var result = dbObject == null ? null : this.TreeView.SelectOneObjectOrParentIntelligent (
					dbObject,
					null);

				var form = (Form)SybeNix.Main.AppHost.MainHost.GetIntelligentActiveForm (null);
				// Activation is posted with BeginInvoke to the form's UI thread instead of running
				// inline.
				FormHelper.InvokeOnUiThread (form, InvokeMode.BeginInvoke, () => { ActivationHelper.Activate (form); });

				// Only an empty selection result warns; a null result, from an object that could
				// not be loaded, stays silent.
				if (result != null && result.Count <= 0)
					{
					ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show (
						new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation ()
							{
							Owner = this,
							Text = String.Format (Resources.ElementToSelectNotFound, obj.Url),
							Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
							Buttons = MessageBoxButtons.OK,
							Icon = MessageBoxIcon.Warning
							});
					}
				}
			}

		/// <summary>
		/// Runs each time the message loop goes idle. Apart from the keep-alive check, each pass
		/// takes at most one item from each of the three queues, so a backlog drains one item per
		/// kind per idle cycle.
		/// </summary>
		private void application_Idle (
			object? sender,
			EventArgs e)
			{
			SybeNix.Main.AppHost.MainHost.Current.ServerBackendKeepAliveManager.CheckProcess ();

			// Update GUI ...
			var cp = SybeNix.Main.AppHost.MainHost.Current.CurrentProject;
			if (cp?.InMemoryQueueManager != null)
				{
				// Update tree node icons ...
				var item = cp.InMemoryQueueManager.Dequeue (SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing.InMemoryQueueType.UpdateGui);
				if (item != null)
					{
					LogCentral.Current.LogInfo ("[Queue] Found UpdateGui queue item.");

					// Only StateImage items are handled here; other UpdateGui items are put back
					// into the queue instead of being dropped.
					if (item.What == "StateImage")
						{
						var node = this.TreeView.TreeMapLocator.Locate (item.Item);
						// An item whose node is not currently in the tree is logged and discarded.
						if (node == null)
							{
							LogCentral.Current.Info ("[Queue] NOT updating UpdateGui queue item, because not found in tree.");
							}
						else
							{
							LogCentral.Current.Info ("[Queue] Updating UpdateGui queue item, found in tree.");
							var holder = (TreeItemHolderBase)node.Tag;
							// Only items that are aware of test results get a new state image,
							// computed synchronously on the UI thread.
							if (holder.Item is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.ITestResultAware)
								{
								holder.UpdateNodeStateImage (SybeNix.Runtime.Code.ThreadPooling.ThreadPoolManager.Instance, VelbeLio.AsynchronousMode.Synchronous);
								}
							}
						}
					else
						{
						cp.InMemoryQueueManager.Enqueue (SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing.InMemoryQueueType.UpdateGui, item, true);
						}
					}

				// Handle IPC commands.
				var item2 = cp.InMemoryQueueManager.Dequeue (SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing.InMemoryQueueType.IpcCommands);
				if (item2 != null)
					{
					// Items in the IpcCommands queue are expected to carry a
					// UriSchemaActionObjectInfo in Tag; the direct cast throws otherwise.
					var obj = (SybeNix.Runtime.Code.App.UriSchemaActionObjectInfo)item2.Tag;
					this.HandleIpcObjectCall (obj);
					}

				// Apply the additional column data that pool threads aggregated for the tree's nodes.
				var item3 = cp.InMemoryQueueManager.Dequeue (SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing.InMemoryQueueType.NodeLeftTree);
				// Models of any other type, or a missing holder, are ignored.
				if (item3?.Model is TreeItemHoldersNew.AggregateAdditionalColumnDataModel columnData)
					columnData.TestCaseTreeItemHolder?.UpdateNodeWithAdditionalColumnInfo (columnData);
				}
			}

		/// <summary>
		/// A right click on an unselected node selects it alone, so the menu opened on MouseUp acts
		/// on the clicked node.
		/// </summary>
		private void mainTreeView_MouseClick (
			object? sender,
			MouseEventArgs e)
			{
			if (e.Button == MouseButtons.Right)
				{
				var info = this.TreeView.CalcHitInfo (e.Location);

				if (info?.Node != null && !info.Node.Selected)
					this.TreeView.SelectOneNode (info.Node);
				}
			}

		private void mainTreeView_DoubleClick (
			object? sender,
			EventArgs e)
			{
			// Both this handler and the tree keep double click from expanding, so a double click
			// reaches the holder without toggling the node.
			var nodeList = this.TreeView.SelectedNodes;
			var treeListNode = nodeList.Count <= 0 ? null : nodeList [0];

			if (treeListNode == null)
				{
				// With nothing selected, the tree's context menu strip is removed and nothing else
				// happens.
				this.TreeView.ContextMenuStrip = null;
				return;
				}

			((TreeItemHolderBase)treeListNode.Tag).HandleDoubleClick ();
			}

		/// <summary>
		/// In design mode nothing is filled. At runtime, selection state is stored when the owning
		/// form closes, using the Closing handler attached here.
		/// </summary>
		private void mainTreeControl_Load (object? sender, EventArgs e)
			{
			if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
				{
				this.InitiallyFillLists ();
				this.UpdateUI ();

				var form = this.FindForm ();

				if (form != null)
					{
					form.Closing += this.form_Closing;
					}
				}
			}

		private void form_Closing (
			object? sender,
			System.ComponentModel.CancelEventArgs e)
			{
			this.TreeView.StoreCurrentPageSelection ();
			}

		private void mainTreeView_FocusedNodeChanged (
			object? sender,
			FocusedNodeChangedEventArgs e)
			{
			// Exactly one of these two handlers reports the change, depending on MultiSelect, so a
			// single user action is not reported twice.
			if (!this.TreeView.OptionsSelection.MultiSelect)
				this.NotifySelectionChanged ();
			}

		private void mainTreeView_SelectionChanged (
			object? sender,
			EventArgs e)
			{
			if (this.TreeView.OptionsSelection.MultiSelect)
				this.NotifySelectionChanged ();
			}

		/// <summary>
		/// Refreshes this control, then tells the main form about the first selected holder and the
		/// selection type, with a null holder when nothing is selected. It then notifies that
		/// holder and asks the routing engine to re-evaluate commands, and finally refreshes again
		/// after those callbacks.
		/// </summary>
		public void NotifySelectionChanged ()
			{
			this.UpdateUI ();
			var nodeList = this.TreeView.SelectedNodes;
			var treeListNode = nodeList.Count <= 0 ? null : nodeList [0];
			((MainForm?)this.FindForm ())?.NotifyTreeSelectionChanged ((TreeItemHolderBase?)treeListNode?.Tag, this.TreeView.CurrentSelectedType);
			if (treeListNode != null)
				((TreeItemHolderBase)treeListNode.Tag).NotifySelected ();
			SybeNix.Main.CommandRouting.UICommandRoutingEngine.Current.NotifyNeedUpdateUI ();

			this.UpdateUI ();
			}

		/// <summary>
		/// The nodes, the navigation list and the locator are cleared together so the locator never
		/// returns removed nodes; listeners then see an empty selection.
		/// </summary>
		public void Clear ()
			{
			this.TreeView.Nodes.Clear ();
			this.TreeView.ClearNavigationList ();
			this.TreeView.TreeMapLocator.Clear ();
			this.NotifySelectionChanged ();
			}

		private void mainTreeView_NeedUpdateUI (
			object? sender,
			EventArgs e)
			{
			this.UpdateUI ();
			}

		/// <summary>
		/// Shows a context menu only for a plain right click (no modifier keys) while the tree is
		/// in its regular state, not during drag or editing.
		/// </summary>
		private void mainTreeView_MouseUp (
			object? sender,
			MouseEventArgs? e)
			{
			var tree = (TreeList)sender!;

			if (e!.Button == MouseButtons.Right
				&& ModifierKeys == Keys.None
				&& tree.State == TreeListState.Regular)
				{
				// The current cursor position is converted to client coordinates rather than using
				// e.Location.
				var position = tree.PointToClient (MousePosition);
				var info = tree.CalcHitInfo (position);
				var hitInfoType = info.HitInfoType;

				// A hit on any part of a row selects that row's node if it is not already
				// selected; hits elsewhere keep the existing selection.
				if (hitInfoType == HitInfoType.Cell
					|| hitInfoType == HitInfoType.Row
					|| hitInfoType == HitInfoType.RowIndent
					|| hitInfoType == HitInfoType.RowPreview
					|| hitInfoType == HitInfoType.RowFooter)
					{
					if (info.Node != null)
						{
						this.UpdateUI ();
						if (!info.Node.Selected)
							{
							this.TreeView.SelectOneNode (info.Node);
							this.UpdateUI ();
							}
						}
					}

				this.UpdateUI ();

				// Handle multiple nodes
				var selectedNodeList = this.TreeView.SelectedNodes;
				// With more than one node selected under multi-select, all their holders go into
				// one collection for a shared menu; otherwise the first holder's own menu is
				// shown.
				if (this.TreeView.OptionsSelection.MultiSelect && selectedNodeList.Count > 1)
					{
					// Heterogeneous.

					if (this.TreeView.CurrentSelectedType == TreeSelectionType.Configurator)
						{
						var list = new TreeItemHolderBaseCollection ();
						foreach (var node in selectedNodeList)
							list.Add ((TreeItemHolderBase)node.Tag);

						list.UpdateUI ();
						var menu = new SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Others.MultipleHeterogeneousTreePopupMenu (this.TreeView.BarManager, list);
						menu.CheckCreateMenuItems ();
						menu.ShowPopup (MousePosition);
						}
					else
						{
						var list = new TreeItemHolderBaseCollection ();
						foreach (var node in selectedNodeList)
							list.Add ((TreeItemHolderBase)node.Tag);

						list.UpdateUI ();

						var menu = new SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Others.MultipleHeterogeneousTreePopupMenu (this.TreeView.BarManager, list);
						menu.CheckCreateMenuItems ();
						menu.ShowPopup (MousePosition);
						}
					}
				else
					{
					// Not multi-select or only one node.

					var nodeList = this.TreeView.SelectedNodes;
					var treeListNode = nodeList.Count <= 0 ? null : nodeList [0];
					// If nothing is selected or the Tag is not a holder, no menu appears.
					if (treeListNode?.Tag is TreeItemHolderBase holder2)
						{
						holder2.UpdateUI ();
						holder2.PopupMenu.ShowPopup (MousePosition);
						}
					}
				}
			}

		protected override void Dispose (
			bool disposing)
			{
			if (disposing && this.components != null)
				{
				this.components.Dispose ();
				}
			// Application.Idle is static: the handler goes with the control.
			Application.Idle -= this.application_Idle;
			base.Dispose (disposing);
			}

		/// <summary>
		/// Creates the tree with one read-only Name column, sorted ascending by display text, and
		/// wires the tree's events to the handlers above.
		/// </summary>
		private void InitializeComponent ()
			{
			this.TreeView = new CoreMainTreeControlNew ();
			this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn ();
			((System.ComponentModel.ISupportInitialize)this.TreeView).BeginInit ();
			this.SuspendLayout ();
			// 
			// mainTreeView
			// 
			this.TreeView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.TreeView.Columns.AddRange (new DevExpress.XtraTreeList.Columns.TreeListColumn [] {
            this.treeListColumn1});
			this.TreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TreeView.Font = new System.Drawing.Font ("Segoe UI", 10F);
			this.TreeView.Location = new System.Drawing.Point (0, 0);
			this.TreeView.Name = "TreeView";
			this.TreeView.OptionsBehavior.AllowExpandOnDblClick = false;
			this.TreeView.OptionsBehavior.AllowIncrementalSearch = true;
			// This default is overwritten from the user's settings in InitiallyFillLists.
			this.TreeView.OptionsDragAndDrop.DragNodesMode = DevExpress.XtraTreeList.DragNodesMode.Single;
			this.TreeView.OptionsBehavior.ImmediateEditor = false;
			this.TreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.TreeView.OptionsView.ShowColumns = false;
			this.TreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
			this.TreeView.OptionsView.ShowHorzLines = false;
			this.TreeView.OptionsView.ShowIndentAsRowStyle = true;
			this.TreeView.OptionsView.ShowIndicator = false;
			this.TreeView.OptionsView.ShowVertLines = false;
			this.TreeView.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowForFocusedRow;
			this.TreeView.Size = new System.Drawing.Size (150, 150);
			this.TreeView.TabIndex = 0;
			this.TreeView.NeedUpdateUI += new System.EventHandler (this.mainTreeView_NeedUpdateUI);
			this.TreeView.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler (this.mainTreeView_FocusedNodeChanged);
			this.TreeView.SelectionChanged += new System.EventHandler (this.mainTreeView_SelectionChanged);
			this.TreeView.DoubleClick += new System.EventHandler (this.mainTreeView_DoubleClick);
			this.TreeView.MouseClick += new System.Windows.Forms.MouseEventHandler (this.mainTreeView_MouseClick);
			this.TreeView.MouseUp += new System.Windows.Forms.MouseEventHandler (this.mainTreeView_MouseUp);
			// 
			// treeListColumn1
			// 
			this.treeListColumn1.Caption = "Name";
			this.treeListColumn1.FieldName = "Name";
			this.treeListColumn1.MinWidth = 49;
			this.treeListColumn1.Name = "treeListColumn1";
			this.treeListColumn1.OptionsColumn.AllowEdit = false;
			this.treeListColumn1.OptionsColumn.AllowMove = false;
			this.treeListColumn1.OptionsColumn.AllowSort = false;
			this.treeListColumn1.OptionsColumn.ReadOnly = true;
			this.treeListColumn1.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;
			this.treeListColumn1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
			this.treeListColumn1.Visible = true;
			this.treeListColumn1.VisibleIndex = 0;
			this.treeListColumn1.Width = 108;
			// 
			// MainTreeControlNew
			// 
			this.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.Appearance.Font = new System.Drawing.Font ("Segoe UI", 10F);
			this.Appearance.Options.UseBackColor = true;
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF (7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add (this.TreeView);
			this.Name = "MainTreeControlNew";
			this.Padding = System.Windows.Forms.Padding.Empty;
			this.Load += new System.EventHandler (this.mainTreeControl_Load);
			((System.ComponentModel.ISupportInitialize)this.TreeView).EndInit ();
			this.ResumeLayout (false);
			}

		/// <summary>
		/// Sets up the read-only column editor, the row layout and the font
		/// and column width handling of the main tree.
		/// </summary>
		private void initializeMainTreeLayout ()
			{
			// A read-only text editor keeps node names from being edited in place.
			var _mainTreeTextEditor = new RepositoryItemTextEdit
				{
					Name = "mainTreeTextEditor",
					ReadOnly = true
					};
			this.TreeView.RepositoryItems.Add (_mainTreeTextEditor);
			this.treeListColumn1.ColumnEdit = _mainTreeTextEditor;

			this.TreeView.OptionsBehavior.AutoNodeHeight = false;
			this.TreeView.OptionsBehavior.ShowToolTips = true;
			this.TreeView.OptionsView.AutoWidth = false;
			this.TreeView.OptionsNavigation.UseTabKey = false;

			this.TreeView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			// Every event that can change the available or needed width queues a recalculation;
			// while the handle does not exist yet, the queue call does nothing.
			this.TreeView.HandleCreated += (_, _) => this.queueMainTreeColumnWidth ();
			this.TreeView.SizeChanged += (_, _) => this.queueMainTreeColumnWidth ();
			this.TreeView.AfterExpand += (_, _) => this.queueMainTreeColumnWidth ();
			this.TreeView.CellValueChanged += (_, _) => this.queueMainTreeColumnWidth ();
			this.FontChanged += (_, _) => this.applyMainTreeFont ();
			this.HandleCreated += (_, _) => this.applyMainTreeFont ();
			this.DpiChangedAfterParent += (_, _) => this.applyMainTreeFont ();
			// Applied once now; the font, handle and DPI events apply it again later.
			this.applyMainTreeFont ();
			}

		/// <summary>
		/// Copies this control's font into the tree and into five row and cell appearances, with
		/// UseFont set so those appearances use it instead of their own font. Word wrap is set the
		/// same way. Text size affects width, so a width pass is queued.
		/// </summary>
		private void applyMainTreeFont ()
			{
			if (this.TreeView == null || this.TreeView.IsDisposed)
				return;

			this.TreeView.Font = this.Font;
			foreach (var appearance in new[]
				{
				this.TreeView.Appearance.Row,
				this.TreeView.Appearance.FocusedRow,
				this.TreeView.Appearance.SelectedRow,
				this.TreeView.Appearance.HideSelectionRow,
				this.TreeView.Appearance.FocusedCell,
				})
				{
				appearance.Font = this.Font;
				appearance.Options.UseFont = true;
				appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
				appearance.Options.UseTextOptions = true;
				}
			this.queueMainTreeColumnWidth ();
			}

		/// <summary>
		/// True while a width pass has been posted but has not yet run.
		/// </summary>
		private bool _treeColumnWidthQueued;

		private void queueMainTreeColumnWidth ()
			{
			// BeginInvoke needs a live handle, and a pass that is already pending covers this
			// request.
			if (this._treeColumnWidthQueued || !this.TreeView.IsHandleCreated || this.TreeView.IsDisposed || this.TreeView.Disposing)
				return;

			this._treeColumnWidthQueued = true;
			this.TreeView.BeginInvoke (new Action (() =>
			{
				// The flag is cleared before the work so that events raised during the pass can
				// queue a new one.
				this._treeColumnWidthQueued = false;
				if (this.TreeView.IsDisposed || this.TreeView.Disposing)
					return;
				var scrollBars = this.TreeView.Controls.OfType<DevExpress.XtraEditors.VScrollBar> ()
					.Where (bar => bar.Visible)
					.Sum (bar => bar.Width);
				// Example: client width 300, a visible 17-pixel vertical scroll bar and a
				// hierarchy indent of 40 give a MinWidth of 243. Math.Max keeps it at 1 or more
				// when the tree is very narrow, and BestFit can then widen the column further to
				// fit its text.
				this.treeListColumn1.MinWidth = Math.Max (1, this.TreeView.ClientSize.Width - scrollBars - this.TreeView.ViewInfo.HierarchyColumnIndent);
				this.treeListColumn1.BestFit ();
			}));
			}

		/// <summary>
		/// Stores the selected page, drops the data, application and persistent caches, runs a full
		/// garbage collection, refills the tree and restores the page. Nothing happens without a
		/// non-empty project.
		/// </summary>
		public void RefreshAll ()
			{
			var project = SybeNix.Main.AppHost.MainHost.Current.CurrentProject;

			if (project != null && !project.IsEmpty)
				{
				this.TreeView.StoreCurrentPageSelection ();

				// The wait cursor covers only the cache clearing and the refill.
				using (new WaitCursor (this))
					{
					project.DataQuerier.CacheManager.InvalidateData ();
					project.ApplicationCacheManager.ClearAll ();
					project.PersistentCacheManager.ClearAll ();

					VelbeLio.GCHelper.FullCollect (true);
					this.TreeView.Fill ();
					}
				this.TreeView.RestoreCurrentSelectedPage ();
				}
			}

		/// <summary>
		/// With an active result status filter, the whole tree is refilled instead, because a
		/// single subtree cannot be redone on its own.
		/// </summary>
		public void RefreshNodeAndChildren (
			DevExpress.XtraTreeList.Nodes.TreeListNode? node,
			VelbeLio.AsynchronousMode asynchronous = VelbeLio.AsynchronousMode.NormalAsync)
			{
			if (this.TreeView.ResultStatusFilter.IsActive)
				{
				this.TreeView.Fill ();
				return;
				}

			// Handle tree root node.
			if (node == null)
				{
				this.RefreshAll ();
				return;
				}

			// The holder updates itself before its children are rebuilt; the node is collapsed
			// first, so children load again on the next expand.
			var holder = (TreeItemHolderBase)node.Tag;
			holder.UpdateToNode (asynchronous);
			node.Expanded = false;
			try
				{
				node.Nodes.Clear ();
				holder.PopulateChildNodesWithDynamicPlaceholder ();
				}
			catch (ArgumentException ex)
				{
				// Log ignored exception.
				LogCentral.Current.LogWarn ($"Ignoring error while {nameof (RefreshNodeAndChildren)}.", ex);
				}
			}
		}
	}
