/*
 * A DropDownButton subclass that adds no behaviour of its own.
 */
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomDropDownButton;

public class MyDropDownButton : DropDownButton
{
}
