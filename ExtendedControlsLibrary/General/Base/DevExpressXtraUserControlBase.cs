/*
 * An empty base class over XtraUserControl from which user controls can derive.
 */
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.General.Base;

public class DevExpressXtraUserControlBase : XtraUserControl
{
}
