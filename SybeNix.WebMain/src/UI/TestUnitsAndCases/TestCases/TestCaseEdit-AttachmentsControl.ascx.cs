/*
 * Edit-page section for a test case's attachments: it lists them in a repeater and hands one
 * uploaded file to the project's attachment manager. Validation always passes, and uploads are
 * only offered for a case that already has a positive ID.
 */
using System;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.WebMain.Code.UI;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.WebMain.Code.AppHost;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.WebMain.Code.RepeaterItems.Attributes;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.WebMain.Code.RepeaterItems.Attachments;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
    public partial class TestCaseEditAttachmentsControl : TestCaseEditBaseControl
    {
        protected System.Web.UI.WebControls.Repeater AttachmentsRepeater;
        protected System.Web.UI.WebControls.Panel UploadPanel;
        protected ASPxUploadControl UploadAttachment;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        public override bool CheckValidate(ref string errorMessage)
        {
            return true;
        }
        /// <summary>
        /// The case's attachments with their download links; a file is added to a stored case only.
        /// </summary>
        public override void FillItemToControls()
        {
            AttachmentsRepeater.DataSource = AttachmentRepeaterItem.GetItemsFromArray(AssociatedTestCase.Attachments);
            AttachmentsRepeater.DataBind();
            // An unsaved case, with an ID of 0 or less, has nothing to attach a file to, so the
            // upload panel is hidden.
            UploadPanel.Visible = AssociatedTestCase.ID > 0;
        }
        public override void FillControlsToItem()
        {
            // Only the first uploaded file is imported, and only for a stored case; with no upload
            // nothing happens. Its bytes and original file name are passed to the manager along
            // with the case.
            if (UploadAttachment.UploadedFiles.Length > 0 && AssociatedTestCase.ID > 0)
                WebFormsHost.Current.CurrentProject.AttachmentManager.ImportFile(UploadAttachment.UploadedFiles[0].FileBytes, UploadAttachment.UploadedFiles[0].FileName, AssociatedTestCase);
        }
    }
}
