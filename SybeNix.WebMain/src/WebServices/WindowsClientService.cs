/*
 * Implements a client-facing service contract in which each call first checks a supplied API key
 * against the serviceApiKey app setting. DoWork returns the server's local time, and
 * SendEMailMessage sends a separate message to each receiver address through an SMTP client built
 * from caller-supplied server settings. Both methods log any failure, including a key mismatch,
 * and rethrow it to the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMain.Code.WebServices;
using SybeNix.WebMain.Code.WebServices.Information;

namespace SybeNix.WebMain.WebServices
{
    public class WindowsClientService : IWindowsClientService
    {
        #region Properties

        /// <summary>
        /// Read from configuration on each access; when the setting is empty or missing,
        /// checkApiKey rejects every call whatever key is sent.
        /// </summary>
        private static string ApiKey
        {
            get
            {
                return FlexibleConfigurationManager.AppSettings["serviceApiKey"];
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// After a successful key check this returns the local server time formatted with the
        /// invariant culture, which puts the month before the day.
        /// </summary>
        public string DoWork(string apiKey)
        {
            try
            {
                checkApiKey(apiKey);
                var now = DateTime.Now;
                return now.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception x)
            {
                LogCentral.Current.LogError("Error during WCF call.", x);
                // A bare throw rethrows with the original stack trace once the error is logged.
                throw;
            }
        }

        public void SendEMailMessage(SvcEMailSendInformation information)
        {
            try
            {
                checkApiKey(information.ApiKey);
                // Each receiver gets its own MailMessage and SmtpClient, so no address sees the
                // others; a failure on any receiver ends the loop, and messages to earlier
                // receivers have already gone out.
                foreach (var receiverEMailAddresse in information.ReceiverEMailAddresses)
                {
                    using (var eMailMessage = new MailMessage
                    {
                        From = new MailAddress(information.EMailDefaultSenderAddress, information.EMailDefaultSenderDisplayName)
                    })
                    {
                    eMailMessage.To.Add(new MailAddress(receiverEMailAddresse, receiverEMailAddresse));
                    eMailMessage.Subject = information.MessageSubject;
                    eMailMessage.Body = information.MessageBody;
                    eMailMessage.BodyEncoding = UnicodeEncoding.UTF8;
                    eMailMessage.SubjectEncoding = UnicodeEncoding.UTF8;
                    if (information.Attachments != null && information.Attachments.Length > 0)
                    {
                        foreach (var attachmentInformation in information.Attachments)
                        {
                            // Each attachment wraps its byte array in a MemoryStream; disposing
                            // the message at the end of the using block disposes the attachments
                            // too.
                            eMailMessage.Attachments.Add(new Attachment(new MemoryStream(attachmentInformation.AttachmentContent), attachmentInformation.AttachmentFileName));
                        }
                    }
                    using (var smtpClient = getSmtpClient(information.SmtpServerInformation))
                    {
                        smtpClient.Send(eMailMessage);
                    }
                    }
                }
            }
            catch (Exception x)
            {
                LogCentral.Current.LogError("Error during WCF call.", x);
                throw;
            }
        }
        private static void checkApiKey(string apiKey)
        {
            // The comparison ignores letter case, so keys that differ only in case are accepted; a
            // null or empty key on either side fails, and the log line contains neither key.
            if (string.IsNullOrEmpty(ApiKey) || string.IsNullOrEmpty(apiKey) || !string.Equals(ApiKey, apiKey, StringComparison.InvariantCultureIgnoreCase))
            {
                LogCentral.Current.LogInfo("Wrong API key: The received key does not match the expected key.");
                throw new Exception(Resources.Resources.ApiKeyWrong);
            }
        }

        private static SmtpClient getSmtpClient(SvcSmtpServerInformation information)
        {
            SmtpClient result = new SmtpClient
            {
                Host = information.SmtpServer,
                UseDefaultCredentials = information.SmtpUseDefaultCredentials,
            };
            // A port of 0 keeps SmtpClient's default port, and SSL is only ever switched on here,
            // so a false flag leaves the client's default in place.
            if (information.SmtpPort != 0)
            {
                result.Port = information.SmtpPort;
            }

            if (information.SmtpEnableSsl)
            {
                result.EnableSsl = true;
            }

            // Explicit credentials are attached only when a user name is given; the domain is
            // optional and stays unset when empty.
            if (!string.IsNullOrEmpty(information.SmtpUserName))
            {
                NetworkCredential smtpServerCredentials = new NetworkCredential
                {
                    UserName = information.SmtpUserName,
                    Password = information.SmtpUserPassword
                };
                if (!string.IsNullOrEmpty(information.SmtpUserDomain))
                {
                    smtpServerCredentials.Domain = information.SmtpUserDomain;
                }

                result.Credentials = smtpServerCredentials;
            }
            return result;
        }

        #endregion Methods
    }
}
