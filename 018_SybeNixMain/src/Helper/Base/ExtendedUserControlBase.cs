using System;
using ExtendedControlsLibrary.General.Base;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Helper.Base;

/// <summary>
/// The base of the desktop client's user controls: the same fill and update steps as
/// <see cref="ExtendedFormBase"/>, run by the form or control that holds them.
/// </summary>
public class ExtendedUserControlBase : DevExpressXtraUserControlBase
{
    /// <summary>Whether test packages (containers) are shown; a user setting.</summary>
    public static bool ShowPackages
    {
        get => ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ShowPackages"), true);
        set => PersistanceHelper.SaveValue("ShowPackages", value);
    }

    public virtual void InitiallyFillLists() { }

    public virtual void FillItemToControls() { }

    public virtual void FillControlsToItem() { }

    public virtual void UpdateUI() { }

    /// <summary>Whether the controls may change the item: as the form holding this control decides.</summary>
    public virtual bool ControlsAreWritable(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase item) =>
        (FindForm() as ExtendedFormBase)?.ControlsAreWritable(item) ?? true;

    /// <summary>The holders that update their own state when this control's changes (weakly held).</summary>
    public readonly SybeNix.Runtime.Code.Sys.Events.FastSmartWeakEvent<EventHandler> NeedUpdateUI = new();

    /// <summary>Updates this control, its holders and the form holding it.</summary>
    public void PerformUpdateUI()
    {
        UpdateUI();
        NeedUpdateUI.Raise(this, EventArgs.Empty);
        (FindForm() as ExtendedFormBase)?.PerformUpdateUI();
    }
}
