using System;
using System.ComponentModel;
using ExtendedControlsLibrary.General.Base;
using ExtendedControlsLibrary.General.UIUpdating;
using DesignModeHelper = ExtendedControlsLibrary.DesignModeHelper;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Main.Helper.Base;

/// <summary>
/// The base of the desktop client's dialogs. On load it fills the lists, shows the item, restores the
/// saved window state and updates the controls; on closing it saves the window state. A derived form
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
        if (!DesignMode)
        {
            InitiallyFillLists();
            FillItemToControls();
            RestoreState();
            if (!AllowModalMaximize && Modal) MaximizeBox = false;
        }
        base.OnLoad(e);
        if (!DesignMode) PerformUpdateUI();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        base.OnFormClosing(e);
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
    public static void BindInformationsToPropertyGrid(DBObjectBase item, SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid)
    {
        var information = new SybeNix.Runtime.Code.Sys.Properties.ExtendedPropertyTable();
        item.AddToPropertyGrid(information);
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
