using System;
using System.ComponentModel;
using ExtendedControlsLibrary.General.Base;
using ExtendedControlsLibrary.General.UIUpdating;
using DesignModeHelper = ExtendedControlsLibrary.DesignModeHelper;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using DevExpress.XtraTab;
using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.Helper.Base;

/// <summary>
/// The base of the desktop client's dialogs. On load it restores the saved window state and updates the
/// controls; on closing it saves the window state. A derived form
/// overrides the steps it needs and calls <see cref="PerformUpdateUI"/> when its input changes.
/// </summary>
public class ExtendedFormBase : DevExpressXtraFormBase
{
    private bool _updatingUI;

    public ExtendedFormBase()
    {
        if (WantSetGlobalIcon && !DesignModeHelper.IsDesignMode && Application.OpenForms.Count > 0 && Application.OpenForms[0] is Form main && main.Icon != null)
        {
            Icon = main.Icon;
        }
    }

    /// <summary>Decides whether an update request is processed (none while the form is going away).</summary>
    public UpdateUIController UuiController { get; } = new();

    /// <summary>Whether the form takes the main window's icon.</summary>
    protected virtual bool WantSetGlobalIcon => true;

    /// <summary>Whether a modal form may be maximised.</summary>
    protected virtual bool AllowModalMaximize => false;

    protected override void OnLoad(EventArgs e)
    {
        // The forms fill their lists and show their item themselves (their Load handlers call both).
        if (!DesignMode)
        {
            RestoreState();
            if (!AllowModalMaximize && Modal) MaximizeBox = false;
        }
        base.OnLoad(e);
        if (!DesignMode) PerformUpdateUI();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // A closing handler's failure (a result folder that no file browser opens) is reported and the form
        // closes, as a failure leaving .NET's ShowDialog does; Mono raises these events inside the DialogResult
        // setter, where the failure would leave the dialog half closed and its owner disabled.
        try { base.OnFormClosing(e); }
        catch (Exception x) when (Modal) { Application.OnThreadException(x); }
        if (!e.Cancel && !DesignMode) PersistState();
    }

    /// <summary>Fills the drop-down lists once, before the item is shown.</summary>
    protected virtual void InitiallyFillLists() { }

    /// <summary>Shows the edited item in the controls.</summary>
    protected virtual void FillItemToControls() { }

    /// <summary>Writes the controls back into the edited item.</summary>
    protected virtual void FillControlsToItem() { }

    /// <summary>
    /// Keeps an item's information tab page only for a user who shows information pages (a user setting); true when it stays.
    /// </summary>
    public static bool CheckHideInformationTabPage(DevExpress.XtraTab.XtraTabPage informationTabPage)
    {
        var show = SybeNix.Main.AppHost.MainHost.Current.CurrentUser?.ProjectSettings.ShowInformationTabPages ?? false;
        informationTabPage.PageVisible = show;
        return show;
    }

    /// <summary>Shows the item's technical information (ID, type …) in the grid.</summary>
    public static void BindInformationsToPropertyGrid(object item, SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid)
    {
        // An item that gives no information of its own (the host, the options) shows its properties.
        if (item is not SybeNix.Runtime.Code.BusinessLogic.IPropertyGridInformationProvider provider)
        {
            propertyGrid.SelectedObject = item;
            return;
        }
        var information = new SybeNix.Runtime.Code.Sys.Properties.ExtendedPropertyTable();
        provider.AddToPropertyGrid(information);
        propertyGrid.SelectedObject = information;
    }

    /// <summary>Whether the controls may change the item (the current user may write it).</summary>
    public virtual bool ControlsAreWritable(DBObjectBase item) => true;

    /// <summary>Saves the window's size and position.</summary>
    protected virtual void PersistState() => WinFormsPersistanceHelper.SaveState(this);

    /// <summary>Restores the window's size and position; true when a saved state was found.</summary>
    protected virtual bool RestoreState() => WinFormsPersistanceHelper.RestoreState(this).DidMoveForm;

    /// <summary>Enables and fills the controls for the current input.</summary>
    public virtual void UpdateUI() { }

    public virtual void DoUpdateUI(UpdateUIInformation information) => UpdateUI();

    /// <summary>Runs <see cref="DoUpdateUI"/> unless an update is already running.</summary>
    public void PerformUpdateUI(UpdateUIInformation information = null)
    {
        if (_updatingUI || IsDisposed) return;
        _updatingUI = true;
        try { DoUpdateUI(information); }
        finally { _updatingUI = false; }
    }

    // Window-state helpers of split containers and other controls, shared by forms and user controls.
    public static void SaveState(Control control) => WinFormsPersistanceHelper.SaveState(control);
    public static void SaveState(Control control, SaveInformation information) => WinFormsPersistanceHelper.SaveState(control, information?.AdditionalPrefix);
    public static RestoreResult RestoreState(Control control) => WinFormsPersistanceHelper.RestoreState(control);
    public static RestoreResult RestoreState(Control control, RestoreInformation information) => WinFormsPersistanceHelper.RestoreState(control, information);

    // The optional tab pages of the edit forms: each is hidden when it has nothing to show.

    /// <summary>Keeps the attributes page only when the project uses attributes and shows them on tabs.</summary>
    public static void CheckHideAttributesTabPage(XtraTabPage page)
    {
        var settings = MainHost.Current.CurrentProject?.Settings.SettingsAttributeStyles;
        if (settings == null || !settings.AttributesEnabled || !settings.AttributeTabsEnabled) HideTabPage(page);
    }

    /// <summary>Keeps the bug-tracker page only when a bug-tracker module is enabled.</summary>
    public static void CheckHideBugTrackerTabPage(XtraTabPage page) => CheckHideBugTrackerOnlyTabPage(page);

    /// <summary>Keeps the bug-tracker page only when a bug-tracker module is enabled; true when it stays.</summary>
    public static bool CheckHideBugTrackerOnlyTabPage(XtraTabPage page)
    {
        if (MainHost.Current.BugTrackerModule?.IsEnabled == true) return true;
        HideTabPage(page);
        return false;
    }

    /// <summary>Keeps the permissions page while it is still on its tab control (the edit-permission check removes it); true when it stays.</summary>
    public static bool CheckHidePermissionsTabPage(XtraTabPage page)
    {
        if (page.TabControl != null && page.TabControl.TabPages.Contains(page)) return true;
        HideTabPage(page);
        return false;
    }

    private static void HideTabPage(XtraTabPage page) => page.PageVisible = false;

    // The settings dialogs list their tab pages in a side list instead of the tab strip.
    private BaseListBoxControl _navigationListBox;

    /// <summary>Hides the tab strip and lists the visible pages in the side list; selecting an entry shows its page.</summary>
    public void PutTabNavigationToListView(XtraTabControl tabControl, BaseListBoxControl listBox)
    {
        _navigationListBox = listBox;
        ((TabControl)tabControl).Appearance = TabAppearance.FlatButtons;
        tabControl.ItemSize = new Size(0, 1);
        tabControl.SizeMode = TabSizeMode.Fixed;
        listBox.DisplayMember = nameof(XtraTabPage.Text);
        listBox.Items.Clear();
        foreach (var page in tabControl.TabPages) if (page.PageVisible) listBox.Items.Add(page);
        listBox.SelectedIndex = listBox.Items.IndexOf(tabControl.SelectedTabPage);
        listBox.SelectedIndexChanged += (_, _) => RefreshTabNavigationFromSelection(tabControl, listBox);
    }

    /// <summary>Shows the page of the side list's selected entry.</summary>
    public void RefreshTabNavigationFromSelection(XtraTabControl tabControl, BaseListBoxControl listBox)
    {
        if (listBox.SelectedItem is XtraTabPage page) tabControl.SelectedTabPage = page;
    }

    private string TabPageSelectorKey => $"{Name}.TabPageSelector";

    /// <summary>Stores the selected page of the side navigation under the form's name.</summary>
    public void SaveTabPageSelector()
    {
        if (_navigationListBox != null) PersistanceHelper.SaveValue(TabPageSelectorKey, _navigationListBox.SelectedIndex);
    }

    /// <summary>Selects the page of the side navigation stored by <see cref="SaveTabPageSelector"/>.</summary>
    public void RestoreTabPageSelector()
    {
        if (_navigationListBox == null) return;
        var index = Convert.ToInt32(PersistanceHelper.RestoreValue(TabPageSelectorKey, _navigationListBox.SelectedIndex));
        if (index >= 0 && index < _navigationListBox.Items.Count) _navigationListBox.SelectedIndex = index;
    }
}

/// <summary>Decides whether an update request is processed.</summary>
public sealed class UpdateUIController
{
    public bool ShouldProcess(UpdateUIInformation information) => !AppHost.MainHost.Current.IsExiting;
}

/// <summary>Where a control's saved state is stored (its key's extra prefix).</summary>
public class SaveInformation
{
    public string AdditionalPrefix { get; set; }
}
