using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using Ralvenor.VoyagerLibrary.Core.Logging;
using QueryString = Ralvenor.VoyagerLibrary.Core.Tools.Web.QueryString;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Linking;
using SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Url;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.EMail;
using SybeNix.WebMvcApplication.Areas.Client.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Client.Code.Http;
using SybeNix.WebMvcApplication.Areas.Client.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using ZetaLongPaths;
using GarravioRedirectInputModel = SybeNix.RuntimeClientServerShared.CommunicationModels.Url.GarravioRedirectInfoModel;
using EMailSendInputModel = SybeNix.RuntimeClientServerShared.CommunicationModels.EMail.EMailSendInfoModel;

namespace SybeNix.WebMvcApplication.Areas.Client.Controllers
{
	/// <summary>
	/// API call to the back-end of a Windows client.
	/// </summary>
	[Area("Client")]
	[Route("[area]/WindowsClientService/[action]")]
	[AllowAnonymous]
	[HttpResponseExceptionFilter]
	public partial class WindowsClientServiceController : ClientApiBaseController
	{
		/// <summary>
		/// API for generating the GARRAVIO redirection link.
		/// </summary>
		/// <param name="information">Required call information.</param>
		/// <returns>Resulting redirection information.</returns>
		[HttpPost]
        public GarravioRedirectResultModel GenerateGarravioRedirectLink(GarravioRedirectInputModel information)
		{
			// Every failure, including a wrong API key, is logged and answered with 404 and the
			// exception message as body.
			try
			{
				checkApiKey(information.ApiKey);
				// Strips the custom scheme from the link, leaving the path to place under ~/garravio/.
				// Replace removes every occurrence, not only a leading one.
				string to = information.GarravioLink.Replace(UrlScheme.Scheme, string.Empty);
				string redirToUrl = ZlpPathHelper.CombineVirtual("~/garravio/", to);
				// The tilde is resolved against the application root before the full URL is built.
				var qstr = new QueryString(this.ReplaceTildeAbsolute(redirToUrl), false);
				string redirToFullUrl = qstr.AllUrl;
                return new GarravioRedirectResultModel() { RedirectLink = redirToFullUrl, IsSuccess = true, SessionID = information.SessionID };
			}
			catch (Exception x)
			{
				LogCentral.Current.LogError("Error during Web API call.", x);
				HttpResponseMessage response = new HttpResponseMessage(System.Net.HttpStatusCode.NotFound)
				{
					Content = new StringContent(x.Message)
				};
				throw new HttpResponseException(response);
			}
		}

		/// <summary>
		/// Sends an E-mail using an SMTP host.
		/// </summary>
		/// <param name="information">Required information for the call.</param>
		[HttpPost]
		public void SendEMail(EMailSendInputModel information)
		{
			// One separate message and SMTP client per receiver, so receivers never see each
			// other's addresses. A failure stops at that receiver; earlier mails are already sent.
			try
			{
				// The key is checked before anything else, so an invalid key never reaches the
				// mail server.
				checkApiKey(information.ApiKey);
				new WindowsClientEMailProcessor(Am).FillFromProject(information);
				foreach (string strEMail in information.ReceiverEMailAddresses)
				{
					using var message = new MailMessage()
					{
						From = new MailAddress(information.EMailDefaultSenderAddress, information.EMailDefaultSenderDisplayName)
					};
					message.To.Add(new MailAddress(strEMail, strEMail));
					message.Subject = information.MessageSubject;
					message.Body = information.MessageBody;
					message.BodyEncoding = System.Text.Encoding.UTF8;
					message.SubjectEncoding = System.Text.Encoding.UTF8;
					if (information.Attachments != null && information.Attachments.Any())
					{
						foreach (var attachment in information.Attachments)
						{
							// Each message gets its own stream over the attachment bytes, since a
							// stream read for one send cannot be reused for the next.
							message.Attachments.Add(new System.Net.Mail.Attachment(new MemoryStream(attachment.AttachmentContent), attachment.AttachmentFileName));
						}
					}
					using var smtpClient = getSmtpClient(information.SmtpServerInformation);
					LogCentral.Current.Info("--");
					LogCentral.Current.Info("Sending SMTP mail:");
					LogCentral.Current.Info("    Server = '" + smtpClient.Host + "'");
					LogCentral.Current.Info("    Delivery format = '" + smtpClient.DeliveryFormat.ToString() + "'");
					LogCentral.Current.Info("    Delivery method = '" + smtpClient.DeliveryMethod.ToString() + "'");
					LogCentral.Current.Info("    Enable SSL = '" + smtpClient.EnableSsl + "'");
					LogCentral.Current.Info("    Port = '" + smtpClient.Port + "'");
					LogCentral.Current.Info("    Use default credentials = '" + smtpClient.UseDefaultCredentials + "'");
					LogCentral.Current.Info("    Timeout = '" + smtpClient.Timeout + "'");
					// Only the user name and domain are logged; the password is left out.
					LogCentral.Current.Info("    User name = '" + information.SmtpServerInformation.SmtpUserName + "'");
					LogCentral.Current.Info("    User domain = '" + information.SmtpServerInformation.SmtpUserDomain + "'");
					LogCentral.Current.Info("Message:");
					LogCentral.Current.Info("    Receivers = '" + message.To.ToString() + "'");
					LogCentral.Current.Info("    From = '" + message.From.ToString() + "'");
					LogCentral.Current.Info("    Sender = '" + message.Sender + "'");
					LogCentral.Current.Info("    Subject = '" + message.Subject + "'");
					LogCentral.Current.Info("--");
					smtpClient.Send(message);
				}
			}
			catch (Exception x)
			{
				LogCentral.Current.LogError("Error during Web API call.", x);
				HttpResponseMessage response = new HttpResponseMessage(System.Net.HttpStatusCode.NotFound)
				{
					Content = new StringContent(x.Message)
				};
				// All errors become 404 with the exception message, the same contract as the
				// redirect call.
				throw new HttpResponseException(response);
			}
		}

		/// <summary>
		/// Rejects a missing key, a missing configured key and any mismatch. The comparison ignores
		/// case, so keys differing only in letter case are accepted.
		/// </summary>
		private static void checkApiKey(string apiKey)
		{
			string configuredApiKey = ApiKey;
			if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(configuredApiKey) || !configuredApiKey.EqualsNoCase(apiKey))
			{
				LogCentral.Current.Info("Wrong API key received.");
				throw new Exception(GlobalRes.ApiKeyWrong);
			}
		}
		private static string ApiKey
		{
			get
			{
                // Read on every call, so a changed setting takes effect without restart.
                string apiKey = ApiKeyHelper.ApiKey;
				return apiKey;
			}
		}

		internal static System.Net.Mail.SmtpClient getSmtpClient(EMailSmtpServerModel information)
		{
			var client = new System.Net.Mail.SmtpClient()
			{
				Host = information.SmtpServer,
				UseDefaultCredentials = information.SmtpUseDefaultCredentials
			};
			// A port of 0 means "not set" and leaves the client's default port.
			if (information.SmtpPort != 0)
			{
				client.Port = information.SmtpPort;
			}
			// SSL is only ever switched on, never off, so a client default of on is kept.
			if (information.SmtpEnableSsl)
			{
				client.EnableSsl = true;
			}
			// Credentials are set only when a user name is given; otherwise the client sends none
			// of its own unless default credentials are requested.
			if (!string.IsNullOrEmpty(information.SmtpUserName))
			{
				var credential = new NetworkCredential()
				{
					UserName = information.SmtpUserName,
					Password = information.SmtpUserPassword
				};
				// The domain is set only when given, so an empty domain leaves the credential's
				// default.
				if (!string.IsNullOrEmpty(information.SmtpUserDomain))
				{
					credential.Domain = information.SmtpUserDomain;
				}
				client.Credentials = credential;
			}
			return client;
		}
    }
}
