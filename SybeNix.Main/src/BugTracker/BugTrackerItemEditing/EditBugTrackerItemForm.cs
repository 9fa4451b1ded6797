/*
 * Hosts an EditBugTrackerItemControl in a dialog with OK and Cancel. The caller passes the
 * settings, field definitions, summary, description and attachments in through
 * SetAdvancedSettings, shows the dialog, and after OK reads the results back through the Get
 * methods. Clicking OK first has the control store its input. The control's update requests re-run
 * UpdateUI, which keeps OK disabled until the required fields are filled. On load the form sizes
 * itself and initializes the control before the base restores the window state and runs the first
 * UI update.
 */
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;

namespace SybeNix.Main.BugTracker.BugTrackerItemEditing;

/// <summary>
/// The entry form of a bug-tracker issue: the fields that the tracker's settings configure, in an
/// <see cref="EditBugTrackerItemControl"/>. OK is possible once every required field is filled; the values are then
/// taken from the form.
/// </summary>
public class EditBugTrackerItemForm : ExtendedFormBase
{
    private readonly EditBugTrackerItemControl _editControl = new() { Dock = DockStyle.Fill };
    private readonly Button _buttonOK = new() { Text = Resources.OK, DialogResult = DialogResult.OK };
    private readonly FormBottomPanel _bottom = new();

    public EditBugTrackerItemForm()
    {
        var cancelButton = new Button { Text = Resources.SR_Cancel, DialogResult = DialogResult.Cancel };
        // The click handler makes the control store its input, so the Get methods return the
        // entered values once the dialog has returned OK.
        _buttonOK.Click += (_, _) => _editControl.StoreToItem();
        _bottom.Controls.Add(_buttonOK);
        _bottom.Controls.Add(cancelButton);
        Controls.Add(_editControl);
        Controls.Add(_bottom);
        AcceptButton = _buttonOK;
        CancelButton = cancelButton;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        // The footer's height comes from its preferred size with both buttons added, and OnLoad
        // adds it to the client height.
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
        // Change notifications from the control call UpdateUI directly, so OK's enabled state
        // follows each edit of a required field.
        _editControl.NeedUpdateUI.Add((_, _) => UpdateUI());
    }

    /// <inheritdoc cref="EditBugTrackerItemControl.SetAdvancedSettings"/>
    public void SetAdvancedSettings(bool isNew, Dictionary<string, string> advancedSettings, ConfigureBugEnteringFieldInfoCollection bugEnteringFieldInfos,
        string summary, string description, AttachmentCollection attachments, IBugTrackerAware bugTrackerAware)
    {
        // A new issue gets the adding title, and an existing one gets the details title.
        Text = isNew ? Resources.AddingIssue : Resources.IssueDetails;
        _editControl.SetAdvancedSettings(isNew, advancedSettings, bugEnteringFieldInfos, summary, description, attachments, bugTrackerAware);
    }

    public Dictionary<string, string> GetAdvancedSettings() => _editControl.GetAdvancedSettings();

    public string GetSummary() => _editControl.GetSummary();

    public string GetDescription() => _editControl.GetDescription();

    public AttachmentCollection GetAttachments() => _editControl.GetAttachments();

    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        _editControl.Initialize();
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        // OK stays disabled while any required field is empty, so an incomplete issue cannot be
        // accepted.
        _buttonOK.Enabled = _editControl.AreAllRequiredFieldsFilled();
    }

    protected override void OnLoad(EventArgs e)
    {
        // The 560 by 480 logical size is scaled for the display, and the footer is added below it;
        // at 150 % scaling the width is 840 pixels.
        ClientSize = new Size(LogicalToDeviceUnits(560), LogicalToDeviceUnits(480) + _bottom.Height);
        // The control is initialized before base.OnLoad, because the base's first UI update checks
        // the required fields.
        FillItemToControls();
        base.OnLoad(e);
    }
}
