namespace SybeNix.Main.Requirements.TestCaseCreation
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Windows.Forms;
    using ExtendedControlsLibrary.Skinning.CustomButton;
    using SybeNix.Main.Helper;
    using SybeNix.Main.Helper.ExtendedTree;
    using DevExpress.Utils;
    using DevExpress.Utils.Layout;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;
    using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
    using SybeNix.Main.Helper.Layout;
    using SybeNix.RuntimeBase.Code.Collections;
    using SybeNix.Runtime.Code.BusinessLogic.Requirements;

    public partial class RequirementChapterSelectTreeControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private MySimpleButton buttonSelectNone;
        private MySimpleButton buttonSelectAll;
        private ExtendedTreeListControl reqChaptersTreeView;
        private TreeListColumn treeListColumn1;
        private TablePanel _chapterSelectionTable;
        private TablePanel _chapterSelectionActions;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RequirementChapterSelectTreeControl));
            this.buttonSelectNone = new MySimpleButton();
            this.buttonSelectAll = new MySimpleButton();
            this.reqChaptersTreeView = new ExtendedTreeListControl();
            this.treeListColumn1 = new TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this.reqChaptersTreeView)).BeginInit();
            this.SuspendLayout();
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
            // reqChaptersTreeView
            // 
            resources.ApplyResources(this.reqChaptersTreeView, "reqChaptersTreeView");
            this.reqChaptersTreeView.Columns.AddRange(new TreeListColumn[] {
            this.treeListColumn1});
            this.reqChaptersTreeView.Name = "reqChaptersTreeView";
            this.reqChaptersTreeView.OptionsBehavior.AllowExpandOnDblClick = false;
            this.reqChaptersTreeView.OptionsBehavior.AllowIncrementalSearch = true;
            this.reqChaptersTreeView.OptionsBehavior.Editable = false;
            this.reqChaptersTreeView.OptionsBehavior.ImmediateEditor = false;
            this.reqChaptersTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.reqChaptersTreeView.OptionsView.ShowCheckBoxes = true;
            this.reqChaptersTreeView.OptionsView.ShowColumns = false;
            this.reqChaptersTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            this.reqChaptersTreeView.OptionsView.ShowHorzLines = false;
            this.reqChaptersTreeView.OptionsView.ShowIndentAsRowStyle = true;
            this.reqChaptersTreeView.OptionsView.ShowIndicator = false;
            this.reqChaptersTreeView.OptionsView.ShowVertLines = false;
            this.reqChaptersTreeView.NeedUpdateUI += new EventHandler(this.reqChaptersTreeView_NeedUpdateUI);
            this.reqChaptersTreeView.RefreshDynamicChildren += new EventHandler<RefreshExtendedTreeDynamicChildrenEventArgs>(this.reqChaptersTreeView_RefreshDynamicChildren);
            this.reqChaptersTreeView.AfterCheckNode += new NodeEventHandler(this.reqChaptersTreeView_AfterCheckNode);
            this.reqChaptersTreeView.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.reqChaptersTreeView_FocusedNodeChanged);
            this.reqChaptersTreeView.MouseClick += new MouseEventHandler(this.reqChaptersTreeView_MouseClick);
            // 
            // treeListColumn1
            // 
            resources.ApplyResources(this.treeListColumn1, "treeListColumn1");
            this.treeListColumn1.FieldName = "Name";
            this.treeListColumn1.Name = "treeListColumn1";
            // 
            // RequirementChapterSelectTreeControl
            // 
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("RequirementChapterSelectTreeControl.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonSelectNone);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.reqChaptersTreeView);
            this.Name = "RequirementChapterSelectTreeControl";
            this.Load += new EventHandler(this.testSuitSelectControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.reqChaptersTreeView)).EndInit();
            this.ResumeLayout(false);

        }

        private void InitializeRequirementChapterLayout()
        {
            this._chapterSelectionTable = WizardPageLayout.CreateTable(this, false);
            this._chapterSelectionTable.Padding = Padding.Empty;
            WizardPageLayout.AddRow(this._chapterSelectionTable, this.reqChaptersTreeView, true);

            this._chapterSelectionActions = new TablePanel
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = Padding.Empty
            };
            this._chapterSelectionActions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
            this._chapterSelectionActions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
            this._chapterSelectionActions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
            this._chapterSelectionActions.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
            WizardPageLayout.PlaceControl(this._chapterSelectionActions, this.buttonSelectAll, 0, 0);
            WizardPageLayout.PlaceControl(this._chapterSelectionActions, this.buttonSelectNone, 0, 1);
            WizardPageLayout.AddRow(this._chapterSelectionTable, this._chapterSelectionActions, false);

            this.reqChaptersTreeView.OptionsNavigation.UseTabKey = false;
            this.reqChaptersTreeView.OptionsBehavior.AutoNodeHeight = true;
            this.reqChaptersTreeView.Appearance.Row.TextOptions.WordWrap = WordWrap.NoWrap;

            RepositoryItemMemoEdit requirementChapterText = new RepositoryItemMemoEdit
            {
                Name = "requirementChapterText",
                ReadOnly = true,
                WordWrap = true
            };
            this.reqChaptersTreeView.RepositoryItems.Add(requirementChapterText);
            this.treeListColumn1.ColumnEdit = requirementChapterText;

            this.FontChanged += delegate
            {
                this.ApplyRequirementChapterMetrics();
            };
            this.DpiChangedAfterParent += delegate
            {
                this.ApplyRequirementChapterMetrics();
            };
            this.Load += delegate
            {
                this.ApplyRequirementChapterMetrics();
            };
            this.VisibleChanged += delegate
            {
                this.ApplyRequirementChapterMetrics();
            };
            this.buttonSelectAll.TextChanged += delegate
            {
                this.ApplyRequirementChapterMetrics();
            };
            this.buttonSelectNone.TextChanged += delegate
            {
                this.ApplyRequirementChapterMetrics();
            };

            this.ApplyRequirementChapterMetrics();
        }

        private void ApplyRequirementChapterSelectionMode()
        {
            if (this._chapterSelectionActions == null)
            {
                return;
            }

            this.buttonSelectAll.Visible = this.buttonSelectNone.Visible = !this.SingleSelect;
            WizardPageLayout.SetAutoRowVisible(this._chapterSelectionActions, !this.SingleSelect);
        }

        internal void ApplyRequirementChapterMetrics()
        {
            if (this._chapterSelectionTable == null || this.IsDisposed || this.Disposing)
            {
                return;
            }

            this.reqChaptersTreeView.Font = this.Font;
            this.reqChaptersTreeView.Appearance.Row.Font = this.Font;
            this.reqChaptersTreeView.Appearance.Row.Options.UseFont = true;
            foreach (MySimpleButton actionButton in new[] { this.buttonSelectAll, this.buttonSelectNone })
            {
                actionButton.Font = this.Font;
                actionButton.Appearance.Font = this.Font;
                actionButton.Appearance.Options.UseFont = true;
                actionButton.ConfigureSelectionAction();
            }

            this.ApplyRequirementChapterSelectionMode();
            this._chapterSelectionTable.PerformLayout();
        }
        #endregion
    }
}
