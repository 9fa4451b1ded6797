/*
 * A dialog that collects the title, environment and copy mode for cloning a test run. A caller
 * calls Initialize with the run, shows the form, and after OK calls ReadValues to get the trimmed
 * title, the environment text and a TestRunCloneMode. On Load the environment list is filled once,
 * rows are hidden based on user and bug-tracker settings, the fields are filled, and the window is
 * sized to fit. The designer-built controls are re-parented into a two-column TablePanel inside a
 * scrollable host, and the minimum size is recomputed when the font, DPI or button sizes change.
 */
using System.ComponentModel;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Main.TestPlansAndRuns.TestRuns;

public class CloneTestRunForm : ExtendedFormBase
{
	/// <summary>
	/// Guards ensureEnvironmentComboBoxFilled so the combo is loaded once per Initialize call.
	/// </summary>
	private bool _envFilled;
	/// <summary>
	/// Source for the environments, plan title and default run name; set by Initialize and read by
	/// the ReadClone hooks.
	/// </summary>
	private TestPlan _testPlan;
	private XtraScrollableControl? _cloneScroll;
	/// <summary>
	/// Set once by ApplyCloneInitialSize; until then UpdateCloneMinimum does nothing.
	/// </summary>
	private bool _cloneInitialSizeApplied;
	/// <summary>
	/// Minimum client size kept in logical units and rescaled by LogicalToDeviceUnits on every use,
	/// so DPI changes keep it correct.
	/// </summary>
	private System.Drawing.Size _cloneLogicalMinimum;

	private IContainer components;
	private DevExpress.Utils.Layout.TablePanel cloneFieldsTablePanel;
	private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
	private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit;
	private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit copyOnlyFailedTestCasesCheckEdit;
	private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit copyAllTestCasesCheckEdit;
	private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
	private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit environmentComboBox;
	private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit testPlanTextBox;
	private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
	private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
	private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl environmentLabel;
	private DevExpress.XtraBars.BarManager barManager;
	private DevExpress.XtraBars.BarDockControl barDockControlTop;
	private DevExpress.XtraBars.BarDockControl barDockControlBottom;
	private DevExpress.XtraBars.BarDockControl barDockControlLeft;
	private DevExpress.XtraBars.BarDockControl barDockControlRight;
	private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
	private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
	private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

	public CloneTestRunForm()
	{
		InitializeComponent();
		InitializeCloneLayout();
	}

	/// <summary>
	/// Must run before the form loads, because the ReadClone hooks read _testPlan. Clearing the
	/// flag and the items makes the next fill reload from the new plan.
	/// </summary>
	public void Initialize(TestRun testRunToClone)
	{
		_testPlan = ReadCloneTestPlan(testRunToClone);
		_envFilled = false;
		environmentComboBox.Properties.Items.Clear();
	}

	/// <summary>
	/// Fills the combo first if Load never ran, so the environment text matches the defaults the
	/// dialog would have shown.
	/// </summary>
	public void ReadValues(out string title, out string environment, out TestRunCloneMode cloneMode)
	{
		ensureEnvironmentComboBoxFilled();
		title = titleTextBox.Text.Trim();
		environment = environmentComboBox.Text.Trim();

		// The checks are tested in order: all cases first, then failed only. Any other state,
		// including none checked, gives the bug-tracker feedback mode.
		cloneMode = copyAllTestCasesCheckEdit.Checked
			? TestRunCloneMode.CopyAllTestCasesAndSteps
			: copyOnlyFailedTestCasesCheckEdit.Checked
				? TestRunCloneMode.CopyOnlyFailedSteps
				: TestRunCloneMode.CopyOnlyTestCasesWithBugTrackerFeedback;
	}

	public override void UpdateUI()
	{
		base.UpdateUI();
		// OK is enabled only with a non-blank title, a non-blank environment and at least one copy
		// option checked.
		buttonOK.Enabled = titleTextBox.Text.Trim().Length > 0
		                   && environmentComboBox.Text.Trim().Length > 0
		                   && (copyAllTestCasesCheckEdit.Checked
		                       || copyOnlyFailedTestCasesCheckEdit.Checked
		                       || copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Checked);
	}

	protected override void InitiallyFillLists()
	{
		base.InitiallyFillLists();

		ensureEnvironmentComboBoxFilled();

		(bool TreeHideEnvironmentIfOnlyOne, bool BugTrackerFeedbackAvailable) options = ReadCloneDisplayOptions();
		// The environment row stays visible unless the user setting hides it and there is at most
		// one environment. For example, the setting on with one item hides it, while two items
		// show it.
		bool useEnv = !options.TreeHideEnvironmentIfOnlyOne || environmentComboBox.Properties.Items.Count > 1;

		environmentLabel.Visible = environmentComboBox.Visible = useEnv;

		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Visible = options.BugTrackerFeedbackAvailable;
		// The feedback option is about to be hidden, so if it was checked the selection moves to
		// "copy all". The three check edits share RadioGroupIndex 1, so the hidden one does not
		// stay selected.
		if (!options.BugTrackerFeedbackAvailable && copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Checked)
		{
			copyAllTestCasesCheckEdit.Checked = true;
		}
		UpdateCloneOptionalRows(useEnv, options.BugTrackerFeedbackAvailable);
	}

	private void ensureEnvironmentComboBoxFilled()
	{
		if (_envFilled)
		{
			return;
		}

		// A null list from the hook is treated as empty, which leaves the combo with no items and
		// OK disabled.
		string[] envs = ReadCloneEnvironments()?.ToArray() ?? [];

		DevExpress.XtraEditors.Controls.ComboBoxItemCollection items = environmentComboBox.Properties.Items;
		items.BeginUpdate();
		try
		{
			items.Clear();

			int defaultIndex = -1;

			foreach (string env in envs)
			{
				// Shows the cleaned-up name, but the default is detected from the raw name.
				int idx = items.Add(TestEnvironment.CleanupName(env));

				if (TestEnvironment.IsDefaultName(env))
				{
					defaultIndex = idx;
				}
			}

			// A single environment is always preselected. Otherwise the default one is selected,
			// or -1 (no selection) if none matched.
			environmentComboBox.SelectedIndex = items.Count == 1
				? 0
				: defaultIndex;

			// Set inside the try, so an exception while filling leaves the flag false and the next
			// call retries.
			_envFilled = true;
		}
		finally
		{
			items.EndUpdate();
		}
	}

	protected override void FillItemToControls()
	{
		base.FillItemToControls();

		testPlanTextBox.Text = ReadClonePlanTitle();
		titleTextBox.Text = ReadCloneDefaultName();
	}

	/// <summary>
	/// The order matters: lists set row visibility, fields get their text, and only then does
	/// ApplyCloneInitialSize measure, because it reads the Visible flags.
	/// </summary>
	private void CloneTestRunForm_Load(object sender, System.EventArgs e)
	{
		if (!DesignModeHelper.IsDesignMode)
		{
			CenterToParent();

			InitiallyFillLists();
			FillItemToControls();
			ApplyCloneInitialSize();

			UpdateUI();
		}
	}

	/// <summary>
	/// buttonOK has DialogResult OK, so the dialog closes after this runs.
	/// </summary>
	private void buttonOK_Click(object sender, System.EventArgs e)
	{
		FillControlsToItem();
	}

	private void titleTextBox_EditValueChanged(object sender, System.EventArgs e)
	{
		UpdateUI();
	}

	private void environmentComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		UpdateUI();
	}

	private void copyAllTestCasesCheckEdit_CheckedChanged(object sender, System.EventArgs e)
	{
		UpdateUI();
	}

	private void copyOnlyFailedTestCasesCheckEdit_CheckedChanged(object sender, System.EventArgs e)
	{
		UpdateUI();
	}

	private void copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit_CheckedChanged(object sender, System.EventArgs e)
	{
		UpdateUI();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Creates the controls from the form's resources. InitializeCloneLayout later moves the
	/// editors out of panelControl1 into the table.
	/// </summary>
	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CloneTestRunForm));
		panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
		copyOnlyFailedTestCasesCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
		copyAllTestCasesCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
		label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
		environmentComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
		testPlanTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
		titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
		label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
		environmentLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
		buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
		buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
		barManager = new DevExpress.XtraBars.BarManager(components);
		barDockControlTop = new DevExpress.XtraBars.BarDockControl();
		barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
		barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
		barDockControlRight = new DevExpress.XtraBars.BarDockControl();
		buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
		buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
		formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
		((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
		panelControl1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)copyOnlyFailedTestCasesCheckEdit.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)copyAllTestCasesCheckEdit.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)environmentComboBox.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)testPlanTextBox.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)titleTextBox.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
		formBottomPanel1.SuspendLayout();
		SuspendLayout();
		//
		// panelControl1
		//
		resources.ApplyResources(panelControl1, "panelControl1");
		panelControl1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panelControl1.Appearance.BackColor");
		panelControl1.Appearance.FontSizeDelta = (int)resources.GetObject("panelControl1.Appearance.FontSizeDelta");
		panelControl1.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("panelControl1.Appearance.FontStyleDelta");
		panelControl1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("panelControl1.Appearance.GradientMode");
		panelControl1.Appearance.Image = (System.Drawing.Image)resources.GetObject("panelControl1.Appearance.Image");
		panelControl1.Appearance.Options.UseBackColor = true;
		panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
		panelControl1.Controls.Add(copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit);
		panelControl1.Controls.Add(copyOnlyFailedTestCasesCheckEdit);
		panelControl1.Controls.Add(copyAllTestCasesCheckEdit);
		panelControl1.Controls.Add(label2);
		panelControl1.Controls.Add(environmentComboBox);
		panelControl1.Controls.Add(testPlanTextBox);
		panelControl1.Controls.Add(titleTextBox);
		panelControl1.Controls.Add(label1);
		panelControl1.Controls.Add(environmentLabel);
		panelControl1.Name = "panelControl1";
		//
		// copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit
		//
		resources.ApplyResources(copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit, "copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Name = "copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit";
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.AccessibleDescription = resources.GetString("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.AccessibleDescription");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.AccessibleName = resources.GetString("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.AccessibleName");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.Font");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.FontSizeDelta");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.FontStyleDelta");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.GradientMode");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.Image");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.Options.UseFont = true;
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.AutoHeight = (bool)resources.GetObject("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.AutoHeight");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.AutoWidth = true;
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Caption = resources.GetString("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Caption");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.DisplayValueChecked = resources.GetString("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.DisplayValueChecked");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.DisplayValueGrayed = resources.GetString("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.DisplayValueGrayed");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.DisplayValueUnchecked");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.GlyphVerticalAlignment = (DevExpress.Utils.VertAlignment)resources.GetObject("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.GlyphVerticalAlignment");
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.RadioGroupIndex = 1;
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.TabStop = false;
		copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.CheckedChanged += new System.EventHandler(copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit_CheckedChanged);
		//
		// copyOnlyFailedTestCasesCheckEdit
		//
		resources.ApplyResources(copyOnlyFailedTestCasesCheckEdit, "copyOnlyFailedTestCasesCheckEdit");
		copyOnlyFailedTestCasesCheckEdit.Name = "copyOnlyFailedTestCasesCheckEdit";
		copyOnlyFailedTestCasesCheckEdit.Properties.AccessibleDescription = resources.GetString("copyOnlyFailedTestCasesCheckEdit.Properties.AccessibleDescription");
		copyOnlyFailedTestCasesCheckEdit.Properties.AccessibleName = resources.GetString("copyOnlyFailedTestCasesCheckEdit.Properties.AccessibleName");
		copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.Font");
		copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.FontSizeDelta");
		copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.FontStyleDelta");
		copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.GradientMode");
		copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.Image");
		copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.Options.UseFont = true;
		copyOnlyFailedTestCasesCheckEdit.Properties.AutoHeight = (bool)resources.GetObject("copyOnlyFailedTestCasesCheckEdit.Properties.AutoHeight");
		copyOnlyFailedTestCasesCheckEdit.Properties.AutoWidth = true;
		copyOnlyFailedTestCasesCheckEdit.Properties.Caption = resources.GetString("copyOnlyFailedTestCasesCheckEdit.Properties.Caption");
		copyOnlyFailedTestCasesCheckEdit.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
		copyOnlyFailedTestCasesCheckEdit.Properties.DisplayValueChecked = resources.GetString("copyOnlyFailedTestCasesCheckEdit.Properties.DisplayValueChecked");
		copyOnlyFailedTestCasesCheckEdit.Properties.DisplayValueGrayed = resources.GetString("copyOnlyFailedTestCasesCheckEdit.Properties.DisplayValueGrayed");
		copyOnlyFailedTestCasesCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("copyOnlyFailedTestCasesCheckEdit.Properties.DisplayValueUnchecked");
		copyOnlyFailedTestCasesCheckEdit.Properties.GlyphVerticalAlignment = (DevExpress.Utils.VertAlignment)resources.GetObject("copyOnlyFailedTestCasesCheckEdit.Properties.GlyphVerticalAlignment");
		copyOnlyFailedTestCasesCheckEdit.Properties.RadioGroupIndex = 1;
		copyOnlyFailedTestCasesCheckEdit.TabStop = false;
		copyOnlyFailedTestCasesCheckEdit.CheckedChanged += new System.EventHandler(copyOnlyFailedTestCasesCheckEdit_CheckedChanged);
		//
		// copyAllTestCasesCheckEdit
		//
		resources.ApplyResources(copyAllTestCasesCheckEdit, "copyAllTestCasesCheckEdit");
		copyAllTestCasesCheckEdit.Name = "copyAllTestCasesCheckEdit";
		copyAllTestCasesCheckEdit.Properties.AccessibleDescription = resources.GetString("copyAllTestCasesCheckEdit.Properties.AccessibleDescription");
		copyAllTestCasesCheckEdit.Properties.AccessibleName = resources.GetString("copyAllTestCasesCheckEdit.Properties.AccessibleName");
		copyAllTestCasesCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("copyAllTestCasesCheckEdit.Properties.Appearance.Font");
		copyAllTestCasesCheckEdit.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("copyAllTestCasesCheckEdit.Properties.Appearance.FontSizeDelta");
		copyAllTestCasesCheckEdit.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("copyAllTestCasesCheckEdit.Properties.Appearance.FontStyleDelta");
		copyAllTestCasesCheckEdit.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("copyAllTestCasesCheckEdit.Properties.Appearance.GradientMode");
		copyAllTestCasesCheckEdit.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("copyAllTestCasesCheckEdit.Properties.Appearance.Image");
		copyAllTestCasesCheckEdit.Properties.Appearance.Options.UseFont = true;
		copyAllTestCasesCheckEdit.Properties.AutoHeight = (bool)resources.GetObject("copyAllTestCasesCheckEdit.Properties.AutoHeight");
		copyAllTestCasesCheckEdit.Properties.AutoWidth = true;
		copyAllTestCasesCheckEdit.Properties.Caption = resources.GetString("copyAllTestCasesCheckEdit.Properties.Caption");
		copyAllTestCasesCheckEdit.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
		copyAllTestCasesCheckEdit.Properties.DisplayValueChecked = resources.GetString("copyAllTestCasesCheckEdit.Properties.DisplayValueChecked");
		copyAllTestCasesCheckEdit.Properties.DisplayValueGrayed = resources.GetString("copyAllTestCasesCheckEdit.Properties.DisplayValueGrayed");
		copyAllTestCasesCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("copyAllTestCasesCheckEdit.Properties.DisplayValueUnchecked");
		copyAllTestCasesCheckEdit.Properties.GlyphVerticalAlignment = (DevExpress.Utils.VertAlignment)resources.GetObject("copyAllTestCasesCheckEdit.Properties.GlyphVerticalAlignment");
		copyAllTestCasesCheckEdit.Properties.RadioGroupIndex = 1;
		copyAllTestCasesCheckEdit.CheckedChanged += new System.EventHandler(copyAllTestCasesCheckEdit_CheckedChanged);
		//
		// label2
		//
		resources.ApplyResources(label2, "label2");
		label2.Appearance.Font = (System.Drawing.Font)resources.GetObject("label2.Appearance.Font");
		label2.Appearance.FontSizeDelta = (int)resources.GetObject("label2.Appearance.FontSizeDelta");
		label2.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("label2.Appearance.FontStyleDelta");
		label2.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label2.Appearance.GradientMode");
		label2.Appearance.Image = (System.Drawing.Image)resources.GetObject("label2.Appearance.Image");
		label2.Appearance.Options.UseFont = true;
		label2.Name = "label2";
		//
		// environmentComboBox
		//
		resources.ApplyResources(environmentComboBox, "environmentComboBox");
		environmentComboBox.Name = "environmentComboBox";
		environmentComboBox.Properties.AccessibleDescription = resources.GetString("environmentComboBox.Properties.AccessibleDescription");
		environmentComboBox.Properties.AccessibleName = resources.GetString("environmentComboBox.Properties.AccessibleName");
		environmentComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("environmentComboBox.Properties.Appearance.Font");
		environmentComboBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("environmentComboBox.Properties.Appearance.FontSizeDelta");
		environmentComboBox.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("environmentComboBox.Properties.Appearance.FontStyleDelta");
		environmentComboBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("environmentComboBox.Properties.Appearance.GradientMode");
		environmentComboBox.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("environmentComboBox.Properties.Appearance.Image");
		environmentComboBox.Properties.Appearance.Options.UseFont = true;
		environmentComboBox.Properties.AutoHeight = (bool)resources.GetObject("environmentComboBox.Properties.AutoHeight");
		environmentComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
		{
			new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("environmentComboBox.Properties.Buttons"))
		});
		environmentComboBox.Properties.DropDownRows = 20;
		environmentComboBox.Properties.NullValuePrompt = resources.GetString("environmentComboBox.Properties.NullValuePrompt");
		environmentComboBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("environmentComboBox.Properties.NullValuePromptShowForEmptyValue");
		environmentComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
		environmentComboBox.SelectedIndexChanged += new System.EventHandler(environmentComboBox_SelectedIndexChanged);
		//
		// testPlanTextBox
		//
		resources.ApplyResources(testPlanTextBox, "testPlanTextBox");
		testPlanTextBox.Bold = false;
		testPlanTextBox.Name = "testPlanTextBox";
		testPlanTextBox.Properties.AccessibleDescription = resources.GetString("testPlanTextBox.Properties.AccessibleDescription");
		testPlanTextBox.Properties.AccessibleName = resources.GetString("testPlanTextBox.Properties.AccessibleName");
		testPlanTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("testPlanTextBox.Properties.Appearance.Font");
		testPlanTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("testPlanTextBox.Properties.Appearance.FontSizeDelta");
		testPlanTextBox.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("testPlanTextBox.Properties.Appearance.FontStyleDelta");
		testPlanTextBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("testPlanTextBox.Properties.Appearance.GradientMode");
		testPlanTextBox.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("testPlanTextBox.Properties.Appearance.Image");
		testPlanTextBox.Properties.Appearance.Options.UseFont = true;
		testPlanTextBox.Properties.AutoHeight = (bool)resources.GetObject("testPlanTextBox.Properties.AutoHeight");
		testPlanTextBox.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("testPlanTextBox.Properties.Mask.AutoComplete");
		testPlanTextBox.Properties.Mask.BeepOnError = (bool)resources.GetObject("testPlanTextBox.Properties.Mask.BeepOnError");
		testPlanTextBox.Properties.Mask.EditMask = resources.GetString("testPlanTextBox.Properties.Mask.EditMask");
		testPlanTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("testPlanTextBox.Properties.Mask.IgnoreMaskBlank");
		testPlanTextBox.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("testPlanTextBox.Properties.Mask.MaskType");
		testPlanTextBox.Properties.Mask.PlaceHolder = (char)resources.GetObject("testPlanTextBox.Properties.Mask.PlaceHolder");
		testPlanTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("testPlanTextBox.Properties.Mask.SaveLiteral");
		testPlanTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("testPlanTextBox.Properties.Mask.ShowPlaceHolders");
		testPlanTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("testPlanTextBox.Properties.Mask.UseMaskAsDisplayFormat");
		testPlanTextBox.Properties.NullValuePrompt = resources.GetString("testPlanTextBox.Properties.NullValuePrompt");
		testPlanTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("testPlanTextBox.Properties.NullValuePromptShowForEmptyValue");
		testPlanTextBox.Properties.ReadOnly = true;
		testPlanTextBox.TabStop = false;
		//
		// titleTextBox
		//
		resources.ApplyResources(titleTextBox, "titleTextBox");
		titleTextBox.Bold = false;
		titleTextBox.Name = "titleTextBox";
		titleTextBox.Properties.AccessibleDescription = resources.GetString("titleTextBox.Properties.AccessibleDescription");
		titleTextBox.Properties.AccessibleName = resources.GetString("titleTextBox.Properties.AccessibleName");
		titleTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("titleTextBox.Properties.Appearance.Font");
		titleTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("titleTextBox.Properties.Appearance.FontSizeDelta");
		titleTextBox.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("titleTextBox.Properties.Appearance.FontStyleDelta");
		titleTextBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("titleTextBox.Properties.Appearance.GradientMode");
		titleTextBox.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("titleTextBox.Properties.Appearance.Image");
		titleTextBox.Properties.Appearance.Options.UseFont = true;
		titleTextBox.Properties.AutoHeight = (bool)resources.GetObject("titleTextBox.Properties.AutoHeight");
		titleTextBox.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("titleTextBox.Properties.Mask.AutoComplete");
		titleTextBox.Properties.Mask.BeepOnError = (bool)resources.GetObject("titleTextBox.Properties.Mask.BeepOnError");
		titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
		titleTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("titleTextBox.Properties.Mask.IgnoreMaskBlank");
		titleTextBox.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("titleTextBox.Properties.Mask.MaskType");
		titleTextBox.Properties.Mask.PlaceHolder = (char)resources.GetObject("titleTextBox.Properties.Mask.PlaceHolder");
		titleTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("titleTextBox.Properties.Mask.SaveLiteral");
		titleTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("titleTextBox.Properties.Mask.ShowPlaceHolders");
		titleTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("titleTextBox.Properties.Mask.UseMaskAsDisplayFormat");
		titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
		titleTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("titleTextBox.Properties.NullValuePromptShowForEmptyValue");
		titleTextBox.EditValueChanged += new System.EventHandler(titleTextBox_EditValueChanged);
		//
		// label1
		//
		resources.ApplyResources(label1, "label1");
		label1.Appearance.Font = (System.Drawing.Font)resources.GetObject("label1.Appearance.Font");
		label1.Appearance.FontSizeDelta = (int)resources.GetObject("label1.Appearance.FontSizeDelta");
		label1.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("label1.Appearance.FontStyleDelta");
		label1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label1.Appearance.GradientMode");
		label1.Appearance.Image = (System.Drawing.Image)resources.GetObject("label1.Appearance.Image");
		label1.Appearance.Options.UseFont = true;
		label1.Name = "label1";
		//
		// environmentLabel
		//
		resources.ApplyResources(environmentLabel, "environmentLabel");
		environmentLabel.Appearance.Font = (System.Drawing.Font)resources.GetObject("environmentLabel.Appearance.Font");
		environmentLabel.Appearance.FontSizeDelta = (int)resources.GetObject("environmentLabel.Appearance.FontSizeDelta");
		environmentLabel.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("environmentLabel.Appearance.FontStyleDelta");
		environmentLabel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("environmentLabel.Appearance.GradientMode");
		environmentLabel.Appearance.Image = (System.Drawing.Image)resources.GetObject("environmentLabel.Appearance.Image");
		environmentLabel.Appearance.Options.UseFont = true;
		environmentLabel.Name = "environmentLabel";
		//
		// buttonCancel
		//
		resources.ApplyResources(buttonCancel, "buttonCancel");
		buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
		buttonCancel.Appearance.FontSizeDelta = (int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta");
		buttonCancel.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta");
		buttonCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode");
		buttonCancel.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonCancel.Appearance.Image");
		buttonCancel.Appearance.Options.UseFont = true;
		buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		buttonCancel.ImageOptions.ImageIndex = (int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
		buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
		buttonCancel.Name = "buttonCancel";
		buttonCancel.WantDrawFocusRectangle = true;
		//
		// buttonOK
		//
		resources.ApplyResources(buttonOK, "buttonOK");
		buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
		buttonOK.Appearance.FontSizeDelta = (int)resources.GetObject("buttonOK.Appearance.FontSizeDelta");
		buttonOK.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonOK.Appearance.FontStyleDelta");
		buttonOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode");
		buttonOK.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonOK.Appearance.Image");
		buttonOK.Appearance.Options.UseFont = true;
		buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		buttonOK.ImageOptions.ImageIndex = (int)resources.GetObject("buttonOK.ImageOptions.ImageIndex");
		buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage");
		buttonOK.Name = "buttonOK";
		buttonOK.WantDrawFocusRectangle = true;
		buttonOK.Click += new System.EventHandler(buttonOK_Click);
		//
		// barManager
		//
		barManager.DockControls.Add(barDockControlTop);
		barManager.DockControls.Add(barDockControlBottom);
		barManager.DockControls.Add(barDockControlLeft);
		barManager.DockControls.Add(barDockControlRight);
		barManager.Form = this;
		barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[]
		{
			buttonMenuImport,
			buttonMenuLink
		});
		barManager.MaxItemId = 2;
		//
		// barDockControlTop
		//
		resources.ApplyResources(barDockControlTop, "barDockControlTop");
		barDockControlTop.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlTop.Appearance.FontSizeDelta");
		barDockControlTop.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlTop.Appearance.FontStyleDelta");
		barDockControlTop.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode");
		barDockControlTop.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlTop.Appearance.Image");
		barDockControlTop.CausesValidation = false;
		barDockControlTop.Manager = barManager;
		//
		// barDockControlBottom
		//
		resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
		barDockControlBottom.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
		barDockControlBottom.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
		barDockControlBottom.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode");
		barDockControlBottom.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlBottom.Appearance.Image");
		barDockControlBottom.CausesValidation = false;
		barDockControlBottom.Manager = barManager;
		//
		// barDockControlLeft
		//
		resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
		barDockControlLeft.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
		barDockControlLeft.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
		barDockControlLeft.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode");
		barDockControlLeft.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlLeft.Appearance.Image");
		barDockControlLeft.CausesValidation = false;
		barDockControlLeft.Manager = barManager;
		//
		// barDockControlRight
		//
		resources.ApplyResources(barDockControlRight, "barDockControlRight");
		barDockControlRight.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
		barDockControlRight.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
		barDockControlRight.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode");
		barDockControlRight.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlRight.Appearance.Image");
		barDockControlRight.CausesValidation = false;
		barDockControlRight.Manager = barManager;
		//
		// buttonMenuImport
		//
		resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
		buttonMenuImport.Id = 0;
		buttonMenuImport.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex");
		buttonMenuImport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuImport.ImageOptions.SvgImage");
		buttonMenuImport.Name = "buttonMenuImport";
		//
		// buttonMenuLink
		//
		resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
		buttonMenuLink.Id = 1;
		buttonMenuLink.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex");
		buttonMenuLink.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuLink.ImageOptions.SvgImage");
		buttonMenuLink.Name = "buttonMenuLink";
		//
		// formBottomPanel1
		//
		resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
		formBottomPanel1.Controls.Add(buttonCancel);
		formBottomPanel1.Controls.Add(buttonOK);
		formBottomPanel1.Name = "formBottomPanel1";
		//
		// CloneTestRunForm
		//
		AcceptButton = buttonOK;
		resources.ApplyResources(this, "$this");
		Appearance.FontSizeDelta = (int)resources.GetObject("CloneTestRunForm.Appearance.FontSizeDelta");
		Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("CloneTestRunForm.Appearance.FontStyleDelta");
		Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("CloneTestRunForm.Appearance.GradientMode");
		Appearance.Image = (System.Drawing.Image)resources.GetObject("CloneTestRunForm.Appearance.Image");
		Appearance.Options.UseFont = true;
		AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		CancelButton = buttonCancel;
		Controls.Add(panelControl1);
		Controls.Add(formBottomPanel1);
		Controls.Add(barDockControlLeft);
		Controls.Add(barDockControlRight);
		Controls.Add(barDockControlBottom);
		Controls.Add(barDockControlTop);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "CloneTestRunForm";
		ShowIcon = false;
		ShowInTaskbar = false;
		Load += new System.EventHandler(CloneTestRunForm_Load);
		((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
		panelControl1.ResumeLayout(false);
		panelControl1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)copyOnlyFailedTestCasesCheckEdit.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)copyAllTestCasesCheckEdit.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)environmentComboBox.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)testPlanTextBox.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)titleTextBox.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)barManager).EndInit();
		formBottomPanel1.ResumeLayout(false);
		ResumeLayout(false);
		PerformLayout();
	}

	private void InitializeCloneFooter()
	{
		// Lays out OK and Cancel in the bottom panel. Text or size changes on either button
		// trigger UpdateCloneMinimum, so the minimum width always fits both buttons.
		DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, useContentSizeInterpolation: true, typeof(CloneTestRunForm));
		buttonOK.TabStop = buttonCancel.TabStop = true;
		foreach (var button in new[] { buttonOK, buttonCancel })
		{
			System.Windows.Forms.Control control = button;
			control.TextChanged += (_, _) => UpdateCloneMinimum();
			control.SizeChanged += (_, _) => UpdateCloneMinimum();
		}
		buttonOK.TabIndex = 0;
		buttonCancel.TabIndex = 1;
	}

	/// <summary>
	/// Builds the field grid. Rows 0–2 hold the plan, title and environment pairs. Rows 3–5 hold
	/// the three copy options, spanning both columns. Column 0 is 81 px fixed and column 1 takes
	/// the rest.
	/// </summary>
	private void InitializeCloneLayout()
	{
		Padding = System.Windows.Forms.Padding.Empty;
		testPlanTextBox.UseContentBasedHeight = titleTextBox.UseContentBasedHeight = true;
		panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
		panelControl1.Padding = System.Windows.Forms.Padding.Empty;

		XtraScrollableControl scrollHost = _cloneScroll = new()
		{
			Name = "cloneRunScroll",
			Dock = System.Windows.Forms.DockStyle.Fill,
			AutoScroll = true
		};
		panelControl1.Controls.Add(scrollHost);

		cloneFieldsTablePanel = new()
		{
			Name = "cloneFieldsTablePanel",
			Dock = System.Windows.Forms.DockStyle.Top,
			Padding = System.Windows.Forms.Padding.Empty,
			AutoSize = true,
			AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink
		};
		DevExpress.Utils.Layout.TablePanel fields = cloneFieldsTablePanel;
		fields.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 81));
		fields.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
		for (int i = 0; i < 6; i++)
		{
			fields.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
		}

		scrollHost.Controls.Add(fields);
		DialogTableLayout.AddCell(fields, label1, 0, 0, new System.Windows.Forms.Padding(0, 3, 6, 6));
		DialogTableLayout.AddCell(fields, testPlanTextBox, 0, 1, new System.Windows.Forms.Padding(0, 0, 0, 6));
		DialogTableLayout.AddCell(fields, label2, 1, 0, new System.Windows.Forms.Padding(0, 3, 6, 6));
		DialogTableLayout.AddCell(fields, titleTextBox, 1, 1, new System.Windows.Forms.Padding(0, 0, 0, 6));
		DialogTableLayout.AddCell(fields, environmentLabel, 2, 0, new System.Windows.Forms.Padding(0, 3, 6, 6));
		DialogTableLayout.AddCell(fields, environmentComboBox, 2, 1, new System.Windows.Forms.Padding(0, 0, 0, 6));
		var choices = new[] { copyAllTestCasesCheckEdit, copyOnlyFailedTestCasesCheckEdit, copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit };
		for (int i = 0; i < choices.Length; i++)
		{
			// The options are indented 78 px under the labels, and only the first gets 9 px of
			// space above it.
			DialogTableLayout.AddCell(fields, choices[i], i + 3, 0, new System.Windows.Forms.Padding(78, i == 0 ? 9 : 0, 0, 3));
			fields.SetColumnSpan(choices[i], 2);
		}
		testPlanTextBox.TabStop = false;
		// The plan box is read-only, so it is dropped from the tab order.
		DialogTableLayout.BindLabelColumn(fields, [label1, label2, environmentLabel], 75, 0.4);

		InitializeCloneFooter();
		// The designer made the form a fixed dialog; here it becomes resizable, with sizing
		// controlled through MinimumSize instead.
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
		MaximumSize = System.Drawing.Size.Empty;
		UpdateCloneLayoutMetrics();
	}

	/// <summary>
	/// Collapses the environment row (2) and the feedback row (5) by switching them to Absolute
	/// height 0. Visible rows go back to AutoSize. The method does nothing before the table exists.
	/// </summary>
	private void UpdateCloneOptionalRows(bool environment, bool feedback)
	{
		if (cloneFieldsTablePanel is null)
		{
			return;
		}

		foreach ((int row, bool visible) in new[] { (2, environment), (5, feedback) })
		{
			cloneFieldsTablePanel.Rows[row].Style = visible ? DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize : DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute;
			cloneFieldsTablePanel.Rows[row].Height = visible ? 1 : 0;
		}
		cloneFieldsTablePanel.PerformLayout();
	}

	private void ApplyCloneInitialSize()
	{
		// Runs once per form instance, so later loads or font changes do not reset a size the user
		// has changed.
		if (_cloneInitialSizeApplied || cloneFieldsTablePanel is null || _cloneScroll is null)
		{
			return;
		}

		_cloneInitialSizeApplied = true;
		// The target height is reduced by 30 if the environment row is hidden and by 25 if the
		// feedback option is hidden. For example, a 255 height with both hidden gives 200.
		int optionalHeight = DialogTableLayout.ResourceClientSize(typeof(CloneTestRunForm), new System.Drawing.Size(468, 255)).Height -
		                      (environmentComboBox.Visible ? 0 : 30) - (copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Visible ? 0 : 25);
		System.Drawing.Size initial = base.LogicalToDeviceUnits(new System.Drawing.Size(DialogTableLayout.ResourceClientSize(typeof(CloneTestRunForm), new System.Drawing.Size(468, 255)).Width, optionalHeight));
		ClientSize = initial;
		cloneFieldsTablePanel.PerformLayout();
		foreach (ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit check in new[] { copyAllTestCasesCheckEdit, copyOnlyFailedTestCasesCheckEdit, copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit })
		{
			// Measures each check edit's height before the second layout pass, so the preferred
			// height below includes it.
			DialogTableLayout.MeasureCheckHeight(check);
		}
		cloneFieldsTablePanel.PerformLayout();
		int contentHeight = cloneFieldsTablePanel.GetPreferredSize(new System.Drawing.Size(System.Math.Max(1, initial.Width - _cloneScroll.Padding.Horizontal), 0)).Height +
		                    _cloneScroll.Padding.Vertical +
		                    formBottomPanel1.GetPreferredSize(new System.Drawing.Size(initial.Width, 0)).Height;
		// The window grows only if the content is more than 6 logical units taller than the
		// target. For example, with a target of 255, content of 258 keeps 255 and content of 270
		// gives 270.
		ClientSize = new System.Drawing.Size(initial.Width, System.Math.Max(initial.Height, contentHeight > initial.Height + base.LogicalToDeviceUnits(6) ? contentHeight : 0));
		_cloneLogicalMinimum = new System.Drawing.Size(DialogTableLayout.ResourceClientSize(typeof(CloneTestRunForm), new System.Drawing.Size(468, 255)).Width, optionalHeight);
		UpdateCloneMinimum();
		CenterToParent();
	}

	/// <summary>
	/// The minimum width is the larger of the logical minimum and both buttons' preferred widths
	/// plus margins and panel padding. The minimum height is the logical minimum's height. The
	/// result is converted from client size to window size.
	/// </summary>
	private void UpdateCloneMinimum()
	{
		if (!_cloneInitialSizeApplied)
		{
			return;
		}

		int width = buttonOK.GetPreferredSize(System.Drawing.Size.Empty).Width + buttonOK.Margin.Horizontal +
		             buttonCancel.GetPreferredSize(System.Drawing.Size.Empty).Width + buttonCancel.Margin.Horizontal +
		             formBottomPanel1.Padding.Horizontal;
		System.Drawing.Size logical = base.LogicalToDeviceUnits(_cloneLogicalMinimum);
		MinimumSize = SizeFromClientSize(new System.Drawing.Size(System.Math.Max(logical.Width, width), logical.Height));
	}

	private void UpdateCloneLayoutMetrics()
	{
		if (cloneFieldsTablePanel is null || _cloneScroll is null)
		{
			return;
		}

		// Gives 12 logical units of padding around the fields and copies the form font to each
		// field control, so text and spacing follow font and DPI changes.
		_cloneScroll.Padding = new System.Windows.Forms.Padding(base.LogicalToDeviceUnits(12));
		foreach (System.Windows.Forms.Control control in cloneFieldsTablePanel.Controls)
		{
			control.Font = Font;
		}
		cloneFieldsTablePanel.PerformLayout();
		UpdateCloneMinimum();
	}

	/// <summary>
	/// Font and DPI changes both rescale padding and fonts and recompute the minimum size.
	/// </summary>
	protected override void OnFontChanged(System.EventArgs e)
	{
		base.OnFontChanged(e);
		UpdateCloneLayoutMetrics();
	}

	protected override void OnDpiChanged(System.Windows.Forms.DpiChangedEventArgs e)
	{
		base.OnDpiChanged(e);
		UpdateCloneLayoutMetrics();
	}

	/// <summary>
	/// This and the following virtual hooks are the form's only sources of plan and host data, so a
	/// subclass can supply values without MainHost.
	/// </summary>
	protected virtual TestPlan ReadCloneTestPlan(TestRun run)
	{
		return run.TestPlan;
	}

	protected virtual System.Collections.Generic.IEnumerable<string> ReadCloneEnvironments()
	{
		// The explicit cast throws if the plan does not implement IAllowedEnvironmentsProvider.
		return ((IAllowedEnvironmentsProvider)_testPlan).AllowedEnvironmentNames;
	}

	protected virtual string ReadClonePlanTitle()
	{
		return _testPlan.TitleIntelligent;
	}

	protected virtual string ReadCloneDefaultName()
	{
		return MainHost.Current.CurrentProject.Settings.GetNewTestRunDefaultName(_testPlan, MainHost.Current.CurrentUser);
	}

	protected virtual (bool TreeHideEnvironmentIfOnlyOne, bool BugTrackerFeedbackAvailable) ReadCloneDisplayOptions()
	{
		MainHost host = MainHost.Current;
		// The "== true" treats a missing user or missing settings as not hiding the environment.
		// Feedback counts as available only when the bug-tracker module and its comment import are
		// both enabled.
		return (host.CurrentUser?.ProjectSettings?.TreeHideEnvironmentIfOnlyOne == true,
			host.BugTrackerModule.IsEnabled && host.BugTrackerModule.EnableImportTestRunCommentsFromBugTracker);
	}
}
