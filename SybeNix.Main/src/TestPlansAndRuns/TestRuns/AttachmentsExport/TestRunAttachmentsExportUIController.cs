/*
 * Opens the attachments export wizard as a modal dialog over the given owner, with the test run
 * preset, and disposes the form once the dialog closes.
 */
using System.Windows.Forms;

using DevExpress.XtraEditors;

using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.ThreadPooling;


namespace SybeNix.Main.TestPlansAndRuns.TestRuns.AttachmentsExport
{
    internal static class TestRunAttachmentsExportUIController
    {
        public static void ExportTestRunTestResultAttachments(IWin32Window owner, TestRun testRun)
        {
            using (TestRunAttachmentsExportWizardForm form = new TestRunAttachmentsExportWizardForm())
            {
                form.TestRun = testRun;
                form.ShowDialog(owner);
            }
        }
    }
}
