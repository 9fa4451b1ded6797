/*
 * Builds its whole layout in code: a two-column table of labelled inputs above a bottom panel
 * holding the send and cancel buttons. On load it sizes itself and fills the checklist with test
 * containers as an indented tree (only when containers are enabled), followed by the root test
 * plans. Sending checks the inputs, passes the receivers and the checked IDs to the user
 * controller under a wait cursor, and closes with OK only after that call returns.
 */
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.WebAccess;

/// <summary>
/// Invites people to the project's web access: each receiver gets a tester user with access to the chosen test
/// containers and test plans, and an e-mail whose {ProjectName}, {LoginUrl}, {ReceiverEMailAddress} and
/// {ReceiverPassword} are filled in (<see cref="UserController.SendInvitationEMailMessages"/>).
/// </summary>
public class GenerateWebAccessNotificationWizardForm : ExtendedFormBase
{
    private readonly TextBox _receivers = new() { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical };
    private readonly CheckedListBox _access = new() { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
    private readonly TextBox _subject = new() { Dock = DockStyle.Fill, Text = Resources.WebAccessInvitationSubject };
    private readonly TextBox _body = new() { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, Text = Resources.WebAccessInvitationBody };
    private readonly FormBottomPanel _bottom = new();

    public GenerateWebAccessNotificationWizardForm()
    {
        var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        // The label column is as wide as its widest label, and the input column takes the rest of
        // the width.
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        // The percent rows (25, 35 and 40) add up to 100 and share whatever height the auto-sized
        // subject row leaves.
        addRow(table, Resources.WebAccessInvitationReceivers, _receivers, new RowStyle(SizeType.Percent, 25));
        addRow(table, Resources.WebAccessInvitationAccess, _access, new RowStyle(SizeType.Percent, 35));
        addRow(table, Resources.WebAccessInvitationSubjectLabel, _subject, new RowStyle(SizeType.AutoSize));
        addRow(table, Resources.WebAccessInvitationBodyLabel, _body, new RowStyle(SizeType.Percent, 40));

        var sendButton = new Button { Text = Resources.WebAccessInvitationSend };
        sendButton.Click += (_, _) => send();
        var cancelButton = new Button { Text = Resources.SR_Cancel, DialogResult = DialogResult.Cancel };
        _bottom.Controls.Add(sendButton);
        _bottom.Controls.Add(cancelButton);
        Controls.Add(table);
        Controls.Add(_bottom);
        CancelButton = cancelButton;
        Text = Resources.WebAccessInvitationCaption;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        // Measured after both buttons were added. OnLoad adds this height to the client size, so
        // the table keeps its full height.
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
    }

    private static void addRow(TableLayoutPanel table, string label, Control control, RowStyle style)
    {
        table.RowStyles.Add(style);
        // Adding the label before the control fills each two-column row from left to right.
        table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top, Margin = new Padding(3, 6, 3, 3) });
        table.Controls.Add(control);
    }

    /// <summary>One test container or test plan to give access to, indented by its level.</summary>
    private sealed record AccessItem(bool IsTestPlan, int ID, string Title, int Level)
    {
        /// <summary>
        /// Indents four spaces per level, so an item at level 2 shows its title after eight spaces.
        /// </summary>
        public override string ToString() => new string(' ', Level * 4) + Title;
    }

    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        var project = MainHost.Current.CurrentProject;
        // With containers disabled, plans inside containers are never listed, because only
        // addContainer reaches them.
        if (project.Settings.TestContainersEnabled)
            foreach (var container in project.TestContainerManager.GetRootTestContainers().OrderBy(x => x.OrderPosition).ThenBy(x => x.ID))
                addContainer(container, 0);
        foreach (var testPlan in project.TestPlanManager.GetAllRootTestPlans().OrderBy(x => x.OrderPosition).ThenBy(x => x.ID))
            _access.Items.Add(new AccessItem(true, testPlan.ID, testPlan.TitleIntelligent, 0));
    }

    private void addContainer(TestContainer container, int level)
    {
        _access.Items.Add(new AccessItem(false, container.ID, container.TitleIntelligent, level));
        // Siblings are ordered by OrderPosition and then by ID. Child containers and their
        // subtrees come before this container's own plans, which are one level deeper.
        foreach (var child in container.ChildTestContainers.OrderBy(x => x.OrderPosition).ThenBy(x => x.ID))
            addContainer(child, level + 1);
        foreach (TestPlan testPlan in container.ChildTestPlans.OrderBy(x => x.OrderPosition).ThenBy(x => x.ID))
            _access.Items.Add(new AccessItem(true, testPlan.ID, testPlan.TitleIntelligent, level + 1));
    }

    private void send()
    {
        // Spaces also separate entries. For example, "a, b\nA" gives three entries, and the
        // case-insensitive Distinct keeps only "a" and "b".
        var receivers = _receivers.Text.Split(new[] { '\r', '\n', ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(r => r.Trim()).Where(r => r.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        var selected = _access.CheckedItems.Cast<AccessItem>().ToList();
        // The first failing check decides the message: no receivers, then no checked item, then a
        // subject or body that is empty after trimming.
        var error = receivers.Length == 0 ? Resources.WebAccessInvitationNoReceivers
            : selected.Count == 0 ? Resources.WebAccessInvitationNoAccess
            : _subject.Text.Trim().Length == 0 || _body.Text.Trim().Length == 0 ? Resources.WebAccessInvitationNoText
            : null;
        if (error != null)
        {
            MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(this))
        {
            // Checked items are split by IsTestPlan into two ID arrays. An exception thrown here
            // skips setting DialogResult, so the form stays open.
            new UserController(MainHost.Current.CurrentProject).SendInvitationEMailMessages(new InvitationEMailSendingInformation
            {
                ReceiverEMailAddresses = receivers,
                MessageSubject = _subject.Text.Trim(),
                MessageBody = _body.Text.Trim(),
                AccessToTestContainerIDs = selected.Where(i => !i.IsTestPlan).Select(i => i.ID).ToArray(),
                AccessToTestPlanIDs = selected.Where(i => i.IsTestPlan).Select(i => i.ID).ToArray()
            });
        }
        // Setting DialogResult closes the modal form with OK.
        DialogResult = DialogResult.OK;
    }

    protected override void OnLoad(EventArgs e)
    {
        // 620 by 520 logical units are scaled to the current DPI. The lists are filled before
        // base.OnLoad, so Load handlers already see the items.
        ClientSize = new Size(LogicalToDeviceUnits(620), LogicalToDeviceUnits(520) + _bottom.Height);
        InitiallyFillLists();
        base.OnLoad(e);
    }
}
