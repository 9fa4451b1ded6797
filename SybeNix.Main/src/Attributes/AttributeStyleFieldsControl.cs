/*
 * Shows the fields of one attribute style in a multi-select tree list, with one root node per
 * field holding its name and type cells and the field object as the node tag. Initialize records
 * the style and clears the list when the style changes. checkAndInitialize loads the fields
 * lazily, once per style, when the control loads or becomes visible. New, Edit, Delete and the two
 * move buttons act on the selected nodes, persist changes through Store or Delete on the field,
 * and then call UpdateUI to recompute which buttons are enabled. The constructor reads the
 * designer button sizes once, and every layout pass rescales them to device units, so font and DPI
 * changes trigger a fresh layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using SybeNix.Main.Helper.Base;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomContainers;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.AppVersion;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.ThreadPooling;

#nullable enable
namespace SybeNix.Main.Attributes
{
    /// <summary>
    /// Panel listing the fields of one AttributeStyle. Adding, editing and deleting store each
    /// change on the field object at once. Buttons follow AllowNew, AllowEdit and the tree
    /// selection.
    /// </summary>
    public class AttributeStyleFieldsControl : ExtendedUserControlBase
    {
        /// <summary>
        /// True once the current style's fields are in the tree list. Initialize resets it when the
        /// style changes, and checkAndInitialize sets it after loading so the list is never filled
        /// twice for one style.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// While true, UpdateUI leaves the buttons alone. This lets a move finish its own selection
        /// and focus changes before the buttons are re-evaluated once.
        /// </summary>
        private bool _omitUpdate;

        /// <summary>
        /// The style whose fields are listed. While it is null, New does nothing and
        /// checkAndInitialize loads nothing.
        /// </summary>
        private AttributeStyle? _style;
        /// <summary>
        /// Reentrancy guard. Setting MinimumSize can raise another layout pass, which calls
        /// UpdateAttributeButtonMinimums again.
        /// </summary>
        private bool _updatingAttributeButtonMetrics;

        /// <summary>
        /// Creates a field and edits it in the dialog, then stores it and appends a node only on
        /// OK. On any other result the created field is neither stored nor shown.
        /// </summary>
        private void buttonNew_Click(object sender, EventArgs e)
        {
            // _style stays null until Initialize is called, and a new field needs a style to
            // attach to.
            if (!AllowNew || _style == null) { return; }

            // BeforeNew is raised even if the dialog is later cancelled. AfterNew is raised only
            // on OK.
            OnBeforeNew(EventArgs.Empty);

            var attribute = CreateAttributeStyleField();
            // The field is tied to the style before editing, so it is already attached when Store
            // runs.
            attribute.AttributeStyle = _style;
            var result = EditAttributeStyleField(attribute);

            // Any result other than OK ends here, and AfterNew is not raised.
            if (result == DialogResult.OK)
            {
                // Order positions are ensured before the store and again after the new node is
                // appended, so the appended node gets a position too.
                attributeStyleFieldsTreeList.EnsureItemsOrderPositionsSet(ThreadPoolManager.Instance);
                attribute.Store();
                // The node is appended at the end of the list and returned so it can be selected
                // below.
                var item = addAttributeStyleFieldToList(attribute);
                UpdateUI();
                attributeStyleFieldsTreeList.EnsureItemsOrderPositionsSet(ThreadPoolManager.Instance);
                item.SelectNode(attributeStyleFieldsTreeList);
                // Raised after the store and the node insertion, so handlers find the new field in
                // the list.
                OnAfterNew(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Edits the single selected node. A double-click reaches this method through
        /// buttonEdit.PerformClick.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            if (!AllowEdit || attributeStyleFieldsTreeList.Selection.Count != 1) { return; }

            var item = attributeStyleFieldsTreeList.Selection[0];
            // Every node this control adds gets its field as the tag through
            // updateAttributeStyleFieldInList, so the cast holds for those nodes.
            var orgAttribute = (AttributeStyleField)item.Tag!;
            // The dialog edits a clone, so Cancel leaves the original untouched. Changes are
            // copied back only on OK.
            var copiedAttribute = (AttributeStyleField)orgAttribute.Clone();
            // Any result but OK simply drops the clone.
            var result = EditAttributeStyleField(copiedAttribute);

            if (result == DialogResult.OK)
            {
                // The original object is updated in place rather than replaced, so the node's tag
                // keeps referring to the same instance that is stored next.
                orgAttribute.CopyFrom(copiedAttribute, AttributeMaterialization.ReferencesAndChilds);
                orgAttribute.Store();
                // Refreshes the Name and Type cells, because the dialog may have changed either
                // one.
                updateAttributeStyleFieldInList(item, orgAttribute);
                UpdateUI();
            }
        }

        /// <summary>
        /// Deletes every selected field after a single confirmation, deleting each field first and
        /// removing its node afterwards.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // Deleting depends on AllowEdit and the selection, the same rule that enables buttonDelete.
            if (!AllowEdit || attributeStyleFieldsTreeList.Selection.Count == 0) { return; }

            // Only DialogResult.Yes leads to deletion. The No button and a closed box both leave
            // everything as it was.
            var result = ConfirmDeleteAttributeStyleFields();

            if (result == DialogResult.Yes)
            {
                // Snapshot the selection, because removing nodes changes Selection while it is
                // enumerated.
                foreach (var item in attributeStyleFieldsTreeList.Selection.ToArray())
                {
                    ((AttributeStyleField)item.Tag!).Delete();
                    // If Delete throws, this node stays and the loop stops. Fields earlier in the
                    // snapshot are already gone from both the list and storage.
                    attributeStyleFieldsTreeList.Nodes.Remove(item);
                }

                // Re-evaluates the buttons against the selection left after the removals.
                UpdateUI();
            }
        }

        /// <summary>
        /// Overridable hooks for the field source, creation, editing and delete confirmation.
        /// </summary>
        protected virtual IEnumerable<AttributeStyleField> GetAttributeStyleFields(AttributeStyle style)
        {
            // A null result from an override is treated as an empty list by checkAndInitialize.
            return style.Fields;
        }

        protected virtual AttributeStyleField CreateAttributeStyleField()
        {
            // The default factory asks the attribute manager of the current project, reached
            // through MainHost.Current.
            return MainHost.Current.CurrentProject.AttributeManager.CreateNewAttributeStyleField();
        }

        protected virtual DialogResult EditAttributeStyleField(AttributeStyleField attribute)
        {
            // The using declaration disposes the form when the method returns, after ShowDialog
            // has produced its result.
            using var form = new AttributeStyleFieldEditForm();
            form.Initialize(attribute);
            // Shown modally with this control as owner. The returned result decides whether the
            // callers copy back and store.
            return form.ShowDialog(this);
        }

        /// <summary>
        /// The Yes and No buttons are relabelled with the Delete and Cancel resource strings, but
        /// the returned values stay Yes and No.
        /// </summary>
        protected virtual DialogResult ConfirmDeleteAttributeStyleFields()
        {
            // The default is Button2 (No), so pressing Enter does not delete.
            return ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
            {
                Owner = this,
                Text = Resources.AttributeStyleFieldsControl_buttonDelete_Click_Do_you_really_want_to_delete_the_selected_attribute_style_fields_,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel));
        }

        public AttributeStyleFieldsControl()
        {
            InitializeComponent();
            // Read after InitializeComponent so the button fields exist. Until this line the array
            // is null, which the layout and font handlers check for.
            _attributeButtonMetrics = ReadAttributeButtonMetrics();
            // Apply the DPI-scaled minimum sizes now that the metrics are known.
            PerformLayout();
        }

        private bool _allowNew;

        /// <summary>
        /// Setting the flag re-evaluates the buttons at once, so it may be set before or after
        /// Initialize. It gates only the New button.
        /// </summary>
        public bool AllowNew
        {
            get { return _allowNew; }
            set
            {
                _allowNew = value;
                UpdateUI();
            }
        }

        private bool _allowEdit;

        /// <summary>
        /// Gates Edit, Delete and both move buttons. Setting it refreshes them immediately.
        /// </summary>
        public bool AllowEdit
        {
            get { return _allowEdit; }
            set
            {
                _allowEdit = value;
                UpdateUI();
            }
        }

        public event System.EventHandler? BeforeNew;

        private void OnBeforeNew(System.EventArgs args)
        {
            BeforeNew?.Invoke(this, args);
        }

        public event System.EventHandler? AfterNew;

        private void OnAfterNew(System.EventArgs args)
        {
            AfterNew?.Invoke(this, args);
        }

        /// <summary>
        /// May be called repeatedly. A null style throws before any state is touched.
        /// </summary>
        public void Initialize(AttributeStyle style)
        {
            if (style == null) { throw new System.ArgumentNullException(nameof(style)); }

            // A different style clears the list and forces a reload. Passing the same style keeps
            // the current nodes.
            if (_style != style)
            {
                _style = style;
                _initialized = false;
                // Dropping the previous style's nodes keeps them from mixing with the new ones
                // when checkAndInitialize appends.
                attributeStyleFieldsTreeList.Nodes.Clear();
            }

            // Loading waits for a created, visible handle. Otherwise Load or VisibleChanged
            // performs it later.
            if (IsHandleCreated && Visible)
            {
                checkAndInitialize();
            }

            // Runs even when loading is deferred, so New follows _style and AllowNew right away.
            UpdateUI();
        }


        private TreeListNode addAttributeStyleFieldToList(AttributeStyleField attribute)
        {
            // One cell per column (Name, Type). A null parent makes the node a root node, and the
            // field object travels as the tag.
            var item = attributeStyleFieldsTreeList.AppendNode(new object[2], null!, attribute);
            // Cells and tag are filled through the same method used after edits, so new and edited
            // nodes look alike.
            updateAttributeStyleFieldInList(item, attribute);
            return item;
        }

        /// <summary>
        /// Writes the field's Name and UserReadableFieldType into the two column cells. After an
        /// edit the tag is set to the same object again.
        /// </summary>
        private static void updateAttributeStyleFieldInList(TreeListNode item, AttributeStyleField permission)
        {
            item[0] = permission.Name;
            item[1] = permission.UserReadableFieldType;
            item.Tag = permission;
        }

        /// <summary>
        /// Called after every action and on each focus or selection change. The base UpdateUI still
        /// runs while _omitUpdate suppresses the button logic below.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            if (_omitUpdate == false)
            {

                // The tree holds only root nodes appended here, so the count equals the last index
                // plus one, which the Move Down check relies on.
                var totalCount = attributeStyleFieldsTreeList.TotalNodeCount;

                // Edit needs exactly one selected node and Delete at least one. With two nodes
                // selected, Delete is enabled and Edit is not.
                buttonEdit.Enabled = AllowEdit && attributeStyleFieldsTreeList.Selection.Count == 1;
                buttonNew.Enabled = AllowNew;
                buttonDelete.Enabled = AllowEdit && attributeStyleFieldsTreeList.Selection.Count > 0;
                // The index bounds keep each move button disabled at its end of the list. With 3
                // nodes, index 0 disables Up, and index 2 disables Down because 2 < 3 - 1 is
                // false.
                buttonMoveUp.Enabled = AllowEdit && attributeStyleFieldsTreeList.Selection.Count == 1 && attributeStyleFieldsTreeList.Selection[0].GetIndex(attributeStyleFieldsTreeList) > 0;
                buttonMoveDown.Enabled = AllowEdit && attributeStyleFieldsTreeList.Selection.Count == 1 && attributeStyleFieldsTreeList.Selection[0].GetIndex(attributeStyleFieldsTreeList) < totalCount - 1;
            }
        }

        private void attributeStyleFieldsListView_DoubleClick(object sender, EventArgs e)
        {
            // Routed through the button so the same AllowEdit and single-selection checks in
            // buttonEdit_Click apply.
            if (attributeStyleFieldsTreeList.Selection.Count > 0) { buttonEdit.PerformClick(); }
        }

        /// <summary>
        /// Covers an Initialize call made before the handle existed. checkAndInitialize returns at
        /// once if the list is already loaded or no style is set.
        /// </summary>
        private void AttributeStyleFieldsControl_Load(object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode == false)
            {

                checkAndInitialize();
                UpdateUI();
            }
        }

        /// <summary>
        /// Handles a control shown after being hidden, for example when Initialize switched styles
        /// while it was invisible.
        /// </summary>
        private void AttributeStyleFieldsControl_VisibleChanged(object sender, System.EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode == false && Visible)
            {
                checkAndInitialize();
                UpdateUI();
            }
        }

        /// <summary>
        /// Appends one node per field of _style, but only while _initialized is false.
        /// </summary>
        private void checkAndInitialize()
        {
            if (_initialized == false)
            {
                if (_style != null)
                {
                    // A null field list is treated as empty.
                    var attributes = GetAttributeStyleFields(_style)?.ToArray() ?? [];
                    // Nodes are appended in the order the source returns the fields.
                    foreach (var attribute in attributes)
                    {
                        addAttributeStyleFieldToList(attribute);
                    }

                    // Set only when a style exists, so a later Initialize or show still loads the
                    // fields.
                    _initialized = true;
                }
            }
        }

        /// <summary>
        /// Focus moves can change which node is selected, and with it the move-button bounds.
        /// </summary>
        private void attributeStyleFieldsTreeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Selection count and index both feed the enabled states, so every selection change
        /// refreshes them.
        /// </summary>
        private void attributeStyleFieldsTreeList_SelectionChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Releases the designer components container. The buttons and tree list are child
        /// controls, which the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(AttributeStyleFieldsControl));
            buttonEdit = new MySimpleButton();
            buttonDelete = new MySimpleButton();
            buttonNew = new MySimpleButton();
            buttonMoveDown = new MySimpleButton();
            buttonMoveUp = new MySimpleButton();
            attributeStyleFieldsTreeList = new ExtendedTreeListControl();
            nameTreeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            typeTreeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            ((ISupportInitialize)(attributeStyleFieldsTreeList)).BeginInit();
            ((ISupportInitialize)(repositoryItemCheckEdit1)).BeginInit();
            contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            actionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
            fieldTextRepositoryItemMemoEdit = new RepositoryItemMemoEdit();
            ((ISupportInitialize)(contentTablePanel)).BeginInit();
            ((ISupportInitialize)(actionsTablePanel)).BeginInit();
            ((ISupportInitialize)(fieldTextRepositoryItemMemoEdit)).BeginInit();
            SuspendLayout();
            // 
            // buttonEdit
            // 
            resources.ApplyResources(buttonEdit, "buttonEdit");
            buttonEdit.Appearance.Font = (Font)resources.GetObject("buttonEdit.Appearance.Font");
            buttonEdit.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonEdit.Appearance.GradientMode");
            buttonEdit.Appearance.Image = (Image)resources.GetObject("buttonEdit.Appearance.Image");
            buttonEdit.Appearance.Options.UseFont = true;
            buttonEdit.Name = "buttonEdit";
            buttonEdit.WantDrawFocusRectangle = true;
            buttonEdit.Click += new System.EventHandler(buttonEdit_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(buttonDelete, "buttonDelete");
            buttonDelete.Appearance.Font = (Font)resources.GetObject("buttonDelete.Appearance.Font");
            buttonDelete.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonDelete.Appearance.GradientMode");
            buttonDelete.Appearance.Image = (Image)resources.GetObject("buttonDelete.Appearance.Image");
            buttonDelete.Appearance.Options.UseFont = true;
            buttonDelete.Name = "buttonDelete";
            buttonDelete.WantDrawFocusRectangle = true;
            buttonDelete.Click += new System.EventHandler(buttonDelete_Click);
            // 
            // buttonNew
            // 
            resources.ApplyResources(buttonNew, "buttonNew");
            buttonNew.Appearance.Font = (Font)resources.GetObject("buttonNew.Appearance.Font");
            buttonNew.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonNew.Appearance.GradientMode");
            buttonNew.Appearance.Image = (Image)resources.GetObject("buttonNew.Appearance.Image");
            buttonNew.Appearance.Options.UseFont = true;
            buttonNew.Name = "buttonNew";
            buttonNew.WantDrawFocusRectangle = true;
            buttonNew.Click += new System.EventHandler(buttonNew_Click);
            // 
            // buttonMoveDown
            // 
            resources.ApplyResources(buttonMoveDown, "buttonMoveDown");
            buttonMoveDown.Appearance.Font = (Font)resources.GetObject("buttonMoveDown.Appearance.Font");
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
            buttonMoveUp.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonMoveUp.Appearance.GradientMode");
            buttonMoveUp.Appearance.Image = (Image)resources.GetObject("buttonMoveUp.Appearance.Image");
            buttonMoveUp.Appearance.Options.UseFont = true;
            buttonMoveUp.Name = "buttonMoveUp";
            buttonMoveUp.WantDrawFocusRectangle = true;
            buttonMoveUp.Click += new System.EventHandler(buttonMoveUp_Click);
            // 
            // attributeStyleFieldsTreeList
            // 
            resources.ApplyResources(attributeStyleFieldsTreeList, "attributeStyleFieldsTreeList");
            attributeStyleFieldsTreeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            nameTreeListColumn,
            typeTreeListColumn});
            attributeStyleFieldsTreeList.Name = "attributeStyleFieldsTreeList";
            attributeStyleFieldsTreeList.OptionsBehavior.Editable = false;
            attributeStyleFieldsTreeList.OptionsLayout.AddNewColumns = false;
            attributeStyleFieldsTreeList.OptionsMenu.EnableColumnMenu = false;
            attributeStyleFieldsTreeList.OptionsMenu.EnableFooterMenu = false;
            attributeStyleFieldsTreeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            attributeStyleFieldsTreeList.OptionsView.ShowButtons = false;
            attributeStyleFieldsTreeList.OptionsView.ShowIndicator = false;
            attributeStyleFieldsTreeList.OptionsView.ShowRoot = false;
            attributeStyleFieldsTreeList.RepositoryItems.AddRange(new RepositoryItem[] {
            repositoryItemCheckEdit1});
            attributeStyleFieldsTreeList.TreeLevelWidth = 12;
            attributeStyleFieldsTreeList.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Solid;
            attributeStyleFieldsTreeList.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(attributeStyleFieldsTreeList_FocusedNodeChanged);
            attributeStyleFieldsTreeList.SelectionChanged += new System.EventHandler(attributeStyleFieldsTreeList_SelectionChanged);
            attributeStyleFieldsTreeList.DoubleClick += new System.EventHandler(attributeStyleFieldsListView_DoubleClick);
            // 
            // nameTreeListColumn
            // 
            resources.ApplyResources(nameTreeListColumn, "nameTreeListColumn");
            nameTreeListColumn.FieldName = "Name";
            nameTreeListColumn.Name = "nameTreeListColumn";
            nameTreeListColumn.OptionsColumn.AllowEdit = false;
            nameTreeListColumn.OptionsColumn.AllowFocus = false;
            nameTreeListColumn.OptionsColumn.AllowSort = false;
            // 
            // typeTreeListColumn
            // 
            resources.ApplyResources(typeTreeListColumn, "typeTreeListColumn");
            typeTreeListColumn.FieldName = "Type";
            typeTreeListColumn.Name = "typeTreeListColumn";
            typeTreeListColumn.OptionsColumn.AllowEdit = false;
            typeTreeListColumn.OptionsColumn.AllowFocus = false;
            typeTreeListColumn.OptionsColumn.AllowSort = false;
            // 
            // repositoryItemCheckEdit1
            // 
            resources.ApplyResources(repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
            repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            Appearance.Font = (Font)resources.GetObject("AttributeStyleFieldsControl.Appearance.Font");
            Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("AttributeStyleFieldsControl.Appearance.GradientMode");
            Appearance.Image = (Image)resources.GetObject("AttributeStyleFieldsControl.Appearance.Image");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(attributeStyleFieldsTreeList);
            Controls.Add(buttonEdit);
            Controls.Add(buttonMoveUp);
            Controls.Add(buttonMoveDown);
            Controls.Add(buttonDelete);
            Controls.Add(buttonNew);
            Name = "AttributeStyleFieldsControl";
            Load += new System.EventHandler(AttributeStyleFieldsControl_Load);
            VisibleChanged += new System.EventHandler(AttributeStyleFieldsControl_VisibleChanged);
            Controls.Add(contentTablePanel);
            contentTablePanel.Name = "contentTablePanel";
            contentTablePanel.Dock = DockStyle.Fill;
            contentTablePanel.Padding = Padding.Empty;
            contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            contentTablePanel.Controls.Add(attributeStyleFieldsTreeList);
            contentTablePanel.SetRow(attributeStyleFieldsTreeList, 0);
            contentTablePanel.SetColumn(attributeStyleFieldsTreeList, 0);
            attributeStyleFieldsTreeList.Dock = DockStyle.Fill;
            attributeStyleFieldsTreeList.Margin = new Padding(0, 0, 12, 0);
            attributeStyleFieldsTreeList.TabIndex = 0;
            attributeStyleFieldsTreeList.OptionsBehavior.AutoNodeHeight = true;
            attributeStyleFieldsTreeList.OptionsSelection.MultiSelect = true;
            attributeStyleFieldsTreeList.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.False;
            attributeStyleFieldsTreeList.RepositoryItems.Add(fieldTextRepositoryItemMemoEdit);
            // 
            // fieldTextRepositoryItemMemoEdit
            // 
            fieldTextRepositoryItemMemoEdit.Name = "fieldTextRepositoryItemMemoEdit";
            fieldTextRepositoryItemMemoEdit.ReadOnly = true;
            fieldTextRepositoryItemMemoEdit.WordWrap = true;
            nameTreeListColumn.ColumnEdit = fieldTextRepositoryItemMemoEdit;
            typeTreeListColumn.ColumnEdit = fieldTextRepositoryItemMemoEdit;
            nameTreeListColumn.Width = 330;
            typeTreeListColumn.Width = 220;
            contentTablePanel.Controls.Add(actionsTablePanel);
            contentTablePanel.SetRow(actionsTablePanel, 0);
            contentTablePanel.SetColumn(actionsTablePanel, 1);
            actionsTablePanel.Name = "actionsTablePanel";
            actionsTablePanel.Dock = DockStyle.Fill;
            actionsTablePanel.AutoSize = false;
            actionsTablePanel.Padding = Padding.Empty;
            actionsTablePanel.Margin = Padding.Empty;
            actionsTablePanel.TabIndex = 1;
            actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            actionsTablePanel.Controls.Add(buttonNew);
            actionsTablePanel.SetRow(buttonNew, 0);
            actionsTablePanel.SetColumn(buttonNew, 0);
            buttonNew.Dock = DockStyle.Fill;
            buttonNew.AutoSize = true;
            buttonNew.MinimumSize = (Size)resources.GetObject("buttonNew.Size");
            buttonNew.MaximumSize = Size.Empty;
            buttonNew.Margin = new Padding(0, 0, 0, 8);
            buttonNew.TabIndex = 0;
            actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            actionsTablePanel.Controls.Add(buttonEdit);
            actionsTablePanel.SetRow(buttonEdit, 1);
            actionsTablePanel.SetColumn(buttonEdit, 0);
            buttonEdit.Dock = DockStyle.Fill;
            buttonEdit.AutoSize = true;
            buttonEdit.MinimumSize = (Size)resources.GetObject("buttonEdit.Size");
            buttonEdit.MaximumSize = Size.Empty;
            buttonEdit.Margin = new Padding(0, 0, 0, 8);
            buttonEdit.TabIndex = 1;
            actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            actionsTablePanel.Controls.Add(buttonDelete);
            actionsTablePanel.SetRow(buttonDelete, 2);
            actionsTablePanel.SetColumn(buttonDelete, 0);
            buttonDelete.Dock = DockStyle.Fill;
            buttonDelete.AutoSize = true;
            buttonDelete.MinimumSize = (Size)resources.GetObject("buttonDelete.Size");
            buttonDelete.MaximumSize = Size.Empty;
            buttonDelete.Margin = new Padding(0, 0, 0, 8);
            buttonDelete.TabIndex = 2;
            actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            actionsTablePanel.Controls.Add(buttonMoveUp);
            actionsTablePanel.SetRow(buttonMoveUp, 4);
            actionsTablePanel.SetColumn(buttonMoveUp, 0);
            buttonMoveUp.Dock = DockStyle.Fill;
            buttonMoveUp.AutoSize = true;
            buttonMoveUp.MinimumSize = (Size)resources.GetObject("buttonMoveUp.Size");
            buttonMoveUp.MaximumSize = Size.Empty;
            buttonMoveUp.Margin = new Padding(0, 0, 0, 8);
            buttonMoveUp.TabIndex = 3;
            actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            actionsTablePanel.Controls.Add(buttonMoveDown);
            actionsTablePanel.SetRow(buttonMoveDown, 5);
            actionsTablePanel.SetColumn(buttonMoveDown, 0);
            buttonMoveDown.Dock = DockStyle.Fill;
            buttonMoveDown.AutoSize = true;
            buttonMoveDown.MinimumSize = (Size)resources.GetObject("buttonMoveDown.Size");
            buttonMoveDown.MaximumSize = Size.Empty;
            buttonMoveDown.Margin = new Padding(0, 0, 0, 8);
            buttonMoveDown.TabIndex = 4;
            ((ISupportInitialize)(contentTablePanel)).EndInit();
            ((ISupportInitialize)(actionsTablePanel)).EndInit();
            ((ISupportInitialize)(fieldTextRepositoryItemMemoEdit)).EndInit();
            ((ISupportInitialize)(attributeStyleFieldsTreeList)).EndInit();
            ((ISupportInitialize)(repositoryItemCheckEdit1)).EndInit();
            ResumeLayout(false);

        }

        #endregion

        private IContainer? components;
        private MySimpleButton buttonEdit;
        private MySimpleButton buttonDelete;
        private MySimpleButton buttonNew;
        private MySimpleButton buttonMoveDown;
        private MySimpleButton buttonMoveUp;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel actionsTablePanel;
        private RepositoryItemMemoEdit fieldTextRepositoryItemMemoEdit;
        /// <summary>
        /// Holds one root node per field. MultiSelect is turned on in InitializeComponent, which is
        /// why Delete works on several nodes.
        /// </summary>
        private ExtendedTreeListControl attributeStyleFieldsTreeList;
        private DevExpress.XtraTreeList.Columns.TreeListColumn nameTreeListColumn;
        private DevExpress.XtraTreeList.Columns.TreeListColumn typeTreeListColumn;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        /// <summary>
        /// Designer sizes in logical units, kept per button so minimums can be rescaled after DPI
        /// or font changes.
        /// </summary>
        private readonly (Control control, Size size)[] _attributeButtonMetrics;

        /// <summary>
        /// Reads the same resource sizes that InitializeComponent used for MinimumSize, but keeps
        /// them unscaled. The unboxing cast throws if a resource is missing.
        /// </summary>
        private (Control control, Size size)[] ReadAttributeButtonMetrics()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeStyleFieldsControl));
            return
            [
                (buttonNew, (Size)resources.GetObject("buttonNew.Size")!),
                (buttonEdit, (Size)resources.GetObject("buttonEdit.Size")!),
                (buttonDelete, (Size)resources.GetObject("buttonDelete.Size")!),
                (buttonMoveUp, (Size)resources.GetObject("buttonMoveUp.Size")!),
                (buttonMoveDown, (Size)resources.GetObject("buttonMoveDown.Size")!)
            ];
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Minimums are updated before base layout, so the table panel arranges buttons with
            // the current scaled sizes.
            UpdateAttributeButtonMinimums();
            base.OnLayout(e);
        }

        /// <summary>
        /// A font change can alter the scaling, so a layout pass recomputes the minimums.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // This can fire during InitializeComponent, before the constructor assigns the
            // metrics.
            if (_attributeButtonMetrics != null)
            {
                PerformLayout();
            }
        }

        /// <summary>
        /// LogicalToDeviceUnits depends on the control's current DPI, so a DPI change after the
        /// parent also needs the minimums recomputed.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);
            if (_attributeButtonMetrics != null)
            {
                PerformLayout();
            }
        }

        /// <summary>
        /// Sets each button's MinimumSize to its designer size scaled to the current DPI. It skips
        /// before the metrics exist, during reentry and while the control is disposing.
        /// </summary>
        private void UpdateAttributeButtonMinimums()
        {
            if (_attributeButtonMetrics == null || _updatingAttributeButtonMetrics || IsDisposed || Disposing)
            {
                return;
            }

            _updatingAttributeButtonMetrics = true;
            try
            {
                foreach (var (control, size) in _attributeButtonMetrics)
                {
                    // Designer sizes are logical. For example, 100x24 becomes 150x36 at 150%
                    // scaling.
                    var minimumSize = LogicalToDeviceUnits(size);
                    // Assigning only on change avoids needless layout passes.
                    if (control.MinimumSize != minimumSize)
                    {
                        control.MinimumSize = minimumSize;
                    }
                }
            }
            finally
            {
                // Reset in finally, so an exception from a MinimumSize setter does not make every
                // later layout skip this update.
                _updatingAttributeButtonMetrics = false;
            }
        }

        /// <summary>
        /// Moves the single selected node one place up in the tree list.
        /// </summary>
        private void buttonMoveUp_Click(object sender, EventArgs e)
        {
            // Re-checks AllowEdit, single selection and the top bound, so Selection[0] exists and
            // can move.
            if (!buttonMoveUp.Enabled) { return; }

            // Suppress UpdateUI while the move changes selection and focus. The finally block
            // restores it even if the move throws, and the single UpdateUI call afterwards uses
            // the final index.
            _omitUpdate = true;
            try
            {
                // Positions are set before the move so it operates on numbered items, and again
                // afterwards so they match the new order.
                attributeStyleFieldsTreeList.EnsureItemsOrderPositionsSet(ThreadPoolManager.Instance);
                attributeStyleFieldsTreeList.MoveItemUpByOne(attributeStyleFieldsTreeList.Selection[0]);
                attributeStyleFieldsTreeList.EnsureItemsOrderPositionsSet(ThreadPoolManager.Instance);
            }
            finally
            {
                _omitUpdate = false;
            }
            // The single refresh runs after _omitUpdate is cleared, so it uses the node's final
            // index.
            UpdateUI();
        }

        /// <summary>
        /// Mirrors buttonMoveUp_Click with MoveItemDownByOne. The guard ensures Selection[0] is not
        /// the last node.
        /// </summary>
        private void buttonMoveDown_Click(object sender, EventArgs e)
        {
            // Same guard as move-up, with the bottom bound.
            if (!buttonMoveDown.Enabled) { return; }

            _omitUpdate = true;
            try
            {
                attributeStyleFieldsTreeList.EnsureItemsOrderPositionsSet(ThreadPoolManager.Instance);
                attributeStyleFieldsTreeList.MoveItemDownByOne(attributeStyleFieldsTreeList.Selection[0]);
                attributeStyleFieldsTreeList.EnsureItemsOrderPositionsSet(ThreadPoolManager.Instance);
            }
            finally
            {
                _omitUpdate = false;
            }
            // If the moved node stays selected, a move from index 1 to 2 among 3 nodes leaves Move
            // Down disabled, since 2 < 2 is false.
            UpdateUI();
        }
    }
}
