/*
 * A SpinEdit subclass that adds no behaviour of its own.
 */
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomSpinEdit;

public class MySpinEdit : SpinEdit
{
}
