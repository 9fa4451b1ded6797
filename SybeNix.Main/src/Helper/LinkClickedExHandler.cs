/*
 * Sender-plus-arguments event signature that carries LinkClickedExEventArgs.
 */
using System.Windows.Forms;

namespace SybeNix.Main.Helper
{
    public delegate void LinkClickedExHandler(object sender, LinkClickedExEventArgs args);
}
