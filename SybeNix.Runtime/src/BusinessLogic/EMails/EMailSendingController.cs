/*
 * Sends e-mail on behalf of a project and an optional user. SendEMailMessages first checks that
 * SMTP is configured. It then either sends directly over SMTP, one message per receiver, or hands
 * the whole batch to an application server, through a JSON POST or a SOAP service depending on
 * project settings. Every route resolves the sender from the user with project defaults as
 * fallback, and passes subject and body through the placeholder replacer. Attachments are added by
 * file path locally, or read into name and byte pairs for the server routes.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using ZetaLongPaths;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.SybeNixWindowsClientService;

namespace SybeNix.Runtime.Code.BusinessLogic.EMails
{
    public sealed class EMailSendingController
    {
        private readonly Project _project;
        /// <summary>
        /// This may be null. The two sender properties then fall back to the project's defaults.
        /// </summary>
        private readonly User _user;
        private readonly IApplicationServerInformationProvider _infoProvider;

        public EMailSendingController(Project project, User user, IApplicationServerInformationProvider infoProvider)
        {
            _project = project;
            _user = user;
            _infoProvider = infoProvider;
        }

        /// <summary>
        /// Returns the user's e-mail when StringHelper accepts it, otherwise the project's default
        /// sender address. With no user, the empty string is what gets checked.
        /// </summary>
        private string emailSenderAddress
        {
            get
            {
                string senderMailAddress = _user == null ? string.Empty : _user.EMail;
                if (!StringHelper.IsValidEMailAddress(senderMailAddress))
                    return _project.Settings.EMailDefaultSenderAddress;
                return senderMailAddress;
            }
        }

        /// <summary>
        /// Returns the user's NameIntelli when it is non-empty. With no user, or an empty name, it
        /// returns the project's default display name.
        /// </summary>
        private string emailSenderDisplayName
        {
            get
            {
                string vSenderDisplayName = _user == null ? string.Empty : _user.NameIntelli;
                if (!string.IsNullOrEmpty(vSenderDisplayName))
                    return vSenderDisplayName;
                return _project.Settings.EMailDefaultSenderDisplayName;
            }
        }

        /// <summary>
        /// The SMTP check comes before the routing because both server routes also send the
        /// project's SMTP settings in their request. An unconfigured project therefore throws on
        /// every route.
        /// </summary>
        public void SendEMailMessages(EMailInformation information)
        {
            if (!_project.Settings.IsSmtpClientConfigured)
            {
                throw new Exception(Resources.SmtpServerNotConfigured);
            }
            if (_project.Settings.ApplicationServerUse)
            {

                if (_project.Settings.ApplicationServerViaMvcWebApi)
                    callMvcWebApi(information);
                else callSoapApi(information);
                return;
            }

            sendLocally(information);
        }

        /// <summary>
        /// Builds and sends a separate message for each receiver, so each one sees only their own
        /// address in To. An empty receiver list sends nothing. An exception from one send stops
        /// the remaining receivers.
        /// </summary>
        private void sendLocally(EMailInformation information)
        {
            IEMailPlaceholderReplacer replacer = information.EMailPlaceholderReplacer;

            string[] receiverEMailAddresses = information.ReceiverEMailAddresses;
            foreach (string receiverEMailAddress in receiverEMailAddresses)
            {
                MailMessage message = new MailMessage
                {
                    From = new MailAddress(emailSenderAddress, emailSenderDisplayName)
                };
                using (message)
                {
                    // The receiver's address also serves as their display name.
                    message.To.Add(new MailAddress(receiverEMailAddress, receiverEMailAddress));
                    // Placeholders are replaced again for each message with the same replacer.
                    message.Subject = replacePlaceholders(information.MessageSubject, replacer);
                    message.Body = replacePlaceholders(information.MessageBody, replacer);
                    message.BodyEncoding = Encoding.UTF8;
                    message.SubjectEncoding = Encoding.UTF8;

                    // default no attachments
                    var attachmentFilePaths = information.AttachmentFilePaths;
                    // A null or empty array leaves the message without attachments.
                    if (attachmentFilePaths != null && attachmentFilePaths.Length > 0)
                    {
                        foreach (var attachmentFilePath in attachmentFilePaths)
                        {
                            message.Attachments.Add(new Attachment(attachmentFilePath));
                        }
                    }

                    // GetSmtpClient is called once per message. The using block disposes the
                    // message, together with its attachments, after the send.
                    _project.Settings.GetSmtpClient().Send(message);
                }
            }
        }
        
        /// <summary>
        /// Sends all receivers to the SOAP service in a single call. The server receives the SMTP
        /// settings and the resolved sender, and the API key is set on both the SMTP information
        /// and the message.
        /// </summary>
        private void callSoapApi(EMailInformation information)
        {
            IEMailPlaceholderReplacer replacer = information.EMailPlaceholderReplacer;
            // This runs before the controller is built, so an unconfigured connection fails before
            // any service is created.
            _project.Settings.CheckApplicationServerConnectionConfigured();
            ApplicationServerClientController controller = new ApplicationServerClientController(_infoProvider);
            IWindowsClientService service = controller.WindowsClientService;

            SvcSmtpServerInformation smtpServerInfo = new SvcSmtpServerInformation
            {
                ApiKey = _project.Settings.ApplicationServerApiKey,
                SmtpServer = _project.Settings.SmtpServer,
                SmtpUseDefaultCredentials = _project.Settings.SmtpUseDefaultCredentials,
                SmtpEnableSsl = _project.Settings.SmtpEnableSsl,
                SmtpUserName = _project.Settings.SmtpUserName,
                SmtpUserPassword = _project.Settings.SmtpUserPassword,
                SmtpUserDomain = _project.Settings.SmtpUserDomain
            };
            SvcEMailSendInformation emailInformation = new SvcEMailSendInformation
            {
                ApiKey = _project.Settings.ApplicationServerApiKey,
                EMailDefaultSenderAddress = emailSenderAddress,
                EMailDefaultSenderDisplayName = emailSenderDisplayName,
                MessageBody = replacePlaceholders(information.MessageBody, replacer),
                MessageSubject = replacePlaceholders(information.MessageSubject, replacer),
                ReceiverEMailAddresses = information.ReceiverEMailAddresses,
                SmtpServerInformation = smtpServerInfo
            };
            var attachmentFilePaths = information.AttachmentFilePaths;
            if (attachmentFilePaths != null && attachmentFilePaths.Length > 0)
            {
                // ToArray reads every file into memory at this point, so a missing file throws
                // before the service is called. The file content travels with the request, and
                // only the file name is kept from the path.
                emailInformation.Attachments = (from x in attachmentFilePaths
                                                select new SvcAttachmentInformation
                                                {
                                                    AttachmentFileName = ZlpPathHelper.GetFileNameFromFilePath(x),
                                                    AttachmentContent = ZlpIOHelper.ReadAllBytes(x),
                                                }).ToArray();
            }

            service.SendEMailMessage(emailInformation);
        }

        /// <summary>
        /// Mirrors the SOAP route with Web API models. Here the API key sits only on the outer
        /// input model, not on the SMTP model.
        /// </summary>
        private void callMvcWebApi(EMailInformation information)
        {
            var replacer = information.EMailPlaceholderReplacer;
            _project.Settings.CheckApplicationServerConnectionConfigured();
            var controller = new ApplicationServerClientController(_infoProvider);
            var service = controller.MvcWebApiService;

            var smtpServerInfo = new EMailSmtpServerModel
            {
                SmtpServer = _project.Settings.SmtpServer,
                SmtpUseDefaultCredentials = _project.Settings.SmtpUseDefaultCredentials,
                SmtpEnableSsl = _project.Settings.SmtpEnableSsl,
                SmtpUserName = _project.Settings.SmtpUserName,
                SmtpUserPassword = _project.Settings.SmtpUserPassword,
                SmtpUserDomain = _project.Settings.SmtpUserDomain
            };
            var emailInformation = new EMailSendInputModel
            {
                ApiKey = _project.Settings.ApplicationServerApiKey,
                EMailDefaultSenderAddress = emailSenderAddress,
                EMailDefaultSenderDisplayName = emailSenderDisplayName,
                MessageBody = replacePlaceholders(information.MessageBody, replacer),
                MessageSubject = replacePlaceholders(information.MessageSubject, replacer),
                ReceiverEMailAddresses = information.ReceiverEMailAddresses,
                SmtpServerInformation = smtpServerInfo
            };

            // default no attachments
            var attachmentFilePaths = information.AttachmentFilePaths;
            if (attachmentFilePaths != null && attachmentFilePaths.Length > 0)
            {
                emailInformation.Attachments = (from x in attachmentFilePaths
                                                select new EMailAttachmentModel
                                                {
                                                    AttachmentFileName = ZlpPathHelper.GetFileNameFromFilePath(x),
                                                    AttachmentContent = ZlpIOHelper.ReadAllBytes(x),
                                                }).ToArray();
            }

            // Result blocks the caller until the POST completes. EnsureSuccessStatusCode then
            // throws HttpRequestException for any non-success status code.
            var result = service.PostAsJsonAsync("/api/WindowsClientService/SendEMail", emailInformation).Result;
            result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Returns the content unchanged when there is no replacer, or when it is null, empty or
        /// whitespace. The replacer therefore never sees blank text; "   ", for example, comes back
        /// as it is.
        /// </summary>
        private static string replacePlaceholders(string content, IEMailPlaceholderReplacer replacer)
        {
            if (replacer == null)
                return content;
            if (string.IsNullOrWhiteSpace(content))
                return content;
            return replacer.ReplacePlaceholders(content);
        }
    }
}
