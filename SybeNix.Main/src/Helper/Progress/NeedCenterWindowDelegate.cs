/*
 * Callback signature that receives the Form to be centered and returns nothing.
 */
using System.Windows.Forms;

namespace SybeNix.Main.Helper.Progress
{
    public delegate void NeedCenterWindowDelegate(Form formToCenter);
}
