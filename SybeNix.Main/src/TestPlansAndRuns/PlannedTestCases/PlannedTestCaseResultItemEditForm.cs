/*
 * Hosts an editor control for one planned test case result inside a resizable dialog with
 * OK/Cancel footer, saved window state and a notice strip above the editor. On Load the form sizes
 * itself, restores persisted state, clamps to the screen and fills the item into the editor; OK
 * stores it back only when editing is allowed. Prerequisite checks run on load, on store, on OK,
 * on activation and on a 5-second timer. Each check can force the editor read-only and show the
 * notice, which is why read-only state is tracked in the form and not only in the editor.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.ViewInfo;
using SybeNix.DynamicScripting.Code;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.DynamicScripting.Code.TemplateScripting;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases;

using Main = global::SybeNix.Main;

/// <summary>
/// Editor for planned test case results
/// </summary>
public class PlannedTestCaseResultItemEditForm : ExtendedFormBase, IRenderScopeContextProvider
{
    #region Initialization code

    /// <summary>
    /// Order matters: InitializeComponent creates editControl through the virtual
    /// CreateResultEditor, the layout step then moves the buttons into a footer, and the
    /// prerequisite step needs components to exist to own its timer.
    /// </summary>
    public PlannedTestCaseResultItemEditForm()
    {
        InitializeComponent();
        InitializeResultDialogLayout();
        InitializeResultPrerequisites();
    }

    /// <summary>
    /// Mirrors the editor's flag, so a later prerequisite refresh can overwrite a value set here;
    /// the setter re-runs UpdateUI so the OK button follows.
    /// </summary>
    public bool IsReadOnly
    {
        get => editControl.IsReadOnly;
        set
        {
            editControl.IsReadOnly = value;
            UpdateUI();
        }
    }

    #endregion Initialization code

    #region Own public members

    /// <summary>
    /// Object that is edited by this dialog.
    /// </summary>
    public PlannedTestCaseResultItem? PlannedTestCaseResultItem { get; set; }

    /// <summary>
    /// Gives the render scope a one-element collection holding the edited item's planned test case;
    /// PlannedTestCaseResultItem is dereferenced without a null check, so it must be set first.
    /// </summary>
    DBObjectBaseCollection IRenderScopeContextProvider.SelectedObjects
    {
        get
        {
            var aPlannedTestCase = PlannedTestCaseResultItem.PlannedTestCase;
            var aList = new DBObjectBaseCollection
            {
                aPlannedTestCase
            };
            return aList;
        }
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        editControl.UpdateUI();
        // OK stays disabled whenever the editor is read-only, whatever made it so.
        buttonOK.Enabled = !IsReadOnly;
    }

    #endregion Own public members

    #region Form events, control events

    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        // A protected result becomes view-only: OK is hidden and Cancel is relabelled as a close
        // button.
        if (IsFinishedResultProtected())
        {
            editControl.IsReadOnly = true;
            buttonOK.Visible = false;
            buttonCancel.Text = Main.Properties.Resources.SR_PlannedTestCaseResultItemEditForm_FillItemToControls_Close;
        }
        editControl.CoreLoad(PlannedTestCaseResultItem);
        // Refreshed after loading so prerequisites or imported evidence can lock the freshly
        // loaded editor.
        RefreshResultPrerequisites();
        UpdateResultAttachmentCount();
    }

    protected override void FillControlsToItem()
    {
        // Re-checks first, so a block that appeared since the last check makes IsReadOnly true and
        // the store is skipped.
        RefreshResultPrerequisites();
        if (IsReadOnly) return;
        base.FillControlsToItem();
        StoreResultEditor();
    }

    private void PlannedTestCaseHistoryEditForm_Load(object sender, EventArgs e)
    {
        // Clears the designer minimum so the start size is not clamped before
        // UpdateResultDialogMetrics sets the real minimum.
        MinimumSize = Size.Empty;
        ApplyResultDialogStartSize();
        // Restored state may replace the start size; the metrics call after it clamps the result
        // to the minimum and the screen.
        Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this);
        UpdateResultDialogMetrics();
        CenterToParent();
        this.InitiallyFillLists();
        this.FillItemToControls();
        this.UpdateUI();
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
        RefreshResultPrerequisites();
        if (IsReadOnly)
        {
            // The designer sets buttonOK.DialogResult to None, so the dialog closes only when this
            // handler assigns OK; None here keeps it open.
            DialogResult = DialogResult.None;
            return;
        }
        FillControlsToItem();
        DialogResult = DialogResult.OK;
    }

    private void PlannedTestCaseHistoryEditForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Saves state on every close, whether OK, Cancel or the window's close box.
        Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);
    }

    #endregion Form events, control events

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support 
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlannedTestCaseResultItemEditForm));
        buttonCancel = new MySimpleButton();
        buttonOK = new MySimpleButton();
        editControl = CreateResultEditor();
        barManager = new BarManager(components);
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        buttonMenuImport = new BarButtonItem();
        buttonMenuLink = new BarButtonItem();
        formBottomPanel1 = new FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
        buttonCancel.Appearance.Options.UseFont = true;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        // 
        // buttonOK
        // 
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.DialogResult = DialogResult.None;
        buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        buttonOK.Click += buttonOK_Click;
        // 
        // editControl
        // 
        editControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("editControl.Appearance.Font");
        editControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(editControl, "editControl");
        editControl.Name = "editControl";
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
        // formBottomPanel1
        // 
        formBottomPanel1.Controls.Add(buttonCancel);
        formBottomPanel1.Controls.Add(buttonOK);
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Name = "formBottomPanel1";
        // 
        // PlannedTestCaseResultItemEditForm
        // 
        AcceptButton = buttonOK;
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        resources.ApplyResources(this, "$this");
        Controls.Add(editControl);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        MinimizeBox = false;
        Name = "PlannedTestCaseResultItemEditForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosing += PlannedTestCaseHistoryEditForm_FormClosing;
        Load += PlannedTestCaseHistoryEditForm_Load;
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion Windows Form Designer generated code

    private void InitializeResultDialogLayout()
    {
        Padding = Padding.Empty;
        editControl.Dock = DockStyle.Fill;
        editControl.MinimumSize = editControl.MaximumSize = Size.Empty;
        DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, false);
        // Single throws unless the footer holds exactly one TablePanel after AddFooter.
        resultDialogActionsTablePanel = formBottomPanel1.Controls.OfType<TablePanel>().Single();
        foreach (var aButton in new[] { buttonOK, buttonCancel })
        {
            aButton.Padding = new Padding(12, 4, 12, 4);
        }
        FormBorderStyle = FormBorderStyle.Sizable;
        MinimumSize = Size.Empty;
        // A DPI change recomputes the minimum and re-clamps the size.
        DpiChanged += (_, _) => UpdateResultDialogMetrics();
    }

    private void ApplyResultDialogStartSize()
    {
        // Passes 755×486 as the default client size to the shared sizing helper.
        ClientSize = ResourceFormSize.StartClient(this, typeof(PlannedTestCaseResultItemEditForm), new Size(755, 486));
    }

    private void UpdateResultDialogMetrics()
    {
        var aWorkingArea = Screen.FromControl(this).WorkingArea;
        MinimumSize = ResourceFormSize.Minimum(this, typeof(PlannedTestCaseResultItemEditForm), new Size(771, 522));
        // Each side is raised to the minimum, then capped by the working area, so the screen wins.
        // Example: width 600, minimum 771, working area 1920 gives 771; with a 700 working area it
        // gives 700.
        Size = new Size(
            Math.Min(Math.Max(Width, MinimumSize.Width), aWorkingArea.Width),
            Math.Min(Math.Max(Height, MinimumSize.Height), aWorkingArea.Height));
    }

    /// <summary>
    /// Overridable hook; by default asks TestPrerequisiteEvaluator about the current item.
    /// </summary>
    protected virtual TestPrerequisiteAssessment ReadResultPrerequisites()
        => TestPrerequisiteEvaluator.Evaluate(PlannedTestCaseResultItem);

    private void InitializeResultPrerequisites()
    {
        _resultPrerequisiteNotice = new LabelControl
        {
            Name = "resultPrerequisiteNotice",
            Dock = DockStyle.Top,
            AutoSizeMode = LabelAutoSizeMode.Vertical,
            Padding = new Padding(LogicalToDeviceUnits(12)),
            Visible = false
        };
        _resultPrerequisiteNotice.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
        Controls.Add(_resultPrerequisiteNotice);
        // Sending the label to the back makes WinForms dock it first, so it sits at the top edge
        // and the filled editor takes the space below.
        _resultPrerequisiteNotice.SendToBack();
        var aTimer = new System.Windows.Forms.Timer(components) { Interval = 5000 };
        aTimer.Tick += (_, _) =>
        {
            // Only the visible, active dialog polls, so background or hidden instances do no work.
            if (Visible && ReferenceEquals(ActiveForm, this)) RefreshResultPrerequisites();
        };
        aTimer.Start();
        Activated += (_, _) =>
        {
            if (PlannedTestCaseResultItem is not null) RefreshResultPrerequisites();
        };
    }

    private void RefreshResultPrerequisites()
    {
        if (PlannedTestCaseResultItem is null || _resultPrerequisiteNotice is null) return;
        var aImport = PlannedTestCaseResultItem.VendorImportEvidence;
        // Imported evidence needs both evidence on the item and an import source on its run; this
        // path locks the editor and returns without touching the blocked flags.
        if (aImport is not null && PlannedTestCaseResultItem.PlannedTestCase.TestRun?.VendorImportSource is { } aImportedBy)
        {
            editControl.IsReadOnly = true;
            _resultPrerequisiteNotice.Text = DescribeImportedEvidence(aImportedBy, aImport);
            _resultPrerequisiteNotice.Visible = true;
            UpdateUI();
            return;
        }

        var aAssessment = ReadResultPrerequisites();
        // The pre-block read-only state is captured only while unblocked, so it can be restored
        // later. Example: editable, then blocked, captures false and locks; once unblocked, false
        // || protected || false makes it editable again.
        if (!_resultPrerequisiteBlocked)
        {
            _resultReadOnlyBeforePrerequisites = IsReadOnly;
        }

        _resultPrerequisiteBlocked = aAssessment.IsBlocked;
        editControl.IsReadOnly = _resultReadOnlyBeforePrerequisites || IsFinishedResultProtected()
                                                                    || aAssessment.IsBlocked;
        _resultPrerequisiteNotice.Text = aAssessment.Message;
        // The notice also shows when a recheck is needed, even though editing stays allowed.
        _resultPrerequisiteNotice.Visible = aAssessment.IsBlocked || aAssessment.NeedsRecheck;
        UpdateUI();
    }

    /// <summary>
    /// Called from InitializeComponent, before the other controls are created.
    /// </summary>
    protected virtual PlannedTestCaseResultItemEditControl CreateResultEditor() => new();

    protected virtual bool IsFinishedResultProtected()
    {
        TestRun? aTestRun = PlannedTestCaseResultItem.PlannedTestCase.TestRun;
        // && binds tighter than ||: any imported run is protected; a finished run is protected
        // only when the project forbids editing finished runs; a missing run never is.
        return aTestRun is not null
               && (aTestRun.VendorImportSource is not null
                   || aTestRun.State == TestRunState.Finished
                   && !PlannedTestCaseResultItem.Project.Settings.CanEditFinishedTestRuns);
    }

    protected virtual void UpdateResultAttachmentCount()
        => editControl.AttachmentsControl.UpdateAttachmentCount();

    protected virtual void StoreResultEditor() => editControl.CoreStore();
    #region Controls declaration

    private System.ComponentModel.IContainer components;
    private MySimpleButton buttonCancel;
    private MySimpleButton buttonOK;
    private PlannedTestCaseResultItemEditControl editControl;
    private BarManager barManager;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarButtonItem buttonMenuImport;
    private BarButtonItem buttonMenuLink;
    private FormBottomPanel formBottomPanel1;
    private TablePanel resultDialogActionsTablePanel;
    private LabelControl _resultPrerequisiteNotice;
    /// <summary>
    /// Result of the latest assessment; decides whether the pre-block state may be recaptured.
    /// </summary>
    private bool _resultPrerequisiteBlocked;
    /// <summary>
    /// Read-only state the editor had before a prerequisite block forced it on.
    /// </summary>
    private bool _resultReadOnlyBeforePrerequisites;

    #endregion Controls declaration

    private static string DescribeImportedEvidence(
      string source,
      VendorImportedExecution evidence)
    {
        ResourceManager rm = Properties.Resources.ResourceManager;
        // The outcome text is looked up by appending the enum name to a fixed resource key prefix.
        string outcome = rm.GetString("VendorImportedOutcome" + evidence.Outcome.ToString(), CultureInfo.CurrentUICulture);
        // Fills the notice template with source, outcome and execution time, in that order, the
        // time converted to UTC and shown with the short "g" pattern.
        return string.Format(CultureInfo.CurrentCulture, rm.GetString("VendorImportedExecutionNotice", CultureInfo.CurrentUICulture), source, outcome, evidence.ExecutedUtc.UtcDateTime.ToString("g", CultureInfo.CurrentCulture));
    }
}
