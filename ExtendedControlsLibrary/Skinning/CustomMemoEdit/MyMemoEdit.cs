using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomMemoEdit;

public class MyMemoEdit : MemoEdit
{
    /// <summary>
    /// The grey hint shown while the box is empty.
    /// </summary>
    public string CueText
    {
        get => Properties.NullValuePrompt ?? string.Empty;
        set => Properties.NullValuePrompt = value;
    }

    /// <summary>
    /// Draws long texts double-buffered.
    /// </summary>
    public bool UseOptimizedRendering
    {
        get => GetStyle(ControlStyles.OptimizedDoubleBuffer);
        set => SetStyle(ControlStyles.OptimizedDoubleBuffer, value);
    }
}
