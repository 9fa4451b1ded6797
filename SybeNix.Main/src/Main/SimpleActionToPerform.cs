using System;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Main.Helper.Progress;

namespace SybeNix.Main.Main;

/// <summary>
/// One entry of the options form's list of maintenance actions: its name (shown in the list), its
/// description, the work it does, whether it asks first, runs behind a progress form, restarts the
/// program afterwards, and the message shown when it succeeded.
/// </summary>
public class SimpleActionToPerform
{
    private readonly Action<Cancelable, Action<string>> _action;

    public SimpleActionToPerform(string name, string description, Action<Cancelable, Action<string>> action,
        bool needConfirm = false, bool showProgressForm = false, bool restartAfterwards = false, string successMessage = null)
    {
        Name = name;
        Description = description;
        _action = action;
        NeedConfirm = needConfirm;
        ShowProgressForm = showProgressForm;
        RestartAfterwards = restartAfterwards;
        SuccessMessage = successMessage;
    }

    public string Name { get; }

    public string Description { get; }

    /// <summary>The description, or the name where an action has none.</summary>
    public string DescriptionIntelligent => string.IsNullOrEmpty(Description) ? Name : Description;

    public bool NeedConfirm { get; }

    public bool ShowProgressForm { get; }

    public bool RestartAfterwards { get; }

    public string SuccessMessage { get; }

    public ProgressCancellationMode CancellationMode { get; set; }

    public void ExecuteAction(Cancelable cancelable, Action<string> reportProgress) => _action(cancelable, reportProgress);

    public override string ToString() => Name;
}
