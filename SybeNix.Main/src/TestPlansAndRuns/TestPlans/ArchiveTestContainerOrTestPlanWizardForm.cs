/*
 * Lets the user move a test container or test plan into an archive container, either one picked
 * from the existing archives or a new one named here. Initialize must be called before the form
 * loads, because OnLoad fills the archive list using the item it was given. After that, each
 * change to the radio buttons, the archive list or the name box reruns UpdateUI to enable or
 * disable OK. OK runs archive, which creates and stores a new archive if needed, hands the move to
 * the matching controller, records the target in Archive and closes the form with OK.
 */
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.Main.TestPlansAndRuns.TestPlans;

/// <summary>
/// Moves a test container or test plan into an archive: an archive folder that exists, or a new one made at the
/// root. The item loses its permissions there (<see cref="TestContainerController.Archive"/>,
/// <see cref="TestPlanController.Archive"/>); <see cref="Archive"/> is the archive it went to.
/// </summary>
public class ArchiveTestContainerOrTestPlanWizardForm : ExtendedFormBase
{
    private readonly RadioButton _existingRadio = new() { Text = Resources.ArchiveIntoExisting, AutoSize = true, Dock = DockStyle.Top };
    private readonly ComboBox _archives = new() { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
    private readonly RadioButton _newRadio = new() { Text = Resources.ArchiveIntoNew, AutoSize = true, Dock = DockStyle.Top };
    private readonly TextBox _newName = new() { Dock = DockStyle.Top };
    private readonly Button _buttonOK = new() { Text = Resources.OK };
    private readonly FormBottomPanel _bottom = new();
    /// <summary>
    /// Set by Initialize; InitiallyFillLists uses it to leave the item out of the archive list, and
    /// archive uses it to pick the controller.
    /// </summary>
    private DBObjectBase _item;

    public ArchiveTestContainerOrTestPlanWizardForm()
    {
        var panel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12) };
        // Top-docked controls stack in reverse order of adding, so the screen shows the existing
        // radio, the list, the new radio and then the name box.
        panel.Controls.Add(_newName);
        panel.Controls.Add(_newRadio);
        panel.Controls.Add(_archives);
        panel.Controls.Add(_existingRadio);
        var cancelButton = new Button { Text = Resources.SR_Cancel, DialogResult = DialogResult.Cancel };
        _buttonOK.Click += (_, _) => archive();
        _bottom.Controls.Add(_buttonOK);
        _bottom.Controls.Add(cancelButton);
        Controls.Add(panel);
        Controls.Add(_bottom);
        AcceptButton = _buttonOK;
        CancelButton = cancelButton;
        Text = Resources.ArchiveCaption;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        MaximizeBox = false;
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
        _existingRadio.CheckedChanged += (_, _) => UpdateUI();
        _newRadio.CheckedChanged += (_, _) => UpdateUI();
        _archives.SelectedIndexChanged += (_, _) => UpdateUI();
        _newName.TextChanged += (_, _) => UpdateUI();
    }

    /// <summary>The archive the item was moved to, after OK.</summary>
    public TestContainer Archive { get; private set; }

    /// <summary>The test container or test plan to archive.</summary>
    public void Initialize(DBObjectBase item)
    {
        _item = item;
    }

    /// <summary>
    /// Wraps a container so the combo box shows its TitleIntelligent through ToString.
    /// </summary>
    private sealed record ArchiveChoice(TestContainer Container)
    {
        public override string ToString() => Container.TitleIntelligent;
    }

    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        // Only containers marked as archives are offered, and a container being archived is
        // excluded by ID so it cannot be moved into itself.
        foreach (var container in MainHost.Current.CurrentProject.TestContainerManager.GetAllTestContainersDeepFlat().Where(c => c.IsArchive && !(_item is TestContainer self && self.ID == c.ID)))
            _archives.Items.Add(new ArchiveChoice(container));
        // With zero archives the existing option is disabled and the new option is checked;
        // checking raises CheckedChanged, which runs UpdateUI.
        _existingRadio.Enabled = _archives.Items.Count > 0;
        if (_archives.Items.Count > 0) _archives.SelectedIndex = 0;
        (_archives.Items.Count > 0 ? _existingRadio : _newRadio).Checked = true;
        _newName.Text = Resources.ArchiveDefaultName;
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        _archives.Enabled = _existingRadio.Checked;
        _newName.Enabled = _newRadio.Checked;
        // With the new option, a name of only spaces trims to length 0 and keeps OK disabled.
        _buttonOK.Enabled = _existingRadio.Checked ? _archives.SelectedItem != null : _newName.Text.Trim().Length > 0;
    }

    private void archive()
    {
        var project = MainHost.Current.CurrentProject;
        // Null means the new-archive option is chosen, so the block below creates the archive.
        var archive = _existingRadio.Checked ? ((ArchiveChoice)_archives.SelectedItem).Container : null;
        if (archive == null)
        {
            archive = project.TestContainerManager.CreateNewTestContainer();
            archive.Title = _newName.Text.Trim();
            archive.IsArchive = true;
            // The new archive is stored before the item is moved into it.
            archive.Store();
        }

        // Any item that is not a test plan is cast to TestContainer.
        if (_item is TestPlan testPlan)
            new TestPlanController(project).Archive(testPlan, archive);
        else
            new TestContainerController(project).Archive((TestContainer)_item, archive);
        Archive = archive;
        DialogResult = DialogResult.OK;
    }

    protected override void OnLoad(EventArgs e)
    {
        // The 400 by 130 logical size is scaled to the screen DPI, and the bottom panel's height,
        // measured in the constructor, is added below it.
        ClientSize = new Size(LogicalToDeviceUnits(400), LogicalToDeviceUnits(130) + _bottom.Height);
        InitiallyFillLists();
        base.OnLoad(e);
    }
}
