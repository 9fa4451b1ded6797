using ExtendedControlsLibrary.Skinning.CustomTextEdit;

namespace SybeNix.Main.Helper.Base;

/// <summary>
/// A text box with a cue text that a derived editor sets up once it is loaded (its handle created, so it stands on its
/// form), for example to take the form's menu manager.
/// </summary>
public class ExtendedManagedCueTextEdit : MyTextEdit
{
    private bool _loaded;

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        if (!_loaded)
        {
            _loaded = true;
            OnLoaded();
        }
    }

    /// <summary>Runs once, the first time the editor's handle is created.</summary>
    protected virtual void OnLoaded()
    {
    }
}
