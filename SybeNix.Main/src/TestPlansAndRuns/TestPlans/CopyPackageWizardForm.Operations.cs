/*
 * Runs the copy on a BackgroundWorker and turns its outcome into the form's result. doExport
 * checks the inputs, captures them into a WorkerInformation under the binding flag, shows the
 * progress page and starts the worker. DoWork calls CopyPackage, ProgressChanged updates the
 * progress label, and RunWorkerCompleted either closes with Cancel, shows the error page, or
 * stores CopiedItem and closes with OK. The protected virtual members wrap the outside
 * dependencies, such as the host's project and user, the message box, the copy controller and the
 * error windows, so a derived form can replace them.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.TestPlansAndRuns.TestPlans;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
partial class CopyPackageWizardForm
{
    /// <summary>
    /// Called from InitializeComponent inside the base constructor, so an override runs before a
    /// derived constructor's body.
    /// </summary>
    protected virtual TestContainerSelectControl CreatePackageSelector() => new();

    protected virtual string ReadPackageTitle(TestContainer item) => item.TitleIntelligent;

    protected virtual Project ReadPackageSourceProject(TestContainer item) => item.Project;

    protected virtual Project ReadPackageDestinationProject() => MainHost.Current.CurrentProject;

    protected virtual User ReadPackageUser() => MainHost.Current.CurrentUser;

    /// <summary>
    /// Returns true only for Yes. The default button is No.
    /// </summary>
    protected virtual bool ConfirmPackageCancellation() =>
        MyMessageBox.Show(new MyMessageBoxInformation
        {
            Owner = this,
            Text = Properties.Resources.SR_ConfirmCancelCopying,
            Caption = AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.YesNo,
            Icon = MessageBoxIcon.Question,
            DefaultButton = MessageBoxDefaultButton.Button2
        }) == DialogResult.Yes;

    /// <summary>
    /// The controller is built for the source project while the copy targets the destination
    /// project. The check box chooses between copying only failed test cases and copying all of
    /// them.
    /// </summary>
    protected virtual TestContainer CopyPackage(WorkerInformation ei) =>
        new TestContainerPackageController(ei.SourceProject).CopyPackage(
            ei.ElementToCopy,
            ei.DestinationProject,
            ei.NewParent,
            new TestContainerPackageCopyOptions
            {
                CloneMode = ei.CopyOnlyFailedTestCases ? TestRunCloneMode.OnlyFailedTestCases : TestRunCloneMode.AllTestCases,
                StartDate = ei.StartDate,
                EndDate = ei.EndDate,
                NewElementName = ei.NewElementName
            },
            ei.User);

    protected virtual void ShowPackageDetails(Exception error, string caption)
    {
        var trace = Logger.MakeTraceMessage(error);
        using var form = new TextBoxForm();
        form.Initialize(false, trace, caption);
        form.ShowDialog(this);
    }

    protected virtual void InspectPackageError(Exception error)
    {
        using var form = new ObjectInspectorForm(Properties.Resources.SR_ErrorForm_inspectTheUnderlyingExceptionToolStripMenuItemClick_ExceptionDetails, error);
        form.ShowDialog(this);
    }

    private void progressBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        // Cancellation is checked only before the copy starts. An exception from CopyPackage
        // reaches RunWorkerCompleted as e.Error.
        if (progressBackgroundWorker.CancellationPending)
        {
            e.Cancel = true;
            return;
        }
        e.Result = CopyPackage((WorkerInformation)e.Argument);
    }

    private void progressBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        // Progress updates are ignored after cancellation is requested, so the pending text stays
        // on screen. The label row is hidden whenever the text is empty.
        if (IsDisposed || Disposing || _packageCancellationRequested)
            return;
        progressLabel.Text = e.UserState as string ?? string.Empty;
        WizardPageLayout.SetAutoRowVisible(progressLabel, !string.IsNullOrEmpty(progressLabel.Text));
    }

    private void progressBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // The flags are cleared before any Close below, so FormClosing does not veto it.
        _packageRunning = false;
        _packageCancellationRequested = false;
        if (IsDisposed || Disposing)
            return;
        // An OperationCanceledException is treated the same as a worker cancellation: the form
        // closes with Cancel.
        if (e.Cancelled || e.Error is OperationCanceledException)
        {
            DialogResult = DialogResult.Cancel;
            Close();
            return;
        }
        if (e.Error != null)
        {
            _exception = e.Error;
            errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
            wizardControl.SelectedPage = errorOccurredWizardPage;
            UpdateUI();
            return;
        }
        CopiedItem = (TestContainer)e.Result;
        _completedParent = _packageAttempt.NewParent;
        _packageAccepted = true;
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// The guards mirror UpdateUI. A TestPlanRoot destination passes the check, but the as-cast
    /// below makes NewParent null.
    /// </summary>
    private void doExport()
    {
        if (!_packageReady
            || _packageBinding
            || _packageRunning
            || progressBackgroundWorker.IsBusy
            || string.IsNullOrWhiteSpace(newElementNameTextBox.Text)
            || testContainerSelectControl.CheckCount != 1
            || testContainerSelectControl.SelectedItem is not (TestContainer or TestPlanRoot))
            return;

        // Binding is on while the virtual readers run. If one throws, finally still clears the
        // flag, the exception propagates, and no worker starts.
        _packageBinding = true;
        UpdateUI();
        WorkerInformation attempt;

        try
        {
            attempt = new WorkerInformation
            {
                ElementToCopy = _elementToCopy,
                NewParent = testContainerSelectControl.SelectedItem as TestContainer,
                CopyOnlyFailedTestCases = copyOnlyFailedTestCasesCheckBox.Checked,
                StartDate = startDateCheckBox.Checked ? startDateEdit.DateTime : null,
                EndDate = endDateCheckBox.Checked ? endDateEdit.DateTime : null,
                NewElementName = newElementNameTextBox.Text.Trim(),
                SourceProject = ReadPackageSourceProject(_elementToCopy),
                DestinationProject = ReadPackageDestinationProject(),
                User = ReadPackageUser()
            };
        }
        finally
        {
            _packageBinding = false;
            UpdateUI();
        }

        _packageAttempt = attempt;

        // Per-attempt state is reset before the page switch so the progress and error pages start
        // empty.
        _packageRunning = true;
        _packageCancellationRequested = false;
        CopiedItem = null;
        _exception = null;
        errorTextMemoEdit.Text = progressLabel.Text = string.Empty;
        WizardPageLayout.SetAutoRowVisible(progressLabel, false);
        DialogResult = DialogResult.None;
        wizardControl.SelectedPage = progressWizardPage;
        UpdateUI();
        try
        {
            progressBackgroundWorker.RunWorkerAsync(attempt);
        }
        catch
        {
            _packageRunning = false;
            wizardControl.SelectedPage = optionsWizardPage;
            UpdateUI();
            throw;
        }
    }
}
