/*
 * A dialog that collects what is needed to create, and optionally start, a test run for an empty
 * run object: the plan title shown read-only, the run name, the test environment, and, when the
 * plan calls for it, a selection of planned test case variants. The constructor builds the
 * designer controls and then rearranges them in code into a scrollable field table plus a footer
 * with the "only create" check box and the OK and Cancel buttons. Assigning TestRun reads the plan
 * through the virtual Read hooks, and either the Load handler or, once the handle exists, the
 * setter itself fills the lists and controls and refreshes the UI. OK writes the name and
 * environment back into the run through FillControlsToItem. Spacing, the pinned variant area
 * height and the form minimum are recomputed in device units whenever font, DPI, layout or footer
 * width change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using ExtendedControlsLibrary;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel.Design;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;

namespace SybeNix.Main.TestPlansAndRuns.TestRuns
{

   /// <summary>
   /// TestRun must be assigned before the form is shown, because Load calls InitiallyFillLists,
   /// which reads TestRun.IsEmpty and the plan derived from it. The caller then reads
   /// WantStartTestRun and SelectedVariantValues after an OK result.
   /// </summary>
   public class QueryTestRunStartParametersForm : ExtendedFormBase
   {
      /// <summary>
      /// True once the environment combo has been filled for the current plan. The TestRun setter
      /// resets it so a new plan gets a new list.
      /// </summary>
      bool _envFilled = false;
      /// <summary>
      /// Backing field for TestRun; FillControlsToItem writes the chosen name and environment into
      /// this object.
      /// </summary>
      TestRun _testRun;
      /// <summary>
      /// Plan read from the run by ReadStartPlan; every Read hook works on this value, so it must
      /// be set before any of them runs.
      /// </summary>
      TestPlan _startPlan;

      /// <summary>
      /// Fills the combo at most once per plan. Example: three environments where only the second
      /// is flagged by IsDefaultName give SelectedIndex 1; a single environment gives 0 whether
      /// flagged or not.
      /// </summary>
      void ensureEnvironmentComboBoxFilled()
      {
         if (_envFilled)
            return;

         // A null list is treated as empty, which leaves the combo empty and OK disabled.
         var envs = ReadStartEnvironments()?.ToArray() ?? Array.Empty<string>();

         // BeginUpdate and EndUpdate batch the item changes so the combo is redrawn once, and the
         // finally block keeps them paired even on failure.
         environmentComboBox.Properties.Items.BeginUpdate();
         try
         {
            environmentComboBox.Properties.Items.Clear();
            int defaultIndex = -1;
            foreach (var e in envs)
            {
               // The combo shows the cleaned name, while the default test below still uses the raw
               // name; Add returns the position of the item just added.
               int index = environmentComboBox.Properties.Items.Add(TestEnvironment.CleanupName(e));
               if (TestEnvironment.IsDefaultName(e))
                  defaultIndex = index;
            }

            // A single environment is always preselected. Otherwise the last entry marked as
            // default is chosen, or none (-1) when no entry is marked.
            environmentComboBox.SelectedIndex = (envs.Length == 1 ? 0 : defaultIndex);
            // Set inside the try block, so if filling throws, the flag stays false and the next
            // call fills again.
            _envFilled = true;
         }
         finally
         {
            environmentComboBox.Properties.Items.EndUpdate();
         }
      }

      /// <summary>
      /// Shows the plan title and proposes the default run name. Because it runs again when TestRun
      /// is reassigned after the handle exists, any name already typed is replaced.
      /// </summary>
      protected override void FillItemToControls()
      {
         base.FillItemToControls();
         this.testPlanTextBox.Text = ReadStartPlanTitle();
         this.titleTextBox.Text = ReadStartDefaultName();
      }

      /// <summary>
      /// Name and environment are trimmed, so surrounding blanks never reach the run; the
      /// environment goes through the overridable WriteStartEnvironment hook.
      /// </summary>
      protected override void FillControlsToItem()
      {
         base.FillControlsToItem();
         this.TestRun.Name = this.titleTextBox.Text.Trim();
         WriteStartEnvironment(this.environmentComboBox.Text.Trim());
      }

      /// <summary>
      /// Uses a fresh variant control; derived types pass their own through the protected
      /// constructor.
      /// </summary>
      public QueryTestRunStartParametersForm() : this(new PlannedTestCaseVariantsSequenceControl())
      {
      }

      /// <summary>
      /// Decided in InitiallyFillLists; read by SelectedVariantValues, UpdateUI, the layout code
      /// and the queued height update, so it must stay in step with the visibility of the variant
      /// rows.
      /// </summary>
      bool _showVariants = true;

      protected QueryTestRunStartParametersForm(PlannedTestCaseVariantsSequenceControl sequence)
      {
         // Must be assigned before InitializeComponent, which only creates a sequence control when
         // this field is still null, so an injected control is kept and gets the designer setup.
         variantSequenceControl = sequence;
         InitializeComponent();
         // Setting Font here raises OnFontChanged, which returns early because the layout table
         // does not exist yet.
         this.Font = System.Windows.Forms.Control.DefaultFont;
         // Runs after InitializeComponent because it moves the designer-created controls into the
         // table layout built in code.
         InitializeStartLayout();
      }


      #region Properties


      /// <summary>
      /// Hidden from the designer and from serialization, since it holds a runtime business object.
      /// </summary>
      [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public TestRun TestRun
      {
         get => _testRun;
         set
         {
            // The run is stored first because InitiallyFillLists and FillItemToControls read it
            // through the property.
            _testRun = value;
            // A new run means a new plan, so the environment list must be refilled. The combo is
            // re-enabled here, which undoes a lock from the TestEnvironment setter; set
            // TestEnvironment after TestRun.
            _startPlan = ReadStartPlan(value);
            variantSequenceControl.TestPlan = _startPlan;
            _envFilled = false;
            environmentComboBox.Enabled = true;
            // Before the handle exists, the Load handler does this filling instead.
            if (this.IsHandleCreated)
            {
               // Same order as in Load: lists before controls, so the name is proposed for the
               // plan just read.
               InitiallyFillLists();
               FillItemToControls();
               if (_showVariants)
                  this.variantSequenceControl.InitiallyFillLists();
               UpdateUI();
            }
         }
      }

      /// <summary>
      /// True unless the user checked "only create", in which case the caller creates the run
      /// without starting it.
      /// </summary>
      public bool WantStartTestRun => !onlyCreateTestRunCheckEdit.Checked;

      [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public PlannedTestCaseVariantValueCollectionCollection SelectedVariantValues => (DesignMode || !_showVariants) ? null : variantSequenceControl.SelectedVariantValues;

      public TestEnvironment TestEnvironment
      {
         // Fills the combo first so there is something to match. The match is case-insensitive
         // against the cleaned display names. If nothing matches, the combo stays disabled with
         // its earlier selection and only a warning is logged.
         set
         {
            // value.Name is read below, so a null value throws before any selection is made.
            ensureEnvironmentComboBoxFilled();
            environmentComboBox.Enabled = false;
            foreach (string s in environmentComboBox.Properties.Items)
            {
               // Returns on the first match, so with duplicate names only the first is selected.
               if (ZetaShortPaths.ZspExtensions.EqualsNoCase(value.Name, s))
               {
                  this.environmentComboBox.SelectedItem = s;
                  return;
               }
            }
            LogCentral.Current.Warn("Test environment to set '{0}' not found in UI combo box.", value);
         }
      }

      #endregion

      #region Overrides

      /// <summary>
      /// Called from every change handler, so the OK state always reflects the current name,
      /// environment, check box and variant selection.
      /// </summary>
      public override void UpdateUI()
      {
         base.UpdateUI();

         // OK needs a non-blank name and environment, and, when variants are shown, at least one
         // selected variant.
         buttonOK.Enabled = titleTextBox.Text.Trim().Length > 0 && this.environmentComboBox.Text.Trim().Length > 0;

         // The caption follows the check box: the create text when only creating, the start text
         // otherwise.
         buttonOK.Text = this.onlyCreateTestRunCheckEdit.Checked ? Resources.ButtonCreate : Resources.ButtonStart;

         // The variant check runs only when the name and environment already allow OK.
         if (buttonOK.Enabled && _showVariants)
            buttonOK.Enabled = this.variantSequenceControl.HasSelectedItems;
      }

      #endregion

      /// <summary>
      /// Does nothing in design mode, so the designer never needs a TestRun.
      /// </summary>
      private void queryTestRunStartParametersForm_Load(object sender, EventArgs e)
      {
         if (DesignModeHelper.IsDesignMode == false)
         {
            // Cleared so the restored window size is not clamped by the designer minimum;
            // UpdateStartMinimum sets the real minimum later.
            MinimumSize = Size.Empty;
            var designerClient = ClientSize;
            // May replace the client size with a persisted one; the comparison below detects that.
            RestoreStartState();
            // A saved size is detected only by a difference from the designer size. A saved size
            // equal to the designer size counts as not saved.
            bool savedSize = ClientSize != designerClient;
            var restoredClient = ClientSize;
            // Centers with the restored size; ApplyStartInitialSize centers again only when it
            // computes a new size.
            base.CenterToParent();
            InitiallyFillLists();
            FillItemToControls();
            // Must come after InitiallyFillLists, because the size depends on _showVariants and
            // the environment row's visibility decided there.
            ApplyStartInitialSize(savedSize, restoredClient);
            UpdateUI();
         }
      }

      /// <summary>
      /// Runs on every close, OK or Cancel, so the check box state is kept either way.
      /// </summary>
      private void queryTestRunStartParametersForm_FormClosing(object sender, FormClosingEventArgs e)
      {
         // Restored in InitiallyFillLists under the same key, with the current state as the
         // default.
         PersistanceHelper.SaveValue("onlyCreateTestRunCheckEdit.Checked", this.onlyCreateTestRunCheckEdit.Checked);
         // Saves the window state that RestoreStartState reads back on the next Load.
         PersistStartState();
      }

      /// <summary>
      /// The buttonOK DialogResult is OK, so no explicit close is needed here.
      /// </summary>
      private void buttonOK_Click(object sender, EventArgs e)
      {
         // Writes the name and environment into the run; the button's DialogResult then closes the
         // form with OK.
         FillControlsToItem();
      }

      #region Events von Child-Controls
      /// <summary>
      /// Also wired to testPlanTextBox.TextChanged, so a changed plan title refreshes the OK state
      /// as well.
      /// </summary>
      private void titleTextBox_TextChanged(object sender, EventArgs e)
      {
         UpdateUI();
      }

      private void environmentComboBox_SelectedIndexChanged(object sender, EventArgs e)
      {
         UpdateUI();
      }


      /// <summary>
      /// Wired to EditValueChanged in InitializeComponent, so a value change without an index
      /// change still refreshes OK.
      /// </summary>
      private void environmentComboBox_TextChanged(object sender, EventArgs e)
      {
         UpdateUI();
      }

      private void variantSequenceControl_CheckChanged(object sender, EventArgs e)
      {
         UpdateUI();
      }
      #endregion


      #region Initialisierung

      /// <summary>
      /// Called from Load and from the TestRun setter; it restores the check box, validates run and
      /// plan, fills the environments and decides which optional rows are visible.
      /// </summary>
      protected override void InitiallyFillLists()
      {
         base.InitiallyFillLists();
         // The current check state is the fallback when nothing has been saved under this key.
         this.onlyCreateTestRunCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("onlyCreateTestRunCheckEdit.Checked", this.onlyCreateTestRunCheckEdit.Checked));

         // Only an empty run with an existing plan can be started here; anything else throws,
         // which aborts Load or the TestRun setter.
         if (!this.TestRun.IsEmpty)
            throw new Exception(Resources.TestRunNotEmpty);

         if (DBObjectBase.IsNullOrEmpty(_startPlan))
            throw new Exception(Resources.TestPlanNotFound);

         // Must come before the visibility decision below, which reads the item count and the
         // selected text.
         ensureEnvironmentComboBoxFilled();

         // A fixed retest selection always hides the variant picker, whatever the controller says.
         _showVariants = !FixedRetestSelection && ReadStartShowVariants();
         // The environment row is hidden only when the setting asks for it, there is exactly one
         // entry, and that entry is selected.
         bool showEnvironment = !ReadStartHideSingleEnvironment() || environmentComboBox.Properties.Items.Count != 1 || string.IsNullOrWhiteSpace(environmentComboBox.Text);
         // Label and combo are hidden together so the row never shows half a field pair.
         environmentLabel.Visible = environmentComboBox.Visible = showEnvironment;
         variantsGroupBox.Visible = variantSequenceControl.Visible = _showVariants;
         // Also collapses the table rows so hidden fields take no height.
         UpdateStartOptionalRows(showEnvironment, _showVariants);
      }

      /// <summary>
      /// When true, the variant picker is hidden regardless of the plan or controller.
      /// </summary>
      public bool FixedRetestSelection { get; set; }
      /// <summary>
      /// When non-null, the combo lists only this name, and a single entry is always preselected.
      /// </summary>
      public string FixedEnvironmentName { get; set; }
      /// <summary>
      /// The Read and Write hooks wrap every outside data source, so derived forms can supply plan,
      /// environments, settings and persistence without the application host.
      /// </summary>
      protected virtual TestPlan ReadStartPlan(TestRun run) => run.TestPlan;
      /// <summary>
      /// A fixed name limits the list to that one entry. Otherwise the plan must implement
      /// IAllowedEnvironmentsProvider, or the cast throws.
      /// </summary>
      protected virtual IEnumerable<string> ReadStartEnvironments() => FixedEnvironmentName == null ? ((IAllowedEnvironmentsProvider)_startPlan).AllowedEnvironmentNames : new[] { FixedEnvironmentName };
      /// <summary>
      /// Builds a controller for the current project on each call and asks it whether this plan
      /// needs a variant selection for a new run.
      /// </summary>
      protected virtual bool ReadStartShowVariants() => new TestRunController(MainHost.Current.CurrentProject).MustShowVariantsSelectionForCreatingNewTestRun(_startPlan);
      /// <summary>
      /// User setting that allows the environment row to be hidden when there is only one choice.
      /// </summary>
      protected virtual bool ReadStartHideSingleEnvironment() => MainHost.Current.CurrentUser.ProjectSettings.TreeHideEnvironmentIfOnlyOne;
      protected virtual string ReadStartPlanTitle() => _startPlan.TitleIntelligent;
      protected virtual string ReadStartDefaultName() => MainHost.Current.CurrentProject.Settings.GetNewTestRunDefaultName(_startPlan, MainHost.Current.CurrentUser);
      /// <summary>
      /// The run decides whether the name is acceptable; whatever it does on a bad name happens
      /// inside the OK click.
      /// </summary>
      protected virtual void WriteStartEnvironment(string name) => TestRun.CheckSetEnvironment(name);
      /// <summary>
      /// Restores window state such as size through the library helper; paired with
      /// PersistStartState.
      /// </summary>
      protected virtual void RestoreStartState() => WinFormsPersistanceHelper.RestoreState(this);
      protected virtual void PersistStartState() => WinFormsPersistanceHelper.SaveState(this);

      #endregion


      private void QueryTestRunStartParametersForm_Shown(object sender, EventArgs e)
      {
         // Puts the cursor in the name field, the one most often edited.
         this.titleTextBox.Focus();
      }

      /// <summary>
      /// Refreshes both the OK caption and its enabled state.
      /// </summary>
      private void onlyCreateTestRunCheckEdit_CheckedChanged(object sender, EventArgs e)
      {
         UpdateUI();
      }

      #region Designer

      private System.ComponentModel.IContainer components;
      private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
      private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
      private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
      private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl environmentLabel;
      private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
      private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit testPlanTextBox;
      private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
      private PlannedTestCaseVariantsSequenceControl variantSequenceControl;
      private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
      private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit environmentComboBox;
      private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl variantsGroupBox;
      private DevExpress.XtraBars.BarManager barManager;
      private DevExpress.XtraBars.BarDockControl barDockControlTop;
      private DevExpress.XtraBars.BarDockControl barDockControlBottom;
      private DevExpress.XtraBars.BarDockControl barDockControlLeft;
      private DevExpress.XtraBars.BarDockControl barDockControlRight;
      private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
      private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
      private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
      private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit onlyCreateTestRunCheckEdit;

      /// <summary>
      /// Releases the components container, which owns the bar manager.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Designer code that creates the controls, applies localized resources and wires the event
      /// handlers; the positions set here are replaced by InitializeStartLayout.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryTestRunStartParametersForm));
         this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
         this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
         this.environmentComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
         this.testPlanTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
         this.titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
         this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
         this.environmentLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
         this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
         if (this.variantSequenceControl == null)
            this.variantSequenceControl = new PlannedTestCaseVariantsSequenceControl();
         this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
         this.variantsGroupBox = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
         this.barManager = new DevExpress.XtraBars.BarManager(this.components);
         this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
         this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
         this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
         this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
         this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
         this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
         this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
         this.onlyCreateTestRunCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
         ((System.ComponentModel.ISupportInitialize)(this.environmentComboBox.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.testPlanTextBox.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
         this.panelControl1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
         this.formBottomPanel1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.onlyCreateTestRunCheckEdit.Properties)).BeginInit();
         this.SuspendLayout();
         // 
         // buttonCancel
         // 
         resources.ApplyResources(this.buttonCancel, "buttonCancel");
         this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
         this.buttonCancel.Appearance.Options.UseFont = true;
         this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.WantDrawFocusRectangle = true;
         // 
         // buttonOK
         // 
         resources.ApplyResources(this.buttonOK, "buttonOK");
         this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
         this.buttonOK.Appearance.Options.UseFont = true;
         this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.buttonOK.Name = "buttonOK";
         this.buttonOK.WantDrawFocusRectangle = true;
         this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
         // 
         // environmentComboBox
         // 
         resources.ApplyResources(this.environmentComboBox, "environmentComboBox");
         this.environmentComboBox.Name = "environmentComboBox";
         this.environmentComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("environmentComboBox.Properties.Appearance.Font")));
         this.environmentComboBox.Properties.Appearance.Options.UseFont = true;
         this.environmentComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("environmentComboBox.Properties.Buttons"))))});
         this.environmentComboBox.Properties.DropDownRows = 20;
         this.environmentComboBox.Properties.NullValuePrompt = resources.GetString("environmentComboBox.Properties.NullValuePrompt");
         this.environmentComboBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
         this.environmentComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
         this.environmentComboBox.SelectedIndexChanged += new System.EventHandler(this.environmentComboBox_SelectedIndexChanged);
         this.environmentComboBox.EditValueChanged += new System.EventHandler(this.environmentComboBox_TextChanged);
         // 
         // testPlanTextBox
         // 
         resources.ApplyResources(this.testPlanTextBox, "testPlanTextBox");
         this.testPlanTextBox.Bold = false;
         this.testPlanTextBox.Name = "testPlanTextBox";
         this.testPlanTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testPlanTextBox.Properties.Appearance.Font")));
         this.testPlanTextBox.Properties.Appearance.Options.UseFont = true;
         this.testPlanTextBox.Properties.Mask.EditMask = resources.GetString("testPlanTextBox.Properties.Mask.EditMask");
         this.testPlanTextBox.Properties.NullValuePrompt = resources.GetString("testPlanTextBox.Properties.NullValuePrompt");
         this.testPlanTextBox.Properties.ReadOnly = true;
         this.testPlanTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
         this.testPlanTextBox.TabStop = false;
         this.testPlanTextBox.TextChanged += new System.EventHandler(this.titleTextBox_TextChanged);
         // 
         // titleTextBox
         // 
         resources.ApplyResources(this.titleTextBox, "titleTextBox");
         this.titleTextBox.Bold = false;
         this.titleTextBox.Name = "titleTextBox";
         this.titleTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleTextBox.Properties.Appearance.Font")));
         this.titleTextBox.Properties.Appearance.Options.UseFont = true;
         this.titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
         this.titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
         this.titleTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
         this.titleTextBox.TextChanged += new System.EventHandler(this.titleTextBox_TextChanged);
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
         this.label1.Appearance.Options.UseFont = true;
         this.label1.Name = "label1";
         // 
         // environmentLabel
         // 
         resources.ApplyResources(this.environmentLabel, "environmentLabel");
         this.environmentLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("environmentLabel.Appearance.Font")));
         this.environmentLabel.Appearance.Options.UseFont = true;
         this.environmentLabel.Name = "environmentLabel";
         // 
         // label2
         // 
         resources.ApplyResources(this.label2, "label2");
         this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
         this.label2.Appearance.Options.UseFont = true;
         this.label2.Name = "label2";
         // 
         // variantSequenceControl
         // 
         resources.ApplyResources(this.variantSequenceControl, "variantSequenceControl");
         this.variantSequenceControl.Appearance.BackColor = System.Drawing.Color.Transparent;
         this.variantSequenceControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("variantSequenceControl.Appearance.Font")));
         this.variantSequenceControl.Appearance.Options.UseBackColor = true;
         this.variantSequenceControl.Appearance.Options.UseFont = true;
         this.variantSequenceControl.Name = "variantSequenceControl";
         this.variantSequenceControl.CheckChanged += new System.EventHandler(this.variantSequenceControl_CheckChanged);
         // 
         // panelControl1
         // 
         resources.ApplyResources(this.panelControl1, "panelControl1");
         this.panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
         this.panelControl1.Appearance.Options.UseBackColor = true;
         this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
         this.panelControl1.Controls.Add(this.variantSequenceControl);
         this.panelControl1.Controls.Add(this.label2);
         this.panelControl1.Controls.Add(this.environmentComboBox);
         this.panelControl1.Controls.Add(this.testPlanTextBox);
         this.panelControl1.Controls.Add(this.titleTextBox);
         this.panelControl1.Controls.Add(this.label1);
         this.panelControl1.Controls.Add(this.variantsGroupBox);
         this.panelControl1.Controls.Add(this.environmentLabel);
         this.panelControl1.Name = "panelControl1";
         // 
         // variantsGroupBox
         // 
         resources.ApplyResources(this.variantsGroupBox, "variantsGroupBox");
         this.variantsGroupBox.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("variantsGroupBox.Appearance.Font")));
         this.variantsGroupBox.Appearance.Options.UseFont = true;
         this.variantsGroupBox.Name = "variantsGroupBox";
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
         resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
         this.barDockControlTop.CausesValidation = false;
         this.barDockControlTop.Manager = this.barManager;
         // 
         // barDockControlBottom
         // 
         resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
         this.barDockControlBottom.CausesValidation = false;
         this.barDockControlBottom.Manager = this.barManager;
         // 
         // barDockControlLeft
         // 
         resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
         this.barDockControlLeft.CausesValidation = false;
         this.barDockControlLeft.Manager = this.barManager;
         // 
         // barDockControlRight
         // 
         resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
         this.barDockControlRight.CausesValidation = false;
         this.barDockControlRight.Manager = this.barManager;
         // 
         // buttonMenuImport
         // 
         resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
         this.buttonMenuImport.Id = 0;
         this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
         this.buttonMenuImport.ImageOptions.LargeImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.LargeImageIndex")));
         this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
         this.buttonMenuImport.Name = "buttonMenuImport";
         // 
         // buttonMenuLink
         // 
         resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
         this.buttonMenuLink.Id = 1;
         this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
         this.buttonMenuLink.ImageOptions.LargeImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.LargeImageIndex")));
         this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
         this.buttonMenuLink.Name = "buttonMenuLink";
         // 
         // formBottomPanel1
         // 
         resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
         this.formBottomPanel1.Controls.Add(this.onlyCreateTestRunCheckEdit);
         this.formBottomPanel1.Controls.Add(this.buttonCancel);
         this.formBottomPanel1.Controls.Add(this.buttonOK);
         this.formBottomPanel1.Name = "formBottomPanel1";
         // 
         // onlyCreateTestRunCheckEdit
         // 
         resources.ApplyResources(this.onlyCreateTestRunCheckEdit, "onlyCreateTestRunCheckEdit");
         this.onlyCreateTestRunCheckEdit.MenuManager = this.barManager;
         this.onlyCreateTestRunCheckEdit.Name = "onlyCreateTestRunCheckEdit";
         this.onlyCreateTestRunCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("onlyCreateTestRunCheckEdit.Properties.Appearance.Font")));
         this.onlyCreateTestRunCheckEdit.Properties.Appearance.Options.UseFont = true;
         this.onlyCreateTestRunCheckEdit.Properties.AutoWidth = true;
         this.onlyCreateTestRunCheckEdit.Properties.Caption = resources.GetString("onlyCreateTestRunCheckEdit.Properties.Caption");
         this.onlyCreateTestRunCheckEdit.Properties.DisplayValueChecked = resources.GetString("onlyCreateTestRunCheckEdit.Properties.DisplayValueChecked");
         this.onlyCreateTestRunCheckEdit.Properties.DisplayValueGrayed = resources.GetString("onlyCreateTestRunCheckEdit.Properties.DisplayValueGrayed");
         this.onlyCreateTestRunCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("onlyCreateTestRunCheckEdit.Properties.DisplayValueUnchecked");
         this.onlyCreateTestRunCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("onlyCreateTestRunCheckEdit.Properties.GlyphVerticalAlignment")));
         this.onlyCreateTestRunCheckEdit.CheckedChanged += new System.EventHandler(this.onlyCreateTestRunCheckEdit_CheckedChanged);
         // 
         // QueryTestRunStartParametersForm
         // 
         this.AcceptButton = this.buttonOK;
         resources.ApplyResources(this, "$this");
         this.Appearance.Options.UseFont = true;
         this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.buttonCancel;
         this.Controls.Add(this.panelControl1);
         this.Controls.Add(this.formBottomPanel1);
         this.Controls.Add(this.barDockControlLeft);
         this.Controls.Add(this.barDockControlRight);
         this.Controls.Add(this.barDockControlBottom);
         this.Controls.Add(this.barDockControlTop);
         this.IconOptions.ShowIcon = false;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "QueryTestRunStartParametersForm";
         this.ShowInTaskbar = false;
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.queryTestRunStartParametersForm_FormClosing);
         this.Load += new System.EventHandler(this.queryTestRunStartParametersForm_Load);
         this.Shown += new System.EventHandler(this.QueryTestRunStartParametersForm_Shown);
         ((System.ComponentModel.ISupportInitialize)(this.environmentComboBox.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.testPlanTextBox.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
         this.panelControl1.ResumeLayout(false);
         this.panelControl1.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
         this.formBottomPanel1.ResumeLayout(false);
         this.formBottomPanel1.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.onlyCreateTestRunCheckEdit.Properties)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      /// <summary>
      /// Builds the footer: DialogTableLayout.AddFooter creates the button table, and the check box
      /// is placed in its first cell so the buttons sit after it.
      /// </summary>
      private void InitializeStartFooter()
      {
         DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, true, typeof(QueryTestRunStartParametersForm));
         // Single() throws unless AddFooter put exactly one TablePanel into the bottom panel.
         _startActions = formBottomPanel1.Controls.OfType<TablePanel>().Single();
         var optional = onlyCreateTestRunCheckEdit;
         _startActions.Controls.Add(optional);
         _startActions.SetCell(optional, 0, 0);
         optional.Margin = new Padding(0, 3, 12, 0);
         // Size limits are cleared so UpdateStartOnlyCreate alone decides between one-line and
         // wrapped layout.
         optional.MinimumSize = optional.MaximumSize = Size.Empty;
         // A footer width change can switch the check box between one line and wrapped text, which
         // changes the form minimum.
         _startActions.SizeChanged += (_, _) => { UpdateStartOnlyCreate(); UpdateStartMinimum(); };
         optional.TextChanged += (_, _) => UpdateStartOnlyCreate();
         optional.FontChanged += (_, _) => UpdateStartOnlyCreate();
         // Returns early while the handle is missing; the Shown handler repeats the call once the
         // real width is known.
         UpdateStartOnlyCreate();
         // Tab order runs check box, OK, Cancel.
         buttonOK.TabStop = buttonCancel.TabStop = true;
         buttonOK.TabIndex = 1;
         buttonCancel.TabIndex = 2;
         onlyCreateTestRunCheckEdit.TabIndex = 0;
      }

      /// <summary>
      /// Footer table created by AddFooter that holds the check box and the two buttons.
      /// </summary>
      TablePanel _startActions;
      /// <summary>
      /// Re-entry guard for UpdateStartOnlyCreate.
      /// </summary>
      bool _startOnlyCreateUpdating;
      /// <summary>
      /// Field table with five rows: plan, name, environment, variants caption and variants host.
      /// </summary>
      TablePanel startFieldsTablePanel;
      /// <summary>
      /// Panel wrapping the variant control; its height is pinned by the queued update in
      /// InitializeStartLayout.
      /// </summary>
      Panel startSequenceHost;
      /// <summary>
      /// Scroll container for the field table, so the fields scroll when the form is smaller than
      /// their content.
      /// </summary>
      XtraScrollableControl startScroll;

      /// <summary>
      /// Switches the check box between a single auto-sized line and a wrapped, cell-filling
      /// layout, depending on how much footer width is left beside the buttons.
      /// </summary>
      void UpdateStartOnlyCreate()
      {
         // The guard stops re-entry, because changing AutoWidth, Dock or Height below resizes the
         // footer table and raises SizeChanged again.
         if (_startActions == null || _startOnlyCreateUpdating || !IsHandleCreated || _startActions.ClientSize.Width <= 0)
            return;
         // Refreshes margins and button minimums first, so the measurements below use current
         // device units.
         UpdateStartMetrics();
         _startOnlyCreateUpdating = true;
         try
         {
            var optional = onlyCreateTestRunCheckEdit;
            // The '&' mnemonic marker is not drawn, so it is stripped before measuring.
            var text = TextRenderer.MeasureText(optional.Text.Replace("&", string.Empty), optional.Font, Size.Empty, TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width;
            // Width kept free for the buttons plus a 14-unit gap. Example: at 100 % with both
            // buttons 75 px wide and 6 px margins, reserve = 14 + 81 + 81 = 176.
            int reserve = LogicalToDeviceUnits(14) + Math.Max(buttonOK.GetPreferredSize(Size.Empty).Width, buttonOK.MinimumSize.Width) + buttonOK.Margin.Horizontal
               + Math.Max(buttonCancel.GetPreferredSize(Size.Empty).Width, buttonCancel.MinimumSize.Width) + buttonCancel.Margin.Horizontal;
            // If the caption fits on one line, it stays auto-sized and left-anchored; otherwise it
            // fills its cell and wraps.
            if (text + optional.Margin.Horizontal <= _startActions.ClientSize.Width - reserve)
            {
               optional.Properties.AutoWidth = true;
               optional.Properties.AutoHeight = true;
               optional.MaximumSize = optional.MinimumSize = Size.Empty;
               optional.Dock = DockStyle.None;
               optional.Anchor = AnchorStyles.Left;
               optional.Height = optional.GetPreferredSize(Size.Empty).Height;
               return;
            }
            optional.Properties.AutoWidth = false;
            optional.Properties.AutoHeight = false;
            optional.Properties.Appearance.Options.UseTextOptions = true;
            optional.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            optional.Dock = DockStyle.Fill;
            // The wrapped height is left to DialogTableLayout.MeasureCheckHeight.
            DialogTableLayout.MeasureCheckHeight(optional);
         }
         finally { _startOnlyCreateUpdating = false; }
      }

      /// <summary>
      /// Replaces the designer layout: a scrollable table of label and edit pairs above a variant
      /// area, and the footer below; called once from the constructor.
      /// </summary>
      void InitializeStartLayout()
      {
         // Form padding is cleared because spacing is provided by the scroll padding set in
         // UpdateStartMetrics.
         Padding = Padding.Empty;
         titleTextBox.UseContentBasedHeight = testPlanTextBox.UseContentBasedHeight = true;
         panelControl1.Dock = DockStyle.Fill;
         panelControl1.Padding = Padding.Empty;
         startScroll = new XtraScrollableControl { Name = "startRunScroll", Dock = DockStyle.Fill, AutoScroll = true };
         panelControl1.Controls.Add(startScroll);
         // Five rows, in order: plan, name, environment, variants caption and variants host.
         // UpdateStartOptionalRows and MeasureStartFieldsMinimumHeight depend on these indexes.
         startFieldsTablePanel = new TablePanel { Name = "startFieldsTablePanel", Dock = DockStyle.Top, Padding = Padding.Empty, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
         var table = startFieldsTablePanel;
         // First column is a fixed label column, the second takes the remaining width;
         // BindLabelColumn below adjusts the label column with 68 as its value.
         table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 81));
         table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
         for (int i = 0; i < 5; i++)
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
         startScroll.Controls.Add(table);
         DialogTableLayout.AddCell(table, label1, 0, 0, new Padding(0, 3, 6, 6));
         DialogTableLayout.AddCell(table, testPlanTextBox, 0, 1, new Padding(0, 0, 0, 6));
         DialogTableLayout.AddCell(table, label2, 1, 0, new Padding(0, 3, 6, 6));
         DialogTableLayout.AddCell(table, titleTextBox, 1, 1, new Padding(0, 0, 0, 6));
         DialogTableLayout.AddCell(table, environmentLabel, 2, 0, new Padding(0, 3, 6, 6));
         DialogTableLayout.AddCell(table, environmentComboBox, 2, 1, new Padding(0, 0, 0, 6));
         DialogTableLayout.AddCell(table, variantsGroupBox, 3, 0, new Padding(0, 9, 0, 3));
         table.SetColumnSpan(variantsGroupBox, 2);
         // The host lets the variant control fill a box whose height is set from outside.
         startSequenceHost = new Panel { Name = "startSequenceHost", Margin = Padding.Empty };
         startSequenceHost.Controls.Add(variantSequenceControl);
         variantSequenceControl.UseParentContentPadding();
         variantSequenceControl.Dock = DockStyle.Fill;
         variantSequenceControl.Margin = Padding.Empty;
         DialogTableLayout.AddCell(table, startSequenceHost, 4, 0, Padding.Empty);
         table.SetColumnSpan(startSequenceHost, 2);
         testPlanTextBox.TabStop = false;
         DialogTableLayout.BindLabelColumn(table, new[] { label1, label2, environmentLabel }, 68);
         // Coalesces the many Layout and SizeChanged events into one posted update. The flag is
         // cleared in the finally block, so a failing update does not block later ones.
         bool queued = false;
         // Any relayout of the table or variant control, or a resize of the scroll area, can
         // change the available height, so each one requests a recalculation.
         table.Layout += (a, b) => QueueStartSequenceMinimum();
         variantSequenceControl.Layout += (a, b) => QueueStartSequenceMinimum();
         startScroll.SizeChanged += (a, b) => QueueStartSequenceMinimum();
         // Before Shown the final sizes may not be known, so metrics, variant height and check box
         // layout are refreshed once more here.
         Shown += (_, _) =>
         {
            UpdateStartMetrics();
            QueueStartSequenceMinimum();
            UpdateStartOnlyCreate();
         };
         // Local function so the queued flag is shared by all three triggers and by the posted
         // callback.
         void QueueStartSequenceMinimum()
         {
            if (queued || !IsHandleCreated || IsDisposed)
               return;
            queued = true;
            // BeginInvoke needs a window handle, which the check above ensures, and defers the
            // work until the current layout pass is done.
            BeginInvoke(new Action(() =>
            {
               try
               {
                  // Runs later on the message loop, so the form may have been closed or hidden in
                  // the meantime.
                  if (IsDisposed || !Visible || !_showVariants)
                     return;
                  // The host fills the scroll area below its own top but never drops under 260
                  // logical units or the control's own minimum. Example: at 200 % scaling, 260
                  // becomes 520 px. Minimum and maximum are set to the same height, which pins it.
                  int height = Math.Max(Math.Max(LogicalToDeviceUnits(260), variantSequenceControl.MinimumSize.Height), startScroll.ClientSize.Height - startScroll.Padding.Vertical - startSequenceHost.Top);
                  // A width of 0 leaves the width unconstrained and fixes only the height.
                  var requiredSize = new Size(0, height);
                  // Only changed values are assigned, so setting them does not trigger yet another
                  // layout and a new request.
                  if (startSequenceHost.MinimumSize != requiredSize) startSequenceHost.MinimumSize = requiredSize;
                  if (startSequenceHost.MaximumSize != requiredSize) startSequenceHost.MaximumSize = requiredSize;
               }
               finally { queued = false; }
            }));
         }
         // The footer is built after the fields so UpdateStartMetrics below covers both.
         InitializeStartFooter();
         FormBorderStyle = FormBorderStyle.Sizable;
         // No maximum, so the user can enlarge the dialog freely.
         MaximumSize = Size.Empty;
         UpdateStartMetrics();
      }

      /// <summary>
      /// Hidden rows become Absolute with height 0. MeasureStartFieldsMinimumHeight uses exactly
      /// that pair to skip them.
      /// </summary>
      void UpdateStartOptionalRows(bool environment, bool variants)
      {
         // Does nothing before InitializeStartLayout has created the table and host.
         if (startFieldsTablePanel == null || startSequenceHost == null)
            return;
         startSequenceHost.Visible = variants;
         // Row 2 follows the environment flag; rows 3 and 4, caption and host, both follow the
         // variants flag.
         foreach (var row in new[] { (2, environment), (3, variants), (4, variants) })
         {
            startFieldsTablePanel.Rows[row.Item1].Style = row.Item2 ? TablePanelEntityStyle.AutoSize : TablePanelEntityStyle.Absolute;
            startFieldsTablePanel.Rows[row.Item1].Height = row.Item2 ? 1 : 0;
         }
         // Padding and the form minimum depend on which rows are visible, so both are recomputed.
         UpdateStartMetrics();
      }

      /// <summary>
      /// Set once the first size has been applied; until then UpdateStartMinimum does nothing, and
      /// later calls to ApplyStartInitialSize return early.
      /// </summary>
      bool _startInitialSizeApplied;
      /// <summary>
      /// Logical minimum client size, rescaled to device units by UpdateStartMinimum.
      /// </summary>
      Size _startLogicalMinimum;

      /// <summary>
      /// Chooses the first client size: the restored size if one was saved, otherwise a size
      /// measured from the visible fields and footer, then sets the form minimum.
      /// </summary>
      void ApplyStartInitialSize(bool savedSize, Size restoredClient)
      {
         if (_startInitialSizeApplied || startFieldsTablePanel == null || startScroll == null)
            return;
         _startInitialSizeApplied = true;
         // Metrics and the check box layout are updated first so the measurements below use
         // current margins and wrapping.
         UpdateStartMetrics();
         UpdateStartOnlyCreate();
         startFieldsTablePanel.PerformLayout();
         var designerClient = DialogTableLayout.ResourceClientSize(typeof(QueryTestRunStartParametersForm), new Size(484, 518));
         // Without variants, the height is 141 logical units, plus 30 for the environment row,
         // e.g. 171, which is 342 px at 200 %.
         int logicalHeight = _showVariants ? designerClient.Height : 141 + (environmentComboBox.Visible ? 30 : 0);
         var deviceRequired = LogicalToDeviceUnits(new Size(designerClient.Width, logicalHeight));
         // Required height is the measured field rows plus scroll padding plus the footer height
         // at that width.
         int required = MeasureStartFieldsMinimumHeight(Math.Max(1, deviceRequired.Width - startScroll.Padding.Horizontal))
            + startScroll.Padding.Vertical
            + formBottomPanel1.GetPreferredSize(new Size(deviceRequired.Width, 0)).Height;
         // The width is widened only when the footer needs more room than the default.
         int footerWidth = Math.Max(deviceRequired.Width, formBottomPanel1.GetPreferredSize(Size.Empty).Width);
         // The measured height wins only when it exceeds the default by more than 6 logical units,
         // so small measuring differences keep the designer height.
         var client = new Size(footerWidth, required > deviceRequired.Height + LogicalToDeviceUnits(6) ? required : deviceRequired.Height);
         // Stored in logical units so UpdateStartMinimum can rescale it after a DPI change.
         _startLogicalMinimum = new Size(designerClient.Width, logicalHeight);
         UpdateStartMinimum();
         // A saved size is kept but never smaller than the default. Only a computed size
         // re-centers, because the size changed after the first centering.
         if (savedSize)
            ClientSize = new Size(Math.Max(restoredClient.Width, deviceRequired.Width), Math.Max(restoredClient.Height, deviceRequired.Height));
         else
         {
            ClientSize = client;
            base.CenterToParent();
         }
      }

      /// <summary>
      /// Sets the form MinimumSize from the logical default, the footer buttons, the predicted
      /// check box height and the measured field rows; it runs only after the initial size has been
      /// applied.
      /// </summary>
      void UpdateStartMinimum()
      {
         if (!_startInitialSizeApplied || startFieldsTablePanel == null || startScroll == null)
            return;
         var logicalClient = LogicalToDeviceUnits(_startLogicalMinimum);
         // Width of both buttons, each at least its minimum, plus their margins.
         int footerWidth = Math.Max(buttonOK.GetPreferredSize(Size.Empty).Width, buttonOK.MinimumSize.Width)
            + buttonOK.Margin.Horizontal
            + Math.Max(buttonCancel.GetPreferredSize(Size.Empty).Width, buttonCancel.MinimumSize.Width)
            + buttonCancel.Margin.Horizontal;
         // At least the two buttons, the panel padding and 120 logical units for the check box.
         int clientWidth = Math.Max(logicalClient.Width, footerWidth + formBottomPanel1.Padding.Horizontal + LogicalToDeviceUnits(120));
         int scrollWidth = Math.Max(1, clientWidth - startScroll.Padding.Horizontal);
         int fieldsHeight = MeasureStartFieldsMinimumHeight(scrollWidth) + startScroll.Padding.Vertical;
         var optional = onlyCreateTestRunCheckEdit;
         // Width left for the check box beside the buttons, never below 1, so the measurement
         // below gets a positive width.
         int optionalWidth = Math.Max(1, clientWidth - formBottomPanel1.Padding.Horizontal - footerWidth - optional.Margin.Horizontal);
         var oneLine = TextRenderer.MeasureText(optional.Text.Replace("&", string.Empty), optional.Font, Size.Empty, TextFormatFlags.NoPadding | TextFormatFlags.SingleLine);
         // Predicts the check box height: one line if the caption fits, otherwise the wrapped
         // height at the width left of the buttons, minus 24 units.
         int optionalHeight = oneLine.Width + LogicalToDeviceUnits(14) <= optionalWidth
            ? oneLine.Height
            : TextRenderer.MeasureText(optional.Text.Replace("&", string.Empty), optional.Font, new Size(Math.Max(1, optionalWidth - LogicalToDeviceUnits(24)), int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.WordBreak).Height;
         // The footer is as tall as the taller of a button and the check box plus margins and 4
         // units, plus the panel padding.
         int footerHeight = Math.Max(
               Math.Max(buttonOK.MinimumSize.Height, buttonOK.GetPreferredSize(Size.Empty).Height),
               optionalHeight + optional.Margin.Vertical + LogicalToDeviceUnits(4))
            + formBottomPanel1.Padding.Vertical;
         // The minimum height is never below the default height, even when the fields need less.
         int clientHeight = Math.Max(logicalClient.Height, fieldsHeight + footerHeight);
         // SizeFromClientSize adds the border and caption, because MinimumSize applies to the
         // whole window.
         MinimumSize = SizeFromClientSize(new Size(clientWidth, clientHeight));
      }

      /// <summary>
      /// All spacing is in device units, so it is recomputed on font and DPI changes; before
      /// InitializeStartLayout it does nothing.
      /// </summary>
      void UpdateStartMetrics()
      {
         // Returns until InitializeStartLayout has created the table and scroll container, which
         // also covers the early call from OnFontChanged in the constructor.
         if (startFieldsTablePanel == null || startScroll == null)
            return;
         // The bottom padding is 15 with variants and 11 without.
         startScroll.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(12), LogicalToDeviceUnits(12), LogicalToDeviceUnits(_showVariants ? 15 : 11));
         // The form font is pushed to each field so measurements and drawing match after a font
         // change.
         foreach (Control child in startFieldsTablePanel.Controls)
            child.Font = Font;
         variantSequenceControl.Font = Font;
         onlyCreateTestRunCheckEdit.Margin = new Padding(0, LogicalToDeviceUnits(3), LogicalToDeviceUnits(12), 0);
         foreach (var label in new[] { label1, label2, environmentLabel })
            label.Margin = new Padding(0, LogicalToDeviceUnits(3), LogicalToDeviceUnits(6), LogicalToDeviceUnits(6));
         foreach (var edit in new Control[] { testPlanTextBox, titleTextBox, environmentComboBox })
            edit.Margin = new Padding(0, 0, 1, LogicalToDeviceUnits(6));
         variantsGroupBox.Margin = new Padding(0, LogicalToDeviceUnits(9), 1, LogicalToDeviceUnits(3));
         if (startSequenceHost != null) startSequenceHost.Margin = new Padding(0, 0, 1, 0);
         formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(15));
         foreach (var button in new[] { buttonOK, buttonCancel })
         {
            button.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
            // Button minimum sizes come from the resources and are scaled to the current DPI.
            button.MinimumSize = LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(typeof(QueryTestRunStartParametersForm), button));
         }
         // Forces relayout with the new margins before the minimum is measured.
         startFieldsTablePanel.PerformLayout();
         UpdateStartMinimum();
      }

      /// <summary>
      /// Font changes alter every measured size, so metrics and minimum are recomputed.
      /// </summary>
      protected override void OnFontChanged(EventArgs e)
      {
         base.OnFontChanged(e);
         UpdateStartMetrics();
      }

      /// <summary>
      /// After a DPI change all device-unit spacing must be rescaled from the logical values.
      /// </summary>
      protected override void OnDpiChanged(DpiChangedEventArgs e)
      {
         base.OnDpiChanged(e);
         UpdateStartMetrics();
      }

      /// <summary>
      /// Returns the height the field rows need at the given width, counting only visible rows and,
      /// with variants, the caption plus the pinned host height.
      /// </summary>
      int MeasureStartFieldsMinimumHeight(int width)
      {
         int desiredLabelWidth = new[] { label1, label2, environmentLabel }.Max(label => TextRenderer.MeasureText(label.Text.Replace("&", string.Empty), label.Font, Size.Empty, TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width);
         // Preferred height at the width left after horizontal margins, plus the vertical margins.
         int RequiredHeight(Control control, int availableWidth) => control.GetPreferredSize(new Size(Math.Max(1, availableWidth - control.Margin.Horizontal), 0)).Height + control.Margin.Vertical;
         int minimumLabelWidth = LogicalToDeviceUnits(68);
         // The label column is at least 68 logical units and at most 40 % of the width, but never
         // below 68, plus a 6-unit gap. Example: width 460, widest label 90 at 100 %: min(90, 184)
         // + 6 = 96, leaving 364 for the edits.
         int labelWidth = Math.Min(Math.Max(minimumLabelWidth, desiredLabelWidth), Math.Max(minimumLabelWidth, (int)(width * 0.4))) + LogicalToDeviceUnits(6);
         // Width left for the edits, never below 1.
         int editWidth = Math.Max(1, width - labelWidth);
         int height = 0;
         foreach (var pair in new (Control label1, Control)[] { (label1, testPlanTextBox), (label2, titleTextBox), (environmentLabel, environmentComboBox) })
         {
            // Finds the row by the label's position, so rows 0–2 must stay in the same order as
            // this array.
            TablePanelRow row = startFieldsTablePanel.Rows[Array.FindIndex(new[] { label1, label2, environmentLabel }, l => l == pair.Item1)];
            // Hidden rows are recognized by the Absolute style with height 0 set in
            // UpdateStartOptionalRows.
            if (row.Style != TablePanelEntityStyle.Absolute || row.Height != 0)
               height += Math.Max(RequiredHeight(pair.Item1, labelWidth), RequiredHeight(pair.Item2, editWidth));
         }
         // The variant rows are counted only when shown, matching the collapsed rows 3 and 4.
         if (_showVariants)
         {
            height += RequiredHeight(variantsGroupBox, width);
            // Uses the same 260-unit floor as the queued host update, so the minimum matches the
            // pinned height.
            height += Math.Max(LogicalToDeviceUnits(260), variantSequenceControl.MinimumSize.Height) + startSequenceHost.Margin.Vertical;
         }
         return height;
      }
   }
}
