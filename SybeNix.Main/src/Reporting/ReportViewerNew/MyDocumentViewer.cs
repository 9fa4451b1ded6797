/*
 * Deals with a failure while the preview builds a report document. The wait indicator is hidden
 * first. Any exception not already handled is marked handled and passed to the main host's GUI
 * environment.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Preview;
using ExtendedControlsLibrary.General.Base;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.Reporting.ReportViewerNew
{
    /// <summary>
    /// Summary description for MyDocumentViewer.
    /// </summary>
    public sealed class MyDocumentViewer : DocumentViewer
    {
        protected override void OnCreateDocumentException(DevExpress.XtraPrinting.ExceptionEventArgs args)
        {
            // Hiding comes before the Handled check, so the indicator is cleared even when another
            // handler already dealt with the exception.
            base.HideWaitIndicator();
            if (args.Handled)
            {
                return;
            }
            // Setting the flag before notifying marks the exception as dealt with for any later
            // handler.
            args.Handled = true;
            ((IGuiEnvironment)MainHost.Current).NotifyAboutException(args.Exception);
        }
    }
}
