using System;
using System.IO;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments;
using SybeNix.RuntimeFrontend.BackendCommunication;

namespace SybeNix.Main.ServerBackend
{
    /// <summary>
    /// Helper for using direct attachment web service.
    /// </summary>
    public static class ServerBackendDirectAttachmentCommunicationHelper
    {
        /// <summary>
        /// Downloads the specified attachment.
        /// </summary>
        /// <param name="attachmentUniqueID">The attachment's unique ID.</param>
        /// <param name="destinationFilePath">Destination file path to save attachment to.</param>
        public static void DownloadAttachment(Guid attachmentUniqueID, FileInfo destinationFilePath)
        {
            // Stamped here and stamped again below, so the second pass refreshes the timestamp and
            // session values.
            var inputModel = ServerBackendCommunicationHelper.FillForSendToServer(new DownloadDirectAttachmentInfoModel(), null);
            // The "N" format gives 32 hex digits with no hyphens.
            inputModel.AttachmentUnique = attachmentUniqueID.ToString("N");
            inputModel.DestinationFilePath = destinationFilePath.FullName;

            var proxy = new ServerBackendWebApiCallerCore(ServerBackendCommunicationHelper.CreateInfo());
            proxy.DownloadAttachmentBinary(
                ServerBackendCommunicationHelper.FillForSendToServer(inputModel, null));
        }
    }
}
