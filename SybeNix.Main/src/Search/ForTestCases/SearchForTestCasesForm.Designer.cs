using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SybeNix.Main.Search.ForTestCases
{
    using Main = SybeNix.Main;
    partial class SearchForTestCasesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchForTestCasesForm));
            scanningBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            panel1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            testCasesGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            testCasesGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            nameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            pathGridPathColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            dateCreatedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            userCreatedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            dateModifiedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            userModifiedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            searchForComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
            buttonSearch = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            processingPictureBox = new PictureBox();
            buttonClose = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonGoto = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            labelSearchResultCount = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)testCasesGridControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)testCasesGridView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemDateEdit1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemDateEdit1.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)searchForComboBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)processingPictureBox).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // scanningBackgroundWorker
            // 
            scanningBackgroundWorker.WorkerReportsProgress = true;
            scanningBackgroundWorker.WorkerSupportsCancellation = true;
            scanningBackgroundWorker.DoWork += scanningBackgroundWorker_DoWork;
            scanningBackgroundWorker.ProgressChanged += scanningBackgroundWorker_ProgressChanged;
            scanningBackgroundWorker.RunWorkerCompleted += scanningBackgroundWorker_RunWorkerCompleted;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
            barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Manager = barManager;
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Manager = barManager;
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Manager = barManager;
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Manager = barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.Name = "buttonMenuLink";
            // 
            // panel1
            // 
            panel1.Appearance.BackColor = System.Drawing.Color.Transparent;
            panel1.Appearance.Options.UseBackColor = true;
            panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panel1.Controls.Add(myLabelControl1);
            panel1.Controls.Add(testCasesGridControl);
            panel1.Controls.Add(searchForComboBox);
            panel1.Controls.Add(buttonSearch);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // myLabelControl1
            // 
            myLabelControl1.AllowHtmlString = true;
            resources.ApplyResources(myLabelControl1, "myLabelControl1");
            myLabelControl1.Appearance.Font = (System.Drawing.Font)resources.GetObject("myLabelControl1.Appearance.Font");
            myLabelControl1.Appearance.Options.UseFont = true;
            myLabelControl1.Name = "myLabelControl1";
            // 
            // testCasesGridControl
            // 
            resources.ApplyResources(testCasesGridControl, "testCasesGridControl");
            testCasesGridControl.MainView = testCasesGridView;
            testCasesGridControl.Name = "testCasesGridControl";
            testCasesGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemDateEdit1 });
            testCasesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { testCasesGridView });
            // 
            // testCasesGridView
            // 
            testCasesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { nameGridColumn, pathGridPathColumn, dateCreatedGridColumn, userCreatedGridColumn, dateModifiedGridColumn, userModifiedGridColumn, gridColumn7 });
            resources.ApplyResources(testCasesGridView, "testCasesGridView");
            testCasesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFullFocus;
            testCasesGridView.GridControl = testCasesGridControl;
            testCasesGridView.Name = "testCasesGridView";
            testCasesGridView.OptionsBehavior.AutoExpandAllGroups = true;
            testCasesGridView.OptionsLayout.StoreAllOptions = true;
            testCasesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            testCasesGridView.OptionsView.ColumnAutoWidth = false;
            testCasesGridView.OptionsView.HeaderFilterButtonShowMode = DevExpress.XtraEditors.Controls.FilterButtonShowMode.SmartTag;
            testCasesGridView.OptionsView.RowAutoHeight = true;
            testCasesGridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            testCasesGridView.OptionsView.ShowGroupPanel = false;
            testCasesGridView.OptionsView.ShowIndicator = false;
            testCasesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] { new DevExpress.XtraGrid.Columns.GridColumnSortInfo(nameGridColumn, DevExpress.Data.ColumnSortOrder.Ascending) });
            testCasesGridView.SelectionChanged += testCasesGridView_SelectionChanged;
            testCasesGridView.FocusedRowChanged += testCasesGridView_FocusedRowChanged;
            testCasesGridView.ColumnFilterChanged += testCasesGridView_ColumnFilterChanged;
            testCasesGridView.DoubleClick += resultGridView_DoubleClick;
            // 
            // nameGridColumn
            // 
            resources.ApplyResources(nameGridColumn, "nameGridColumn");
            nameGridColumn.FieldName = "Title";
            nameGridColumn.Name = "nameGridColumn";
            nameGridColumn.OptionsColumn.AllowEdit = false;
            nameGridColumn.OptionsColumn.AllowShowHide = false;
            // 
            // pathGridPathColumn
            // 
            resources.ApplyResources(pathGridPathColumn, "pathGridPathColumn");
            pathGridPathColumn.FieldName = "Path";
            pathGridPathColumn.Name = "pathGridPathColumn";
            pathGridPathColumn.OptionsColumn.AllowEdit = false;
            // 
            // dateCreatedGridColumn
            // 
            resources.ApplyResources(dateCreatedGridColumn, "dateCreatedGridColumn");
            dateCreatedGridColumn.ColumnEdit = repositoryItemDateEdit1;
            dateCreatedGridColumn.DisplayFormat.FormatString = "g";
            dateCreatedGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dateCreatedGridColumn.FieldName = "DateCreated";
            dateCreatedGridColumn.MaxWidth = 160;
            dateCreatedGridColumn.MinWidth = 160;
            dateCreatedGridColumn.Name = "dateCreatedGridColumn";
            dateCreatedGridColumn.OptionsColumn.AllowEdit = false;
            dateCreatedGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // repositoryItemDateEdit1
            // 
            resources.ApplyResources(repositoryItemDateEdit1, "repositoryItemDateEdit1");
            repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("repositoryItemDateEdit1.Buttons")) });
            repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            repositoryItemDateEdit1.CalendarTimeProperties.NullValuePrompt = resources.GetString("repositoryItemDateEdit1.CalendarTimeProperties.NullValuePrompt");
            repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            // 
            // userCreatedGridColumn
            // 
            resources.ApplyResources(userCreatedGridColumn, "userCreatedGridColumn");
            userCreatedGridColumn.FieldName = "UserCreated";
            userCreatedGridColumn.Name = "userCreatedGridColumn";
            userCreatedGridColumn.OptionsColumn.AllowEdit = false;
            // 
            // dateModifiedGridColumn
            // 
            resources.ApplyResources(dateModifiedGridColumn, "dateModifiedGridColumn");
            dateModifiedGridColumn.ColumnEdit = repositoryItemDateEdit1;
            dateModifiedGridColumn.DisplayFormat.FormatString = "g";
            dateModifiedGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dateModifiedGridColumn.FieldName = "DateModified";
            dateModifiedGridColumn.MaxWidth = 160;
            dateModifiedGridColumn.MinWidth = 160;
            dateModifiedGridColumn.Name = "dateModifiedGridColumn";
            dateModifiedGridColumn.OptionsColumn.AllowEdit = false;
            dateModifiedGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // userModifiedGridColumn
            // 
            resources.ApplyResources(userModifiedGridColumn, "userModifiedGridColumn");
            userModifiedGridColumn.FieldName = "UserModified";
            userModifiedGridColumn.Name = "userModifiedGridColumn";
            userModifiedGridColumn.OptionsColumn.AllowEdit = false;
            // 
            // gridColumn7
            // 
            resources.ApplyResources(gridColumn7, "gridColumn7");
            gridColumn7.Name = "gridColumn7";
            // 
            // searchForComboBox
            // 
            resources.ApplyResources(searchForComboBox, "searchForComboBox");
            searchForComboBox.ControlValue = "";
            searchForComboBox.Name = "searchForComboBox";
            searchForComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("searchForComboBox.Properties.Appearance.Font");
            searchForComboBox.Properties.Appearance.Options.UseFont = true;
            searchForComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("searchForComboBox.Properties.Buttons")) });
            searchForComboBox.Properties.DropDownRows = 20;
            searchForComboBox.Properties.NullValuePrompt = resources.GetString("searchForComboBox.Properties.NullValuePrompt");
            searchForComboBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            searchForComboBox.SelectedIndexChanged += searchForComboBox_SelectedIndexChanged;
            searchForComboBox.EditValueChanged += searchForComboBox_TextUpdate;
            // 
            // buttonSearch
            // 
            resources.ApplyResources(buttonSearch, "buttonSearch");
            buttonSearch.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonSearch.Appearance.Font");
            buttonSearch.Appearance.Options.UseFont = true;
            buttonSearch.Name = "buttonSearch";
            buttonSearch.WantDrawFocusRectangle = true;
            buttonSearch.Click += buttonSearch_Click;
            // 
            // processingPictureBox
            // 
            resources.ApplyResources(processingPictureBox, "processingPictureBox");
            processingPictureBox.Name = "processingPictureBox";
            processingPictureBox.TabStop = false;
            // 
            // buttonClose
            // 
            resources.ApplyResources(buttonClose, "buttonClose");
            buttonClose.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonClose.Appearance.Font");
            buttonClose.Appearance.Options.UseFont = true;
            buttonClose.DialogResult = DialogResult.Cancel;
            buttonClose.Name = "buttonClose";
            buttonClose.WantDrawFocusRectangle = true;
            // 
            // buttonGoto
            // 
            resources.ApplyResources(buttonGoto, "buttonGoto");
            buttonGoto.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonGoto.Appearance.Font");
            buttonGoto.Appearance.Options.UseFont = true;
            buttonGoto.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            buttonGoto.ImageToTextIndent = 6;
            buttonGoto.ImageOptions.Image = null;
            buttonGoto.ImageOptions.SvgImage = Main.Main.ModernActionIcons.Vector("navigate_right", false);
            buttonGoto.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonGoto.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.None;
            buttonGoto.Name = "buttonGoto";
            buttonGoto.WantDrawFocusRectangle = true;
            buttonGoto.Click += buttonGoto_Click;
            // 
            // formBottomPanel1
            // 
            formBottomPanel1.Controls.Add(labelSearchResultCount);
            formBottomPanel1.Controls.Add(buttonClose);
            formBottomPanel1.Controls.Add(buttonGoto);
            formBottomPanel1.Controls.Add(processingPictureBox);
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // labelSearchResultCount
            // 
            labelSearchResultCount.AllowHtmlString = true;
            labelSearchResultCount.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelSearchResultCount.Appearance.Font");
            labelSearchResultCount.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelSearchResultCount, "labelSearchResultCount");
            labelSearchResultCount.Name = "labelSearchResultCount";
            labelSearchResultCount.HyperlinkClick += labelSearchResultCount_HyperlinkClick;
            // 
            // SearchForTestCasesForm
            // 
            AcceptButton = buttonSearch;
            Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonClose;
            Controls.Add(panel1);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            IconOptions.ShowIcon = false;
            MinimizeBox = false;
            Name = "SearchForTestCasesForm";
            ShowInTaskbar = false;
            FormClosing += SearchForTestCasesForm_FormClosing;
            Load += SearchForTestCasesForm_Load;
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            ((System.ComponentModel.ISupportInitialize)panel1).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)testCasesGridControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)testCasesGridView).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemDateEdit1.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemDateEdit1).EndInit();
            ((System.ComponentModel.ISupportInitialize)searchForComboBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)processingPictureBox).EndInit();
            formBottomPanel1.ResumeLayout(false);
            formBottomPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        void initializeCaseSearchLayout()
        {
            SuspendLayout();
            try
            {
                _caseSearchContent = Main.TestUnitsAndCases.TestVariantPresets.PresetLayout.Content(
                    panel1,
                    "caseSearchTablePanel",
                    16);
                var searchRow = new DevExpress.Utils.Layout.TablePanel
                {
                    Name = "caseSearchHeaderTablePanel",
                    Padding = Padding.Empty,
                    AutoSize = true,
                    AutoSizeMode = AutoSizeMode.GrowAndShrink
                };
                searchRow.Columns.Add(new(
                    DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
                searchRow.Columns.Add(new(
                    DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
                searchRow.Rows.Add(new(
                    DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
                Helper.Layout.DialogTableLayout.AddCell(
                    searchRow,
                    searchForComboBox,
                    0,
                    0,
                    new Padding(0, 0, 8, 0));
                Helper.Layout.DialogTableLayout.AddCell(
                    searchRow,
                    buttonSearch,
                    0,
                    1,
                    Padding.Empty);
                buttonSearch.AutoSize = true;
                Main.TestUnitsAndCases.TestVariantPresets.PresetLayout.Row(_caseSearchContent, searchRow, false, 8);
                Main.TestUnitsAndCases.TestVariantPresets.PresetLayout.Row(_caseSearchContent, testCasesGridControl, true, 8);
                _caseSearchContent.Rows.Add(new(
                    DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute,
                    LogicalToDeviceUnits(17)));
                Helper.Layout.DialogTableLayout.AddCell(
                    _caseSearchContent,
                    myLabelControl1,
                    2,
                    0,
                    Padding.Empty);
                myLabelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
                _searchProgressPicture = new(processingPictureBox);
                initializeCaseSearchFooter();
                AcceptButton = buttonSearch;
                CancelButton = buttonClose;
                testCasesGridView.OptionsBehavior.AllowPixelScrolling =
                    DevExpress.Utils.DefaultBoolean.False;
                configureCaseSearchNavigation();
                ClientSize = new System.Drawing.Size(668, 516);
                FontChanged += (_, _) => queueCaseSearchMetrics();
                HandleCreated += (_, _) => queueCaseSearchMetrics();
                Shown += (_, _) => queueCaseSearchMetrics();
                DpiChanged += (_, _) => queueCaseSearchMetrics();
                ClientSizeChanged += (_, _) => queueCaseSearchMetrics();
                labelSearchResultCount.TextChanged += (_, _) => queueCaseSearchMetrics();
                testCasesGridControl.DataSourceChanged += (_, _) => queueCaseSearchMetrics();
            }
            finally
            {
                ResumeLayout(true);
            }
        }

        void configureCaseSearchNavigation()
            => testCasesGridView.OptionsNavigation.UseTabKey = false;

        void queueCaseSearchMetrics()
        {
            if (_caseSearchMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
            {
                return;
            }
            _caseSearchMetricsQueued = true;
            BeginInvoke(new Action(() =>
            {
                _caseSearchMetricsQueued = false;
                if (IsDisposed || Disposing)
                {
                    return;
                }
                panel1.Padding = Padding.Empty;
                panel1.Font = _caseSearchContent.Font = Font;
                foreach (Control control in _caseSearchContent.Controls)
                {
                    if (control is DevExpress.Utils.Layout.TablePanel)
                    {
                        control.Font = Font;
                    }
                }
                _caseSearchContent.Padding = new(LogicalToDeviceUnits(12));
                foreach (Control child in _caseSearchContent.Controls)
                {
                    child.Margin = child == myLabelControl1
                        ? new(0)
                        : child == testCasesGridControl
                            ? new(0, 0, 0, LogicalToDeviceUnits(6))
                            : new(0, 0, 0, LogicalToDeviceUnits(16));
                }
                searchForComboBox.Font = searchForComboBox.Properties.Appearance.Font = Font;
                searchForComboBox.Properties.Appearance.Options.UseFont = true;
                searchForComboBox.Properties.AutoHeight = true;
                searchForComboBox.Margin = new(0, 0, LogicalToDeviceUnits(8), 0);
                foreach (var label in new[] { myLabelControl1 })
                {
                    label.Font = Font;
                    label.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
                    var singleLineHeight = TextRenderer.MeasureText(
                        label.Text,
                        Font,
                        System.Drawing.Size.Empty,
                        TextFormatFlags.NoPadding).Height;
                    var wrappedHeight = TextRenderer.MeasureText(
                        label.Text,
                        Font,
                        new(Math.Max(1, label.ClientSize.Width), int.MaxValue),
                        TextFormatFlags.NoPadding | TextFormatFlags.WordBreak).Height;
                    var requiresWrappedHeight = wrappedHeight > singleLineHeight
                        || Font.SizeInPoints > 10.1;
                    var controlHeight = Math.Max(
                        LogicalToDeviceUnits(17),
                        requiresWrappedHeight
                            ? label.GetPreferredSize(
                                new(Math.Max(1, label.ClientSize.Width), int.MaxValue)).Height
                            : 0);
                    var labelHeight = Math.Max(controlHeight, singleLineHeight);
                    label.MinimumSize = new(0, labelHeight);
                    label.MaximumSize = new(int.MaxValue, labelHeight);
                    if (_caseSearchContent.Rows.Count == 3)
                    {
                        _caseSearchContent.Rows.Clear();
                        _caseSearchContent.Rows.Add(new(
                            DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
                        _caseSearchContent.Rows.Add(new(
                            DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
                        _caseSearchContent.Rows.Add(new(
                            DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute,
                            controlHeight));
                    }
                }
                foreach (var button in new[] { buttonSearch, buttonGoto, buttonClose })
                {
                    button.Font = Font;
                    var horizontalPadding = button == buttonSearch ? 12 : 0;
                    button.Padding = new(
                        LogicalToDeviceUnits(horizontalPadding),
                        0,
                        LogicalToDeviceUnits(horizontalPadding),
                        0);
                    var buttonMinimumWidth = button == buttonSearch ? 75 : 85;
                    button.MinimumSize = LogicalToDeviceUnits(
                        new System.Drawing.Size(buttonMinimumWidth, 28));
                    button.MaximumSize = System.Drawing.Size.Empty;
                    if (button != buttonSearch)
                    {
                        button.Margin = new(LogicalToDeviceUnits(6), 0, 0, 0);
                    }
                }
                testCasesGridControl.Font = Font;
                foreach (var appearance in new[]
                {
                        testCasesGridView.Appearance.Row,
                        testCasesGridView.Appearance.FocusedRow,
                        testCasesGridView.Appearance.SelectedRow,
                        testCasesGridView.Appearance.HeaderPanel,
                        testCasesGridView.Appearance.Empty,
                        testCasesGridView.Appearance.FilterPanel
                    })
                {
                    appearance.Font = Font;
                    appearance.Options.UseFont = true;
                }
                foreach (DevExpress.XtraGrid.Columns.GridColumn column in testCasesGridView.Columns)
                {
                    column.AppearanceHeader.Font = column.AppearanceCell.Font = Font;
                    column.AppearanceCell.Options.UseFont = column.AppearanceHeader.Options.UseFont = true;
                    if (column == dateCreatedGridColumn || column == dateModifiedGridColumn)
                    {
                        var dateTimeWidth = LogicalToDeviceUnits((int)Math.Ceiling(
                            (double)(160F * Math.Max(1F, Font.SizeInPoints / 10F))));
                        column.MaxWidth = 0;
                        column.MinWidth = dateTimeWidth;
                        column.MaxWidth = dateTimeWidth;
                    }
                }
                var searchHeight = searchForComboBox.GetPreferredSize(Size.Empty).Height;
                var searchButtonHeight = Math.Max(
                    buttonSearch.MinimumSize.Height,
                    buttonSearch.GetPreferredSize(Size.Empty).Height);
                searchForComboBox.Margin = new(
                    0,
                    Math.Max(0, (searchButtonHeight - searchHeight) / 2),
                    LogicalToDeviceUnits(8),
                    0);
                updateCaseSearchFooterMetrics();
                MinimumSize = SizeFromClientSize(LogicalToDeviceUnits(new System.Drawing.Size(520, 440)));
                _caseSearchContent.PerformLayout();
                testCasesGridView.LayoutChanged();
            }));
        }

        void initializeCaseSearchFooter()
        {
            formBottomPanel1.Controls.Clear();
            formBottomPanel1.Dock = DockStyle.Bottom;
            formBottomPanel1.Padding = Padding.Empty;
            formBottomPanel1.CausesValidation = false;
            _caseSearchFooterLayout = new()
            {
                Name = "caseSearchFooterLayout",
                Dock = DockStyle.Fill,
                ColumnCount = 3,
                RowCount = 1,
                Margin = Padding.Empty,
                Padding = new(12, 15, 15, 15),
                CausesValidation = false
            };
            _caseSearchFooterLayout.ColumnStyles.Add(new(SizeType.Percent, 100));
            _caseSearchFooterLayout.ColumnStyles.Add(new(SizeType.AutoSize));
            _caseSearchFooterLayout.ColumnStyles.Add(new(SizeType.AutoSize));
            _caseSearchFooterLayout.RowStyles.Add(new(SizeType.Percent, 100));
            _caseSearchStatusLayout = new()
            {
                Name = "caseSearchStatusLayout",
                Dock = DockStyle.Fill,
                ColumnCount = 3,
                RowCount = 1,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            _caseSearchStatusLayout.ColumnStyles.Add(new(SizeType.AutoSize));
            _caseSearchStatusLayout.ColumnStyles.Add(new(SizeType.AutoSize));
            _caseSearchStatusLayout.ColumnStyles.Add(new(SizeType.Percent, 100));
            _caseSearchStatusLayout.RowStyles.Add(new(SizeType.Percent, 100));
            labelSearchResultCount.Dock = DockStyle.None;
            labelSearchResultCount.Anchor = AnchorStyles.Left;
            labelSearchResultCount.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            labelSearchResultCount.AutoSize = false;
            labelSearchResultCount.Margin = new(0, 0, 8, 0);
            labelSearchResultCount.Appearance.TextOptions.VAlignment =
                DevExpress.Utils.VertAlignment.Center;
            labelSearchResultCount.Appearance.Options.UseTextOptions = true;
            processingPictureBox.Dock = DockStyle.None;
            processingPictureBox.Anchor = AnchorStyles.Left;
            processingPictureBox.Margin = Padding.Empty;
            _caseSearchStatusLayout.Controls.Add(labelSearchResultCount, 0, 0);
            _caseSearchStatusLayout.Controls.Add(processingPictureBox, 1, 0);
            foreach (var button in new[] { buttonGoto, buttonClose })
            {
                button.AutoSize = true;
                button.Dock = DockStyle.None;
                button.Anchor = AnchorStyles.Right;
                button.Margin = new(6, 0, 0, 0);
            }
            buttonClose.CausesValidation = false;
            _caseSearchFooterLayout.Controls.Add(_caseSearchStatusLayout, 0, 0);
            _caseSearchFooterLayout.Controls.Add(buttonGoto, 1, 0);
            _caseSearchFooterLayout.Controls.Add(buttonClose, 2, 0);
            formBottomPanel1.Controls.Add(_caseSearchFooterLayout);
            _caseSearchStatusLayout.TabIndex = 0;
            buttonGoto.TabIndex = 1;
            buttonClose.TabIndex = 2;
        }

        void updateCaseSearchFooterMetrics()
        {
            var top = LogicalToDeviceUnits(15);
            var bottom = LogicalToDeviceUnits(15);
            var left = LogicalToDeviceUnits(12);
            var right = LogicalToDeviceUnits(15);
            _caseSearchFooterLayout.Padding = new(left, top, right, bottom);
            _caseSearchFooterLayout.Font = _caseSearchStatusLayout.Font = Font;
            labelSearchResultCount.Font = Font;
            labelSearchResultCount.MinimumSize = Size.Empty;
            labelSearchResultCount.MaximumSize = Size.Empty;
            labelSearchResultCount.Margin = new(0, 0, LogicalToDeviceUnits(8), 0);
            processingPictureBox.MinimumSize =
                processingPictureBox.MaximumSize = LogicalToDeviceUnits(new Size(24, 24));
            var buttonsWidth = Math.Max(
                buttonGoto.MinimumSize.Width,
                buttonGoto.GetPreferredSize(Size.Empty).Width)
                + Math.Max(
                    buttonClose.MinimumSize.Width,
                    buttonClose.GetPreferredSize(Size.Empty).Width)
                + buttonGoto.Margin.Horizontal
                + buttonClose.Margin.Horizontal;
            var availableLabelWidth = Math.Max(
                1,
                formBottomPanel1.ClientSize.Width
                    - left
                    - right
                    - buttonsWidth
                    - processingPictureBox.Width
                    - labelSearchResultCount.Margin.Right);
            var plainResultText = Regex.Replace(
                labelSearchResultCount.Text,
                "<[^>]*>",
                string.Empty);
            var resultTextWidth = TextRenderer.MeasureText(
                    plainResultText,
                    Font,
                    System.Drawing.Size.Empty,
                    TextFormatFlags.NoPadding)
                .Width + LogicalToDeviceUnits(8);
            labelSearchResultCount.MinimumSize = new(Math.Min(resultTextWidth, availableLabelWidth), 0);
            labelSearchResultCount.Width = Math.Min(
                resultTextWidth,
                availableLabelWidth);
            labelSearchResultCount.MaximumSize = new(availableLabelWidth, int.MaxValue);
            _caseSearchStatusLayout.ColumnStyles[0].SizeType = SizeType.Absolute;
            _caseSearchStatusLayout.ColumnStyles[0].Width = (
                labelSearchResultCount.Width + labelSearchResultCount.Margin.Right);
            var resultHeight = labelSearchResultCount.GetPreferredSize(new(
                labelSearchResultCount.Width,
                int.MaxValue)).Height;
            var textHeight = TextRenderer.MeasureText(
                    "Ag",
                    Font,
                    System.Drawing.Size.Empty,
                    TextFormatFlags.NoPadding)
                .Height;
            labelSearchResultCount.Height = Math.Max(resultHeight, textHeight);
            _caseSearchFooterLayout.PerformLayout();
            foreach (var button in new[] { buttonGoto, buttonClose })
            {
                var preferredHeight = TextRenderer.MeasureText(
                        "Ag",
                        button.Font,
                        System.Drawing.Size.Empty,
                        TextFormatFlags.NoPadding)
                    .Height + button.Padding.Vertical;
                var renderedHeight = Math.Max(LogicalToDeviceUnits(28), preferredHeight);
                if (button.MinimumSize.Height < renderedHeight
                    || button.Height > renderedHeight)
                {
                    button.MinimumSize = new(button.MinimumSize.Width, renderedHeight);
                    button.MaximumSize = new(0, renderedHeight);
                }
                button.Height = renderedHeight;
            }
            var footerContentHeight = Math.Max(
                LogicalToDeviceUnits(28),
                Math.Max(
                    Math.Max(buttonGoto.Height, buttonClose.Height),
                    Math.Max(resultHeight, processingPictureBox.Height)));
            formBottomPanel1.Height = top + footerContentHeight + bottom;
            _caseSearchFooterLayout.PerformLayout();
        }

        private System.ComponentModel.BackgroundWorker scanningBackgroundWorker;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panel1;
        private System.Windows.Forms.PictureBox processingPictureBox;
        private Helper.ExtendedControl.HistoryComboBox searchForComboBox;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonClose;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSearch;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonGoto;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl testCasesGridControl;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView testCasesGridView;
        private DevExpress.XtraGrid.Columns.GridColumn nameGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn pathGridPathColumn;
        private DevExpress.XtraGrid.Columns.GridColumn dateCreatedGridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn userCreatedGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn dateModifiedGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn userModifiedGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelSearchResultCount;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
    }
}
