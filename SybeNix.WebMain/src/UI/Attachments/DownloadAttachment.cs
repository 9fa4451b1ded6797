/*
 * Sends a stored attachment to the client as a file download. The attachment is looked up by the
 * ID request value after the base handler has done its processing.
 */
namespace SybeNix.WebMain.UI.Attachments
{
    using System.IO;

    using Ralvenor.VoyagerLibrary.Core.Common;
    using Ralvenor.VoyagerLibrary.Core.Common.IO;

    using SybeNix.WebMain.Code.AppHost;
    using SybeNix.WebMain.Code.Base;

    /// <summary>
    /// Lädt ein Attachment herunter
    /// </summary>
    public class DownloadAttachment : AuthenticatedHttpHandlerBase
    {
        /// <summary>
        /// Enables processing of HTTP Web requests by a custom HttpHandler that implements the <see cref="T:System.Web.IHttpHandler" /> interface.
        /// </summary>
        public override void ProcessRequest()
        {
            base.ProcessRequest();

            int id = ConvertHelper.ToInt32(this.Request["ID"]);

            var attachment = WebFormsHost.Current.CurrentProject.AttachmentManager.GetAttachmentByID(id);

            // Path.GetExtension keeps only the part from the last dot on, so "report.pdf" or
            // ".pdf" both give ".pdf" for the MIME lookup.
            var extension = Path.GetExtension(attachment.FileExtension);

            Response.ContentType = MimeHelper.MapFileExtensionToMimeType(extension);

            using (FileStream fs = attachment.FilePath.OpenRead())
            {
                Response.AddHeader("Content-Disposition", "attachment; filename=" + attachment.UserReadableName);
                // The length comes from the open file, and the headers are added before any body
                // bytes are written.
                Response.AddHeader("Content-Length", string.Format("{0}", fs.Length));

                // The file is copied in 16384-byte chunks, so it is never held in memory as a
                // whole.
                byte[] buffer = new byte[1024 * 16];
                int readbuf;

                // Read returns 0 at the end of the file, which ends the loop; the last chunk may
                // be shorter, so only readbuf bytes are written.
                while ((readbuf = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    Response.OutputStream.Write(buffer, 0, readbuf);
                }

                Response.Flush();
                Response.Close();
            }
        }
    }
}
