using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;

namespace SybeNix.Main.Project.HtmlEditorTextModules;

/// <summary>
/// The project's text modules (HTML snippets the editors insert, by category), to add, edit and delete on the project
/// settings' page; each one is edited in an <see cref="HtmlEditorTextModuleEditForm"/> on a copy, stored on OK.
/// </summary>
public class HtmlEditorTextModulesControl : ExtendedUserControlBase
{
    private readonly ListView _list = new() { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
    private readonly Button _newButton = new() { Text = Resources.TextModulesNew, AutoSize = true };
    private readonly Button _editButton = new() { Text = Resources.TextModulesEdit, AutoSize = true };
    private readonly Button _deleteButton = new() { Text = Resources.TextModulesDelete, AutoSize = true };
    private bool _initialized;

    public HtmlEditorTextModulesControl()
    {
        _list.Columns.Add(Resources.TextModulesName, 200);
        _list.Columns.Add(Resources.TextModulesCategory, 150);
        _list.Columns.Add(Resources.TextModulesText, 300);
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.LeftToRight };
        buttons.Controls.AddRange([_newButton, _editButton, _deleteButton]);
        Controls.Add(_list);
        Controls.Add(buttons);
        _newButton.Click += (_, _) => edit(new HtmlEditorTextModuleController(MainHost.Current.CurrentProject).CreateNewHtmlEditorTextModule());
        _editButton.Click += (_, _) => edit(selected);
        _list.DoubleClick += (_, _) => { if (selected != null) edit(selected); };
        _deleteButton.Click += (_, _) => delete();
        _list.SelectedIndexChanged += (_, _) => UpdateUI();
        VisibleChanged += (_, _) =>
        {
            // The list is read the first time the page is shown.
            if (Visible && !_initialized && !ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                _initialized = true;
                refill();
            }
        };
    }

    private HtmlEditorTextModule selected => _list.SelectedItems.Count == 1 ? (HtmlEditorTextModule)_list.SelectedItems[0].Tag : null;

    private void refill()
    {
        _list.Items.Clear();
        foreach (var module in new HtmlEditorTextModuleController(MainHost.Current.CurrentProject).GetHtmlEditorTextModules())
            _list.Items.Add(new ListViewItem([module.Name, module.CategoryUserReadable, module.HtmlExcerptUserReadable]) { Tag = module });
        UpdateUI();
    }

    private void edit(HtmlEditorTextModule module)
    {
        // The form edits a copy, so Cancel leaves the stored module as it was.
        var copy = (HtmlEditorTextModule)module.Clone();
        using var form = new HtmlEditorTextModuleEditForm();
        form.Initialize(copy);
        if (form.ShowDialog(this) != DialogResult.OK) return;
        module.CopyFrom(copy, Runtime.Code.BusinessLogic.Attributes.AttributeMaterialization.Leave);
        module.Store();
        refill();
    }

    private void delete()
    {
        var module = selected;
        if (module == null || MessageBox.Show(this, string.Format(Resources.TextModulesConfirmDelete, module.Name), Resources.TextModulesDelete,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
        module.Delete();
        refill();
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        _editButton.Enabled = _deleteButton.Enabled = selected != null;
    }
}
