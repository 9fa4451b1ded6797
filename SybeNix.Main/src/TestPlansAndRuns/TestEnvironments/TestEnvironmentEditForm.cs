/*
 * Runs a dialog that edits a test environment's name and description, with a second tab whose
 * property grid is bound only when IncludeEnvironmentInformationPage allows it. Binding happens
 * either in Load or when the TestEnvironment property is set on an already visible form. Binding
 * restores the captured tab pages, fills lists and copies the item into the controls. Three flags
 * (_environmentReady, _loadingEnvironment, _savingEnvironment) drive UpdateUI, refuse closing and
 * make rebinding throw while a bind or save runs. Font and DPI changes rescale the layout, and
 * minimum-size measurement is deferred through BeginInvoke, with at most one request pending.
 */
#nullable enable

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;

using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraTab;
using DevExpress.XtraVerticalGrid;

using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;

using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

namespace SybeNix.Main.TestPlansAndRuns.TestEnvironments
{
    public class TestEnvironmentEditForm : ExtendedFormBase
	{
		TestEnvironment? _testEnvironment = null;
		/// <summary>
		/// Tab pages captured right after InitializeComponent; each bind restores exactly this set,
		/// and Dispose frees any of them left without a parent.
		/// </summary>
		XtraTabPage[] _environmentPages = [];
		/// <summary>
		/// True only after a bind completes without throwing; UpdateUI keeps the tabs and editors
		/// disabled while it is false.
		/// </summary>
		bool _environmentReady = false;
		bool _loadingEnvironment = false;
		bool _savingEnvironment = false;
		MyXtraTabPage xtraTabPage2;
		private IContainer components;
		private MyXtraTabControl xtraTabControl1;
		private MyXtraTabPage xtraTabPage1;
		private DevExpress.Utils.Layout.TablePanel environmentEditorTablePanel;
		private MyTextEdit titleTextBox;
		private MyLabelControl label2;
		private MySimpleButton buttonCancel;
		private MySimpleButton buttonOK;
		private ExtendedPropertyGridControl propertyGrid;
		private BarManager barManager;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private BarButtonItem buttonMenuImport;
		private BarButtonItem buttonMenuLink;
		private MyLabelControl label3;
		private CombinedHtmlOrMarkdownEditorControl descriptionControl;
		private FormBottomPanel formBottomPanel1;
		/// <summary>
		/// Set while a BeginInvoke measurement is pending, so bursts of size and text events
		/// produce a single measurement.
		/// </summary>
		bool _environmentLayoutQueued = false;
		/// <summary>
		/// Set during MeasureEnvironmentLayout so the size events that measuring itself raises do
		/// not queue another pass.
		/// </summary>
		bool _measuringEnvironment = false;

		/// <summary>
		/// The property grid is bound only when IncludeEnvironmentInformationPage returns true.
		/// </summary>
		protected override void InitiallyFillLists()
		{
			base.InitiallyFillLists();
			if (IncludeEnvironmentInformationPage())
				BindEnvironmentInformation();
		}
		protected override void FillControlsToItem()
		{
			base.FillControlsToItem();
			// Guards direct calls; buttonOK_Click already checks the same conditions through
			// buttonOK.Enabled, and it resets DialogResult and rethrows if this throws.
			if (!_environmentReady || !EnvironmentIsWritable() || string.IsNullOrWhiteSpace(titleTextBox.Text))
				throw new InvalidOperationException("Cannot save an unavailable or read-only test environment.");
			string title = titleTextBox.Text;
			// The images folder path lets the editor store inline image references through the
			// folder placeholder; the description is read before either item property is written.
			string description = descriptionControl.GetRawText(
				ReadEnvironmentImagesPath(),
				ImagesFolderPathPlaceHolderUsage.Use,
				OldImagesDeletion.CanDelete);
			TestEnvironment.DescriptionRaw = description;
			TestEnvironment.Name = title;
        }
		protected override void FillItemToControls()
		{
			base.FillItemToControls();
			// All item values are read first; the title is set last, and its TextChanged handler
			// reruns UpdateUI.
			string name = TestEnvironment.Name;
			string descriptionRaw = TestEnvironment.DescriptionRaw;
			string relative = ReadEnvironmentImagesPath();
			string url = ReadEnvironmentImagesUrl();
			descriptionControl.SetRawText(
				descriptionRaw,
				relative,
				url,
				ImagesFolderPathPlaceHolderUsage.Use,
				OldImagesDeletion.CanDelete);
			titleTextBox.Text = name;
		}

		/// <summary>
		/// The ready flag is cleared and loading is set before any work, so UpdateUI disables every
		/// control during the bind. If a step throws, ready stays false and the editor stays
		/// disabled. The finally block still clears loading so the form can close.
		/// UpdateEnvironmentMetrics after the finally block runs only when the bind succeeds.
		/// </summary>
		private void BindEnvironmentEditor()
        {
			_environmentReady = false;
			_loadingEnvironment = true;
			UpdateUI();
			try
            {
				// Clearing and re-adding from the captured array means a repeated bind starts
				// again from the full set of pages.
				xtraTabControl1.TabPages.Clear();
				xtraTabControl1.TabPages.AddRange(_environmentPages);
				InitiallyFillLists();
				FillItemToControls();
				_environmentReady = true;
			}
			finally
            {
				_loadingEnvironment = false;
				UpdateUI();
			}
			UpdateEnvironmentMetrics();
		}
		private void testEnvironmentEditForm_Load(object sender, EventArgs e)
        {
			// The resource client size falls back to 434 by 428 logical units and is scaled to
			// device pixels before the saved window state is restored over it.
			ClientSize = LogicalToDeviceUnits(DialogTableLayout.ResourceClientSize(
				typeof(TestEnvironmentEditForm), new Size(434, 428)));
			WinFormsPersistanceHelper.RestoreState(this);
			CenterToParent();
			// When the property was not set before Load, the setter performs the bind later.
			if (TestEnvironment != null)
				BindEnvironmentEditor();
			UpdateEnvironmentMetrics();
		}

		private void testEnvironmentEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
			// Closing mid-bind or mid-save would leave the item half written, so the close is
			// cancelled and no window state is saved.
			if (_loadingEnvironment || _savingEnvironment)
            {
				e.Cancel = true;
				return;
			}
			WinFormsPersistanceHelper.SaveState(this);
		}
        private void TestEnvironmentEditForm_Shown(object sender, EventArgs e)
        {
			UpdateEnvironmentMetrics();
			if (titleTextBox.CanFocus)
				titleTextBox.Focus();
        }

		/// <summary>
		/// Pages still in the tab control are disposed with it; only pages removed from it need
		/// disposing here.
		/// </summary>
		void DisposeDetachedEnvironmentPages()
		{
			if (_environmentPages is null)
				return;
			foreach (XtraTabPage page in _environmentPages)
				if (page.Parent is null && !page.IsDisposed)
					page.Dispose();
		}
        public TestEnvironmentEditForm()
        {
			InitializeComponent();
			// Captured before InitializeEnvironmentLayout and before any bind, so the array holds
			// both designer pages.
			_environmentPages = [.. xtraTabControl1.TabPages.Cast<XtraTabPage>()];
			InitializeEnvironmentLayout();
			UpdateUI();
		}

		/// <summary>
		/// Must be assigned before any bind, save or permission check; until then the getter
		/// returns null despite the non-nullable type.
		/// </summary>
		public TestEnvironment TestEnvironment
		{
			get { return _testEnvironment!; }
			set
			{
				ArgumentNullException.ThrowIfNull(value);
				if (_loadingEnvironment || _savingEnvironment)
					throw new InvalidOperationException(
						"Cannot rebind a test environment during an active operation.");
				_testEnvironment = value;
				_environmentReady = false;
				try
				{
					// Binds immediately only on a shown form with a handle; otherwise the Load
					// handler binds.
					if (IsHandleCreated && Visible)
						BindEnvironmentEditor();
				}
				finally
				{
					UpdateUI();
				}
			}
		}

		/// <summary>
		/// Editing is allowed only if both the base check and the role permission grant it.
		/// </summary>
		bool EnvironmentIsWritable()
		{
			return ControlsAreWritable(TestEnvironment)
				&& ReadEnvironmentRolePermission();
		}

		public override void UpdateUI()
		{
			base.UpdateUI();
			// UpdateUI can run before InitializeComponent has created the controls, in which case
			// buttonOK is still null.
			if (buttonOK is null)
				return;
			// Example: if a bind has finished on a writable item with title "  ", ready and
			// editable are true but OK stays disabled. During a save, ready is false, so the tabs,
			// editors, OK and Cancel are all disabled.
			bool ready = _environmentReady && !_loadingEnvironment && !_savingEnvironment;
			bool editable = ready && EnvironmentIsWritable();
			xtraTabControl1.Enabled = ready;
			titleTextBox.Enabled = descriptionControl.Enabled = editable;
			buttonOK.Enabled = editable && !string.IsNullOrWhiteSpace(titleTextBox.Text);
			buttonCancel.Enabled = !_loadingEnvironment && !_savingEnvironment;
		}

		/// <summary>
		/// buttonOK carries DialogResult.OK, so a click would close the dialog. Setting None keeps
		/// it open when the conditions re-checked here fail.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			UpdateUI();
			if (!buttonOK.Enabled)
			{
				DialogResult = DialogResult.None;
				return;
			}
			// Blocks FormClosing and rebinding for the duration of FillControlsToItem.
			_savingEnvironment = true;
			UpdateUI();
			try
			{
				FillControlsToItem();
			}
			catch
			{
				// Keeps the dialog open when saving fails and lets the exception propagate.
				DialogResult = DialogResult.None;
				throw;
			}
			finally
			{
				_savingEnvironment = false;
				UpdateUI();
			}
			// Set once saving has ended: Mono closes a modal form as soon as its DialogResult is set, and
			// FormClosing refuses while a save runs.
			DialogResult = DialogResult.OK;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detached pages are disposed before the designer components and the base form.
				DisposeDetachedEnvironmentPages();
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestEnvironmentEditForm));
			titleTextBox = new MyTextEdit();
			label2 = new MyLabelControl();
			buttonCancel = new MySimpleButton();
			buttonOK = new MySimpleButton();
			xtraTabControl1 = new MyXtraTabControl();
			xtraTabPage1 = new MyXtraTabPage();
			descriptionControl = (CombinedHtmlOrMarkdownEditorControl)(object)CreateEnvironmentDescription();
			label3 = new MyLabelControl();
			xtraTabPage2 = new MyXtraTabPage();
			propertyGrid = new ExtendedPropertyGridControl();
			barManager = new BarManager(components);
			barDockControlTop = new BarDockControl();
			barDockControlBottom = new BarDockControl();
			barDockControlLeft = new BarDockControl();
			barDockControlRight = new BarDockControl();
			buttonMenuImport = new BarButtonItem();
			buttonMenuLink = new BarButtonItem();
			formBottomPanel1 = new FormBottomPanel();
			((System.ComponentModel.ISupportInitialize)(titleTextBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(xtraTabControl1)).BeginInit();
			xtraTabControl1.SuspendLayout();
			xtraTabPage1.SuspendLayout();
			xtraTabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(barManager)).BeginInit();
			formBottomPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// titleTextBox
			// 
			titleTextBox.Bold = false;
			resources.ApplyResources(titleTextBox, "titleTextBox");
			titleTextBox.Name = "titleTextBox";
			titleTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleTextBox.Properties.Appearance.Font")));
			titleTextBox.Properties.Appearance.Options.UseFont = true;
			titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
			titleTextBox.Properties.ReadOnly = false;
			titleTextBox.TabStop = true;
			// 
			// label2
			// 
			label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
			label2.Appearance.Options.UseFont = true;
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// buttonCancel
			// 
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
			buttonCancel.Appearance.Options.UseFont = true;
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.WantDrawFocusRectangle = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(buttonOK, "buttonOK");
			buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
			buttonOK.Appearance.Options.UseFont = true;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Name = "buttonOK";
			buttonOK.Click += buttonOK_Click;
			buttonOK.WantDrawFocusRectangle = true;
			// 
			// xtraTabControl1
			// 
			xtraTabControl1.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Font")));
			xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
			resources.ApplyResources(xtraTabControl1, "xtraTabControl1");
			xtraTabControl1.Name = "xtraTabControl1";
			xtraTabControl1.SelectedTabPage = xtraTabPage1;
			xtraTabControl1.TabPages.AddRange(new XtraTabPage[] { xtraTabPage1, xtraTabPage2 });
			// 
			// xtraTabPage1
			// 
			xtraTabPage1.Controls.Add(descriptionControl);
			xtraTabPage1.Controls.Add(label3);
			xtraTabPage1.Controls.Add(titleTextBox);
			xtraTabPage1.Controls.Add(label2);
			xtraTabPage1.Name = "xtraTabPage1";
			resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
			// 
			// descriptionControl
			// 
			descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
			resources.ApplyResources(descriptionControl, "descriptionControl");
			descriptionControl.Name = "descriptionControl";
			// 
			// label3
			// 
			label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
			label3.Appearance.Options.UseFont = true;
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// xtraTabPage2
			// 
			xtraTabPage2.Controls.Add(propertyGrid);
			xtraTabPage2.Name = "xtraTabPage2";
			resources.ApplyResources(xtraTabPage2, "xtraTabPage2");
			// 
			// propertyGrid
			// 
			propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
			propertyGrid.Appearance.Options.UseFont = true;
			resources.ApplyResources(propertyGrid, "propertyGrid");
			propertyGrid.Name = "propertyGrid";
			propertyGrid.ShowCategories = true;
			// 
			// barManager
			// 
			barManager.DockControls.Add(barDockControlTop);
			barManager.DockControls.Add(barDockControlBottom);
			barManager.DockControls.Add(barDockControlLeft);
			barManager.DockControls.Add(barDockControlRight);
			barManager.Form = this;
			barManager.Items.AddRange(new BarItem[] { buttonMenuImport, buttonMenuLink });
			barManager.MaxItemId = 2;
			// 
			// barDockControlTop
			// 
			resources.ApplyResources(barDockControlTop, "barDockControlTop");
			barDockControlTop.CausesValidation = false;
			barDockControlTop.Manager = barManager;
			// 
			// barDockControlBottom
			// 
			resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
			barDockControlBottom.CausesValidation = false;
			barDockControlBottom.Manager = barManager;
			// 
			// barDockControlLeft
			// 
			resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
			barDockControlLeft.CausesValidation = false;
			barDockControlLeft.Manager = barManager;
			// 
			// barDockControlRight
			// 
			resources.ApplyResources(barDockControlRight, "barDockControlRight");
			barDockControlRight.CausesValidation = false;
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
			// formBottomPanel1
			// 
			formBottomPanel1.Controls.Add(buttonCancel);
			formBottomPanel1.Controls.Add(buttonOK);
			resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
			formBottomPanel1.Name = "formBottomPanel1";
			// 
			// TestEnvironmentEditForm
			// 
			AcceptButton = buttonOK;
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = buttonCancel;
			resources.ApplyResources(this, "$this");
			Controls.Add(xtraTabControl1);
			Controls.Add(formBottomPanel1);
			Controls.Add(barDockControlLeft);
			Controls.Add(barDockControlRight);
			Controls.Add(barDockControlBottom);
			Controls.Add(barDockControlTop);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "TestEnvironmentEditForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosing += testEnvironmentEditForm_FormClosing;
			Load += testEnvironmentEditForm_Load;
			Shown += TestEnvironmentEditForm_Shown;
			((System.ComponentModel.ISupportInitialize)(titleTextBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(xtraTabControl1)).EndInit();
			xtraTabControl1.ResumeLayout(false);
			xtraTabPage1.ResumeLayout(false);
			xtraTabPage1.PerformLayout();
			xtraTabPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(barManager)).EndInit();
			formBottomPanel1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

        /// <summary>
        /// Replaces the designer's positions with a one-column TablePanel of four rows. The title
        /// label, title box and description label rows size to content, and the description row
        /// takes the remaining height. Text and size changes on the buttons, labels and form queue
        /// a deferred re-measure.
        /// </summary>
        void InitializeEnvironmentLayout()
        {
			Padding = Padding.Empty;
			xtraTabControl1.Dock = DockStyle.Fill;
			xtraTabControl1.TabIndex = 0;
			foreach (XtraTabPage page in xtraTabControl1.TabPages)
				page.Padding = Padding.Empty;
			environmentEditorTablePanel = new DevExpress.Utils.Layout.TablePanel
			{
				Name = "environmentEditorTablePanel",
				Dock = DockStyle.Fill,
				Padding = new Padding(16),
				Margin = Padding.Empty
			};
			environmentEditorTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
			environmentEditorTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
			environmentEditorTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
			environmentEditorTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
			environmentEditorTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
			xtraTabPage1.Controls.Add(environmentEditorTablePanel);
			DialogTableLayout.AddCell(environmentEditorTablePanel, label2, 0, 0, Padding.Empty);
			DialogTableLayout.AddCell(environmentEditorTablePanel, titleTextBox, 1, 0, Padding.Empty);
			DialogTableLayout.AddCell(environmentEditorTablePanel, label3, 2, 0, Padding.Empty);
			DialogTableLayout.AddCell(environmentEditorTablePanel, descriptionControl, 3, 0, Padding.Empty);
			titleTextBox.UseContentBasedHeight = true;
			titleTextBox.Properties.AutoHeight = true;
			propertyGrid.Dock = DockStyle.Fill;
			propertyGrid.MinimumSize = propertyGrid.MaximumSize = Size.Empty;
			DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel,
				true, typeof(TestEnvironmentEditForm));
			foreach (MySimpleButton button in new[] { buttonOK, buttonCancel })
			{
				Control control = button;
				control.AutoSize = true;
				control.TextChanged += (_, _) => QueueEnvironmentLayout();
				control.SizeChanged += (_, _) => QueueEnvironmentLayout();
			}
			foreach (MyLabelControl label in new[] { label2, label3 })
			{
				Control control = label;
				control.TextChanged += (_, _) => QueueEnvironmentLayout();
				control.SizeChanged += (_, _) => QueueEnvironmentLayout();
			}
			// Each title edit reruns UpdateUI, so OK follows whether the title is blank.
			titleTextBox.TextChanged += (_, _) => UpdateUI();
			SizeChanged += (_, _) => QueueEnvironmentLayout();
			// Fonts and logical-unit paddings must be recomputed whenever the font or DPI changes.
			FontChanged += (_, _) => UpdateEnvironmentMetrics();
			DpiChanged += (_, _) => UpdateEnvironmentMetrics();
			FormBorderStyle = FormBorderStyle.Sizable;
			UpdateEnvironmentMetrics();
		}

        /// <summary>
        /// Applies the form font to every control and its DevExpress appearance, then converts the
        /// logical spacings to device pixels. For example, at 144 DPI the panel padding of 16
        /// becomes 24 and the footer padding of 12 becomes 18. It ends by queueing a measurement.
        /// </summary>
        void UpdateEnvironmentMetrics()
        {
			// Returns when called before InitializeEnvironmentLayout has created the panel.
			if (environmentEditorTablePanel is null)
				return;
			foreach (MyLabelControl label in new[] { label2, label3 })
			{
				label.Font = Font;
				label.Appearance.Font = Font;
				label.Appearance.Options.UseFont = true;
			}
			titleTextBox.Font = Font;
			titleTextBox.Properties.Appearance.Font = Font;
			titleTextBox.Properties.Appearance.Options.UseFont = true;
			foreach (Control control in new Control[] { descriptionControl, propertyGrid, xtraTabControl1 })
				control.Font = Font;
			xtraTabControl1.AppearancePage.Header.Font = Font;
			xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
			environmentEditorTablePanel.Padding = new Padding(LogicalToDeviceUnits(16));
			titleTextBox.Margin = new Padding(0, LogicalToDeviceUnits(1), 1, LogicalToDeviceUnits(11));
			label2.Margin = label3.Margin = Padding.Empty;
			descriptionControl.Margin = new Padding(0, 0, 1, 0);
			formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(12));
			foreach (MySimpleButton button in new[] { buttonOK, buttonCancel })
			{
				button.Font = Font;
				button.Appearance.Font = Font;
				button.Appearance.Options.UseFont = true;
				button.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
				button.MaximumSize = Size.Empty;
				button.MinimumSize = LogicalToDeviceUnits(
					DialogTableLayout.ResourceButtonSize(typeof(TestEnvironmentEditForm), button));
			}
			formBottomPanel1.NormalizeFooterLayout();
			QueueEnvironmentLayout();
		}

		void QueueEnvironmentLayout()
        {
			// BeginInvoke needs a window handle, so requests made before the handle exists or
			// during disposal are dropped.
			if (_environmentLayoutQueued || _measuringEnvironment || !IsHandleCreated
				|| IsDisposed || Disposing || environmentEditorTablePanel is null)
				return;
			_environmentLayoutQueued = true;
			BeginInvoke(() =>
            {
				// Cleared first so that later events can queue again; requests raised during the
				// measurement itself are ignored through _measuringEnvironment.
				_environmentLayoutQueued = false;
				if (IsDisposed || Disposing || !Visible) return;
				_measuringEnvironment = true;
				try { MeasureEnvironmentLayout(); }
				finally { _measuringEnvironment = false; }
			});
		}

		/// <summary>
		/// Sets MinimumSize from the larger of the resource client size and the content height.
		/// Example at 96 DPI with the 434 by 428 fallback: padding 32 gives a text width of 434 -
		/// 32 - 4 = 398. The content height is 32 plus the two label heights, the title box with
		/// its margin and 200 reserved for the description. At least 37 is added for the tab strip,
		/// plus the footer height.
		/// </summary>
		void MeasureEnvironmentLayout()
        {
			Size footer = new(
				buttonOK.GetPreferredSize(Size.Empty).Width + buttonOK.Margin.Horizontal
				+ buttonCancel.GetPreferredSize(Size.Empty).Width + buttonCancel.Margin.Horizontal
				+ formBottomPanel1.Padding.Horizontal,
				formBottomPanel1.GetPreferredSize(Size.Empty).Height);
			Size client = LogicalToDeviceUnits(DialogTableLayout.ResourceClientSize(
				typeof(TestEnvironmentEditForm), new Size(434, 428)));
			var padding = environmentEditorTablePanel.Padding;
			int textWidth = Math.Max(1, client.Width - padding.Horizontal - LogicalToDeviceUnits(4));
			int contentHeight = padding.Vertical
				+ label2.GetPreferredSize(new Size(textWidth, 0)).Height
				+ titleTextBox.GetPreferredSize(Size.Empty).Height + titleTextBox.Margin.Vertical
				+ label3.GetPreferredSize(new Size(textWidth, 0)).Height
				+ LogicalToDeviceUnits(200);
			int tabHeight = Math.Max(LogicalToDeviceUnits(37),
				xtraTabControl1.Height - xtraTabControl1.DisplayRectangle.Height);
			Size minimum = new(Math.Max(client.Width, footer.Width),
				Math.Max(client.Height, contentHeight + tabHeight + footer.Height));
			MinimumSize = SizeFromClientSize(minimum);
			environmentEditorTablePanel.PerformLayout();
        }

		/// <summary>
		/// InitializeComponent casts the result to CombinedHtmlOrMarkdownEditorControl, so an
		/// override must return that type or a subclass, or construction throws
		/// InvalidCastException.
		/// </summary>
		protected virtual Control CreateEnvironmentDescription()
		{
			return new CombinedHtmlOrMarkdownEditorControl();
		}

		/// <summary>
		/// A new controller is built from the current project and user on each call, and UpdateUI
		/// calls this through EnvironmentIsWritable every time it runs after a bind.
		/// </summary>
		protected virtual bool ReadEnvironmentRolePermission()
		{
			var controller = new TestEnvironmentUserActionsController(
				MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);
			return controller.CanEditTestEnvironment(TestEnvironment);
		}

		protected virtual string ReadEnvironmentImagesPath()
		{
			return TestEnvironment.HtmlEditorInlineImagesFolderPath.FullName;
		}

		protected virtual string ReadEnvironmentImagesUrl()
		{
			return MainHost.Current.DesktopResources.GetImagesUrl(TestEnvironment);
		}

		/// <summary>
		/// The result decides whether InitiallyFillLists binds the property grid.
		/// </summary>
		protected virtual bool IncludeEnvironmentInformationPage()
		{
			return CheckHideInformationTabPage(xtraTabPage2);
		}

		protected virtual void BindEnvironmentInformation()
		{
			BindInformationsToPropertyGrid(TestEnvironment, propertyGrid);
		}
	}
}
