/*
 * Sender-plus-arguments event signature that carries AppCommandEventArgs.
 */
namespace SybeNix.Main.Helper.EmbeddedBrowser.AppCommand
{
    public delegate void AppCommandEventHandler(object sender, AppCommandEventArgs e);
}
