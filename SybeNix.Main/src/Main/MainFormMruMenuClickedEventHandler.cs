/*
 * Sender-plus-arguments event signature that carries MainFormMruMenuClickedEventArgs.
 */
using DevExpress.XtraBars;

namespace SybeNix.Main.Main
{
    public delegate void MainFormMruMenuClickedEventHandler(object sender, MainFormMruMenuClickedEventArgs e);
}
