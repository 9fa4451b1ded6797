using System;
using ExtendedControlsLibrary.General.Base;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Helper.Base;

/// <summary>
/// The base of the desktop client's user controls: the same fill and update steps as
/// <see cref="ExtendedFormBase"/>, run by the form or control that holds them.
/// </summary>
public class ExtendedUserControlBase : MyUserControl
{
    /// <summary>Whether test packages (containers) are shown; a user setting.</summary>
    public static bool ShowPackages
    {
        get => ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ShowPackages"), true);
        set => PersistanceHelper.SaveValue("ShowPackages", value);
    }

    public virtual void InitiallyFillLists() { }

    /// <summary>The holder's handlers, told each time this control updates its UI (its state changed).</summary>
    public List<EventHandler> NeedUpdateUI { get; } = new List<EventHandler>();

    private bool _notifyingNeedUpdateUI;

    public virtual void UpdateUI()
    {
        // A holder whose UpdateUI updates this control again is not told twice.
        if (_notifyingNeedUpdateUI)
        {
            return;
        }
        _notifyingNeedUpdateUI = true;
        try
        {
            foreach (EventHandler handler in NeedUpdateUI.ToArray())
            {
                handler(this, EventArgs.Empty);
            }
        }
        finally
        {
            _notifyingNeedUpdateUI = false;
        }
    }

    /// <summary>Whether the controls may change the item: as the form holding this control decides.</summary>
    public virtual bool ControlsAreWritable(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase item) =>
        (FindForm() as ExtendedFormBase)?.ControlsAreWritable(item) ?? true;

    /// <summary>Updates this control, its holders and the form holding it.</summary>
    public void PerformUpdateUI()
    {
        // UpdateUI tells the holders registered on NeedUpdateUI.
        UpdateUI();
        (FindForm() as ExtendedFormBase)?.PerformUpdateUI();
    }
}
