/*
 * A modal dialog lets the user pick one test case from either a tree or a list, each on its own
 * tab page. The selected tab decides which control supplies both the result and the OK state. Tab
 * switches, selection changes and each control's update requests all lead to UpdateUI, which
 * re-evaluates OK against the active control. A DPI-scaled default size is applied on load,
 * persisted window state is restored over it, and that state is saved again on closing.
 */
using ExtendedControlsLibrary.Specialized;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;

namespace SybeNix.Main.TestUnitsAndCases.TestCases.Select;

/// <summary>
/// Picks one test case, from the test unit tree or from the filtered list (the page shown is the one used), as a
/// requirement chapter is linked to a test case; <see cref="SelectedItem"/> is set only after OK.
/// </summary>
public class TestCaseSelectionForm : ExtendedFormBase
{
    private readonly TestCaseSelectTreeControl _tree = new() { Dock = DockStyle.Fill, AutoInitialize = true };
    private readonly TestCaseSelectListControl _list = new() { Dock = DockStyle.Fill, AutoInitialize = true };
    private readonly TabControl _tabs = new() { Dock = DockStyle.Fill };
    private readonly Button _buttonOK = new() { Text = Resources.OK, DialogResult = DialogResult.OK };
    private readonly FormBottomPanel _bottom = new();

    public TestCaseSelectionForm()
    {
        var treePage = new TabPage(Resources.TestCaseSelectionTree);
        treePage.Controls.Add(_tree);
        var listPage = new TabPage(Resources.TestCaseSelectionList);
        listPage.Controls.Add(_list);
        _tabs.TabPages.Add(treePage);
        _tabs.TabPages.Add(listPage);
        // All five hooks funnel into UpdateUI, so OK always reflects the page now in front, not
        // the page where the pick was made.
        _tabs.SelectedIndexChanged += (_, _) => UpdateUI();
        _tree.NeedUpdateUI.Add((_, _) => UpdateUI());
        _list.NeedUpdateUI.Add((_, _) => UpdateUI());
        _tree.SelectionChanged += (_, _) => UpdateUI();
        _list.SelectionChanged += (_, _) => UpdateUI();

        var cancelButton = new Button { Text = Resources.SR_Cancel, DialogResult = DialogResult.Cancel };
        _bottom.Controls.Add(_buttonOK);
        _bottom.Controls.Add(cancelButton);
        Controls.Add(_tabs);
        Controls.Add(_bottom);
        AcceptButton = _buttonOK;
        CancelButton = cancelButton;
        Text = Resources.TestCaseSelectionCaption;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
    }

    /// <summary>
    /// Index 0 is the tree only because its page is added first; any other index, including -1 with
    /// no page selected, falls to the list. Reordering the pages means changing this test.
    /// </summary>
    private ITestCaseSelectControl selectControl => _tabs.SelectedIndex == 0 ? _tree : _list;

    /// <summary>The chosen test case; null unless the dialog was closed with OK.</summary>
    public TestCaseHolder SelectedItem => DialogResult == DialogResult.OK ? selectControl.SelectedItem : null;

    public override void UpdateUI()
    {
        base.UpdateUI();
        // OK follows the active control's CheckCount, so switching to a tab with nothing checked
        // disables OK even if the other tab has a pick.
        _buttonOK.Enabled = selectControl.CheckCount > 0;
    }

    protected override void OnLoad(EventArgs e)
    {
        // The default is set before RestoreState so that a saved size can override it; at 150%
        // scaling, 532×552 becomes 798×828 pixels.
        ClientSize = LogicalToDeviceUnits(new Size(532, 552));
        WinFormsPersistanceHelper.RestoreState(this);
        base.OnLoad(e);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        WinFormsPersistanceHelper.SaveState(this);
        base.OnFormClosing(e);
    }
}
