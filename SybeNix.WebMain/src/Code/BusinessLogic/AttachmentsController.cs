/*
 * Builds display items for the attachments of a planned test case result, and deletes an
 * attachment by ID. SelectAttachments wraps each attachment with a zero-based RunningIndex, which
 * AttachmentRepeaterItem uses for row striping. DeleteAttachment looks the ID up in the current
 * project's attachment manager.
 */
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.RepeaterItems.Attachments;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.WebMain.Code.BusinessLogic
{
    public static class AttachmentsController
    {
        /// <summary>
        /// A null result gives an empty collection, not null. The parameterless collection
        /// constructor is used, so items keep enumeration order and are not sorted.
        /// </summary>
        public static AttachmentRepeaterItemCollection SelectAttachments(PlannedTestCaseResultItem ptcri)
        {
            var mi = new AttachmentRepeaterItemCollection();

            if (ptcri != null)
            {
                AttachmentCollection attachmentCollection = ptcri.Attachments;

                int runningIndex = 0;

                foreach (Attachment attachment in attachmentCollection)
                {
                    // With three attachments the indexes are 0, 1 and 2, so rows 0 and 2 get the
                    // "colored" class.
                    mi.Add(new AttachmentRepeaterItem() { RunningIndex = runningIndex, Item = attachment });

                    runningIndex++;
                }
            }

            return mi;
        }

        public static void DeleteAttachment(int id)
        {
            // IDs of zero or below return at once, with no lookup.
            if (id <= 0)
            {
                return;
            }

            var attachment = WebFormsHost.Current.CurrentProject.AttachmentManager.GetAttachmentByID(id);
            // An ID with no matching attachment does nothing.
            if (attachment != null)
            {
                attachment.Delete();
            }
        }
    }
}
