/*
 * A CheckEdit subclass that adds no behaviour of its own.
 */
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomCheckEdit;

public class MyCheckEdit : CheckEdit
{
}
