using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace ExtendedControlsLibrary.Skinning.CustomTextEdit;

public class MyTextEdit : TextEdit
{
    private bool _useContentBasedHeight;

    public bool Bold
    {
        get => Font.Bold;
        set => Properties.Appearance.Font = new Font(Font, value ? FontStyle.Bold : FontStyle.Regular);
    }

    /// <summary>
    /// The grey hint shown while the box is empty.
    /// </summary>
    public string CueText
    {
        get => Properties.NullValuePrompt ?? string.Empty;
        set => Properties.NullValuePrompt = value;
    }

    /// <summary>
    /// Makes the box exactly as high as one line of its font, so table layouts size the row by it.
    /// </summary>
    public bool UseContentBasedHeight
    {
        get => _useContentBasedHeight;
        set
        {
            _useContentBasedHeight = value;
            if (value) Height = GetPreferredSize(Size.Empty).Height;
        }
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        if (_useContentBasedHeight) Height = GetPreferredSize(Size.Empty).Height;
    }
}

public class MyRepositoryItemTextEdit : RepositoryItemTextEdit
{
}
