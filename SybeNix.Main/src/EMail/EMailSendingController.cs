/*
 * Turns an EMailInformation into an EMailSendInfoModel and passes it to the server backend's
 * "SendEMail" method. Placeholders in the subject and body are replaced first, and each attachment
 * file is read fully into memory. If the current project has no SMTP client configured, an
 * exception is thrown before any work is done.
 */
namespace SybeNix.Main.EMail
{
    using System;
    using System.IO;
    using System.Linq;
    using SybeNix.Main.AppHost;
    using SybeNix.Main.ServerBackend;
    using SybeNix.Runtime.Code.BusinessLogic.EMails;
    using SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;
    using SybeNix.Runtime.Properties;

    public static class EMailSendingController
    {
        public static void SendEMailMessages(EMailInformation information)
        {
            // This check comes first, so no attachment file is read when sending cannot happen.
            if (!MainHost.Current.CurrentProject.Settings.IsSmtpClientConfigured)
            {
                throw new Exception(Resources.SmtpServerNotConfigured);
            }

            var replacer = information.EMailPlaceholderReplacer;

            var model = new EMailSendInfoModel
            {
                MessageBody = replacePlaceholders(information.MessageBody, replacer),
                MessageSubject = replacePlaceholders(information.MessageSubject, replacer),
                ReceiverEMailAddresses = information.ReceiverEMailAddresses,
            };

            var attachmentFilePaths = information.AttachmentFilePaths;

            // A null or empty path array leaves model.Attachments unset rather than setting it to
            // an empty array.
            if (attachmentFilePaths != null && attachmentFilePaths.Length > 0)
            {
                // Each path gives one attachment holding only its file name and full contents; if
                // reading any file fails, the exception stops the method before the backend call.
                model.Attachments = information.AttachmentFilePaths.Select(f => new EMailAttachmentModel
                {
                    AttachmentFileName = ZetaShortPaths.ZspPathHelper.GetFileNameFromFilePath(f),
                    AttachmentContent = File.ReadAllBytes(f)
                }).ToArray();
            }

            // The returned EMailSendResultModel is not inspected here, and the call kind may show
            // a progress dialog.
            ServerBackendCallerUiHelper.CallServerBackendService<EMailSendInfoModel, EMailSendResultModel>(new ServerBackendCallerUiJsonInformation<EMailSendInfoModel, EMailSendResultModel>
            {
                CallKind = ServerBackendCallKind.ShowProgressDialogIfApplicable,
                MethodName = "SendEMail",
                InputModel = model
            });
        }

        private static string replacePlaceholders(string content, IEMailPlaceholderReplacer replacer)
        {
            // A null replacer, or content that is null, empty or whitespace, returns the content
            // unchanged.
            if (replacer != null && !string.IsNullOrWhiteSpace(content))
            {
                return replacer.ReplacePlaceholders(content);
            }
            else
            {
                return content;
            }
        }
    }
}
