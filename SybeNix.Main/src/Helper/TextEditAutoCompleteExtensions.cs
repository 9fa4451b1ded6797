using DevExpress.XtraEditors;

namespace SybeNix.Main.Helper;

public static class TextEditAutoCompleteExtensions
{
    /// <summary>Turns on autocomplete on the editor's inner text box (any text editor, button editors too).</summary>
    public static void MakeAutoComplete(this TextEdit textEdit, AutoCompleteMode autoCompleteMode, AutoCompleteSource autoCompleteSource)
    {
        var maskBox = textEdit.MaskBox!;
        maskBox.AutoCompleteSource = autoCompleteSource;
        maskBox.AutoCompleteMode = autoCompleteMode;
    }
}
