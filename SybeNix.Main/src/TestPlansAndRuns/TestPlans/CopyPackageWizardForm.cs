/*
 * Public entry point of the copy wizard. The constructor builds the designer controls and then the
 * runtime layout. Initialize loads the container to copy and resets per-attempt state. After the
 * dialog closes, the caller reads CopiedItem and ParentItem. UpdateUI is where enabled state and
 * page navigation are derived from the flags and inputs; a call made while it is already running
 * returns immediately. Closing is vetoed while state is being gathered or the copy is running.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDateEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.TestPlansAndRuns.TestPlans;

/// <summary>
/// A wizard for copying a test container to another location.
/// </summary>
public partial class CopyPackageWizardForm : ExtendedFormBase
{
    /// <summary>
    /// Loads the given test container to be copied.
    /// </summary>
    public void Initialize(TestContainer elementToArchive)
    {
        // Ignored while busy, after a successful copy, or once disposed, so a form that has
        // produced a copy cannot be loaded again.
        if (_packageRunning || _packageBinding || _packageAccepted || IsDisposed)
            return;

        ArgumentNullException.ThrowIfNull(elementToArchive, nameof(elementToArchive));

        // Ready stays false while the selector loads. If anything throws, finally clears binding
        // but ready stays false, so Next remains blocked.
        _packageBinding = true;
        _packageReady = false;
        UpdateUI();

        try
        {
            var title = ReadPackageTitle(elementToArchive);
            // The default new name is the resource format applied to the source title.
            var copyTitle = string.Format(Properties.Resources.CopyNewTestContainerOrTestPlanWizardForm_FillItemToControls__0___Copy_, title);
            testContainerSelectControl.ShowProjectRootNode = true;
            testContainerSelectControl.Initialize(elementToArchive, TestContainerTypes.AllowAll, TestContainerSelectControl.TestPlanHandling.HideTestPlans, TestContainerSelectControl.SelectionHandling.SingleSelect);

            _elementToCopy = elementToArchive;
            elementToArchiveNameTextBox.Text = title;
            newElementNameTextBox.Text = copyTitle;
            _exception = null;
            CopiedItem = null;
            _completedParent = null;
            errorTextMemoEdit.Text = string.Empty;
            _packageCancellationRequested = false;
            // Reset so the tree root expands again the next time the destination page is shown.
            _didExpandRootNode = false;
            DialogResult = DialogResult.None;
            wizardControl.SelectedPage = welcomeWizardPage;
            _packageReady = true;
        }
        finally
        {
            _packageBinding = false;
            UpdateUI();
        }
    }

    /// <summary>
    /// Simply update UI on loading.
    /// </summary>
    private void CopyPackageWizardForm_Load(object sender, EventArgs e) => UpdateUI();

    /// <summary>
    /// Applies responsive size class policy and centers the dialog on its parent.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // The saved size is restored through WizardOriginalSize with RestoreState. The form is
        // then centred, and the metrics and UI are updated.
        WizardOriginalSize.Load(this, typeof(CopyPackageWizardForm), new Size(579, 424), RestoreState);
        CenterToParent();
        UpdatePackageMetrics();
        UpdateUI();
    }

    /// <summary>
    /// Defers closure while binding or running and otherwise persists its state.
    /// </summary>
    private void CopyPackageWizardForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Also vetoes while the worker is still busy after its flags have been cleared.
        if (_packageBinding || _packageRunning || progressBackgroundWorker.IsBusy)
        {
            e.Cancel = true;
            DialogResult = DialogResult.None;
            return;
        }

        // State is persisted only when the close actually goes ahead.
        PersistState();
    }

    /// <summary>
    /// Instantiates a wizard for copying a test container.
    /// </summary>
    public CopyPackageWizardForm()
    {
        // Order matters: the controls must exist before the layout is built, and the layout before
        // UpdateUI.
        InitializeComponent();
        InitializePackageLayout();
        UpdateUI();
    }

    /// <summary>
    /// The newly created test container.
    /// </summary>
    public TestContainer CopiedItem { get; private set; }

    /// <summary>
    /// The parent of the newly created test container.
    /// </summary>
    public TestContainer ParentItem
    {
        get
        {
            // After acceptance, the parent of the accepted attempt is returned. Before that, the
            // live selection is returned, which is null when the selection is not a TestContainer.
            if (_packageAccepted)
                return _completedParent;

            return testContainerSelectControl.SelectedItem as TestContainer;
        }
    }

    /// <summary>
    /// Disables commands and selected controls while an attempt is collecting or preserving state.
    /// </summary>
    public override void UpdateUI()
    {
        if (IsDisposed || Disposing || wizardControl == null || _updatingPackageUi)
            return;

        _updatingPackageUi = true;
        try
        {
        base.UpdateUI();

        // Idle means the form is ready, not binding and not running.
        var idle = _packageReady && !_packageBinding && !_packageRunning;
        progressWizardPage.AllowCancel = !_packageCancellationRequested;
        newElementNameTextBox.Enabled = testContainerSelectControl.Enabled = idle;
        copyOnlyFailedTestCasesCheckBox.Enabled = startDateCheckBox.Enabled = endDateCheckBox.Enabled = idle;
        startDateEdit.Enabled = idle && startDateCheckBox.Checked;
        endDateEdit.Enabled = idle && endDateCheckBox.Checked;
        welcomeWizardPage.AllowNext = idle;
        destinationNameWizardPage.AllowBack = idle;
        destinationNameWizardPage.AllowNext = idle && !string.IsNullOrWhiteSpace(newElementNameTextBox.Text);
        destinationWizardPage.AllowBack = idle;
        destinationWizardPage.AllowNext = idle && testContainerSelectControl.CheckCount == 1;
        optionsWizardPage.AllowBack = idle;
        // Start on the options page needs a non-blank name and exactly one checked destination,
        // matching the guard in doExport.
        optionsWizardPage.AllowNext = idle && destinationNameWizardPage.AllowNext && destinationWizardPage.AllowNext;
        progressWizardPage.AllowBack = progressWizardPage.AllowNext = false;
        successWizardPage.AllowBack = successWizardPage.AllowNext = false;
        // Back from the error page is allowed whenever no attempt is being gathered or run.
        errorOccurredWizardPage.AllowBack = !_packageRunning && !_packageBinding;
        errorOccurredWizardPage.AllowNext = false;
        optionsButton.Enabled = _exception != null && !_packageRunning;
        }
        finally
        {
            _updatingPackageUi = false;
        }
    }
}
