/*
 * A SimpleButton subclass that adds no behaviour of its own.
 */
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomButton;

public class MySimpleButton : SimpleButton
{
}
