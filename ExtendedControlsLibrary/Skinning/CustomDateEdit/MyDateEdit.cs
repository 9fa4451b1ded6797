/*
 * A DateEdit subclass that adds no behaviour of its own.
 */
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomDateEdit;

public class MyDateEdit : DateEdit
{
}
