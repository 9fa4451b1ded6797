/*
 * Turns on WinForms auto-complete for a text edit or a combo box edit by setting the mode and the
 * source on the editor's inner mask box. The null-forgiving access assumes MaskBox already exists;
 * if it is null, the property assignment throws NullReferenceException.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;

namespace SybeNix.Main.Helper.ExtendedControl;

public class DevExpressHelper
{
    public static void MakeAutoComplete(MyTextEdit textEdit, AutoCompleteMode autoCompleteMode,
                                        AutoCompleteSource autoCompleteSource)
    {
        TextBoxMaskBox maskBox = textEdit.MaskBox!;

        maskBox.AutoCompleteSource = autoCompleteSource;
        maskBox.AutoCompleteMode = autoCompleteMode;
    }

    public static void MakeAutoComplete(MyComboBoxEdit comboBoxEdit, AutoCompleteMode autoCompleteMode,
                                        AutoCompleteSource autoCompleteSource)
    {
        TextBoxMaskBox maskBox = comboBoxEdit.MaskBox!;

        maskBox.AutoCompleteSource = autoCompleteSource;
        maskBox.AutoCompleteMode = autoCompleteMode;
    }
}
