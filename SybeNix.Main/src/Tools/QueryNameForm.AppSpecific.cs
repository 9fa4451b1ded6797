using ExtendedControlsLibrary.Skinning.Hyperlinks;
using ExtendedControlsLibrary.Win32;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime;

namespace SybeNix.Main.Tools;

public partial class QueryNameForm : ExtendedFormBase
{
    public QueryNameForm()
    {
        InitializeComponent();
        ResourceButtonSizes.Bind(
            typeof(QueryNameForm),
            [buttonOK, buttonCancel],
            updateHandleStyles: true,
            refreshButtonsWhenResizing: true);
    }

    public string Value
    {
        // The getter trims but the setter stores text as given, so setting " a " reads back as
        // "a".
        get => nameTextBox.Text.Trim();
        set => nameTextBox.Text = value;
    }

    public string Label
    {
        get => nameTextBox.CueText.Trim();
        set => nameTextBox.CueText = value;
    }

    public override void UpdateUI()
    {
        base.UpdateUI();

        // Whitespace-only input counts as empty and leaves OK disabled; this runs on every text
        // change.
        buttonOK.Enabled = nameTextBox.Text.Trim().Length > 0;
    }

    private void QueryNameForm_Load(object sender, EventArgs e)
    {
        WinFormsPersistanceHelper.RestoreState(this);
        ResourceWidth.Apply(this, typeof(QueryNameForm), new Size(362, 108));

        CenterToParent();
        InitiallyFillLists();
        FillItemToControls();
        UpdateUI();
    }

    private void QueryNameForm_FormClosing(object sender, FormClosingEventArgs e)
    {
    }

    private void QueryNameForm_Shown(object sender, EventArgs e)
    {
        // This runs in Shown, after Load has restored state and applied the width, so the footer
        // is measured at the final font.
        NormalizeQueryFooter();
        nameTextBox.Focus();
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        if (IsHandleCreated && !IsDisposed)
        {
            // The footer work is queued so it runs after the font change has reached the child
            // controls. The handle check is needed because BeginInvoke requires a handle. Disposal
            // is checked again because the form can close before the queued call runs.
            BeginInvoke(new Action(() =>
            {
                if (!IsDisposed)
                {
                    NormalizeQueryFooter();
                }
            }));
        }
    }

    private void NormalizeQueryFooter()
    {
        // Fonts are set before MeasureGroup so the buttons are sized for the current font.
        footerTablePanel.Font = Font;
        buttonOK.Font = buttonCancel.Font = Font;
        ResourceButtonSizes.MeasureGroup(typeof(QueryNameForm), [buttonOK, buttonCancel], true, null, true);
        formBottomPanel1.NormalizeFooterLayout();
    }

    private void nameTextBox_TextChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }
}
