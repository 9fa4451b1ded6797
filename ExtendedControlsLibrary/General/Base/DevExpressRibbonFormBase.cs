/*
 * A ribbon form base that holds one static host object shared by every form.
 */
using DevExpress.XtraBars.Ribbon;

namespace ExtendedControlsLibrary.General.Base;

public class DevExpressRibbonFormBase : RibbonForm
{
    public static object InternalHost { get; set; }
}
