/*
 * Decides whether a user may mail reports, validates a mail request, renders the report to a PDF
 * in a temporary folder created per call, sends it through the project's e-mail provider and
 * removes the file and folder again. Send first builds the mail information, and any validation
 * failure returns a result before the file system is touched. Each result carries a success flag,
 * a localized message and the recipient count.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Validates and sends a HTML report template as a PDF attachment.
	/// </summary>
	internal static class HtmlTemplateReportEmailHelper
	{
		/// <summary>
		/// A reports GUI setting in the project wins; otherwise the element's default role applies.
		/// All admits every user; otherwise the user needs the mapped role or higher, and a role
		/// that maps to null denies.
		/// </summary>
		public static bool CanSendReportMail(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
		{
			ProjectGuiSettingItem guiItem = project.Settings.GuiSettings.FirstOrDefault(x => x.Element == GuiElement.Reports);
			GuiUserRole role = guiItem?.Role ?? GuiElementDefaultRoleAttribute.GetDefaultRole(GuiElement.Reports);
			UserRole? minimumRole = role.MapRole();

			return role == GuiUserRole.All ||
				(minimumRole != null && user.HasRoleOrGreater(minimumRole.Value));
		}

		public static HtmlTemplateReportEmailResult CreateForbiddenResult() => new(false, WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C, 0);

		public static HtmlTemplateReportEmailResult Send(
			Runtime.Code.BusinessLogic.Projects.Project project,
			Runtime.Code.BusinessLogic.Base.DBObjectBase scopeObject,
			HtmlTemplateReportFile report,
			ReportsHtmlTemplateEmailRequest request,
			string html,
			string baseUrl,
			Action<Exception> logException)
		{
			// A non-null result means validation failed; information is filled only when this
			// returns null.
			HtmlTemplateReportEmailResult failure = CreateEmailInformation(
				project,
				scopeObject,
				request,
				out EMailInformation information);

			if (failure != null)
				return failure;

			if (information == null)
				return new HtmlTemplateReportEmailResult(false, WebUiRes.UiTheEMailCouldNotBeSent_Manual, 0);

			HtmlTemplateReportTempAttachment attachment = null;

			try
			{
				// The attachment is assigned only after it is fully written, because
				// CreateTempAttachment removes its own partial output before rethrowing; finally
				// then cleans up only what exists.
				attachment = CreateTempAttachment(project, report, html, baseUrl);
				information.AttachmentFilePaths = new[] { attachment.FilePath };
				project.Context.EMailSendingProvider.SendEMail(information);
			}
			catch (Exception ex)
			{
				// Every failure while rendering, writing or sending is passed to the caller's
				// logger and turned into a failed result carrying the exception message.
				logException(ex);

				return new HtmlTemplateReportEmailResult(
					false,
					string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTheEMailCouldNotBeSentFormat_Manual, ex.Message),
					0);
			}
			finally
			{
				if (attachment != null)
					DeleteTempAttachment(attachment);
			}

			// One recipient selects the singular message, any other count the plural one.
			int recipientCount = information.ReceiverEMailAddresses?.Length ?? 0;

			return new HtmlTemplateReportEmailResult(
				true,
				recipientCount == 1 ? WebUiRes.UiTheEMailWasSent_Manual : WebUiRes.UiTheEMailsWereSent_Manual,
				recipientCount);
		}

		private static HtmlTemplateReportEmailResult CreateEmailInformation(
			Runtime.Code.BusinessLogic.Projects.Project project,
			Runtime.Code.BusinessLogic.Base.DBObjectBase scopeObject,
			ReportsHtmlTemplateEmailRequest request,
			out EMailInformation information)
		{
			information = null;

			if (request == null)
				return new HtmlTemplateReportEmailResult(false, WebUiRes.UiTheEMailCouldNotBeSent_Manual, 0);

			if (!project.Settings.IsSmtpClientConfigured)
				return new HtmlTemplateReportEmailResult(
					false,
					WebUiRes.UiSmtpServerAndSenderAddressAreNotFullyConfigured_Manual,
					0);

			string[] receivers = NormalizeReceiverEMailAddresses(request.ReceiverEMailAddresses);

			if (receivers.Length == 0)
				return new HtmlTemplateReportEmailResult(false, WebUiRes.UiEnterAtLeastOneRecipientAddress_Manual, 0);

			// Only the first invalid address is reported, and in its entered spelling.
			string invalidReceiver = receivers.FirstOrDefault(address =>
				!StringHelper.IsValidEMailAddress(address));

			if (!string.IsNullOrEmpty(invalidReceiver))
				return new HtmlTemplateReportEmailResult(
					false,
					string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTheEMailAddress0IsInvalid_Manual, invalidReceiver),
					0);

			string subject = NormalizeText(request.MessageSubject);
			string body = NormalizeText(request.MessageBody);

			// Either a subject or a body is enough; both may not be empty after trimming.
			if (subject.Length <= 0 && body.Length <= 0)
				return new HtmlTemplateReportEmailResult(false, WebUiRes.UiTheSubjectOrContentIsRequired_Manual, 0);

			// Placeholders in subject and body are resolved against the scope object passed to
			// Send.
			information = new EMailInformation
			{
				ReceiverEMailAddresses = receivers,
				MessageSubject = subject,
				MessageBody = body,
				EMailPlaceholderReplacer = new DefaultEMailPlaceholderReplacer(scopeObject),
			};

			return null;
		}

		private static string[] NormalizeReceiverEMailAddresses(string value)
		{
			// TrimEntries combined with RemoveEmptyEntries already drops whitespace-only entries.
			// Distinct ignores case and keeps the first spelling seen.
			return (value ?? string.Empty)
				.Split(new[] { ',', ';', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
				.Where(x => x.Length > 0)
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}

		private static string NormalizeText(string value)
		{
			return (value ?? string.Empty).Trim();
		}

		private static HtmlTemplateReportTempAttachment CreateTempAttachment(
			Runtime.Code.BusinessLogic.Projects.Project project,
			HtmlTemplateReportFile report,
			string html,
			string baseUrl)
		{
			// A new GUID folder per call keeps concurrent sends from colliding on the same PDF
			// file name.
			string tempFolderPath = Path.Combine(
				Path.GetTempPath(),
				$"garravio-report-mail-{Guid.NewGuid():N}");

			Directory.CreateDirectory(tempFolderPath);

			string tempFilePath = null;

			try
			{
				tempFilePath = Path.Combine(
					tempFolderPath,
					HtmlTemplateReportPdfHelper.CreateFileName(project, report));

				File.WriteAllBytes(
					tempFilePath,
					HtmlTemplateReportPdfHelper.CreateContent(project, report, html, baseUrl));
			}
			catch
			{
				// tempFilePath is still null if building the name failed; TryDeleteFile skips
				// blank paths, so only the folder is removed then.
				DeleteTempAttachment(new HtmlTemplateReportTempAttachment(tempFilePath, tempFolderPath));
				throw;
			}

			return new HtmlTemplateReportTempAttachment(tempFilePath, tempFolderPath);
		}

		private static void DeleteTempAttachment(HtmlTemplateReportTempAttachment attachment)
		{
			TryDeleteFile(attachment.FilePath);
			// The file goes first because Directory.Delete without the recursive flag removes only
			// an empty folder. Both steps swallow errors so cleanup cannot replace the send
			// result.
			TryDeleteFolder(attachment.FolderPath);
		}

		private static void TryDeleteFile(string filePath)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
					File.Delete(filePath);
			}
			catch
			{
			}
		}

		private static void TryDeleteFolder(string folderPath)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(folderPath) && Directory.Exists(folderPath))
					Directory.Delete(folderPath);
			}
			catch
			{
			}
		}

		private sealed record HtmlTemplateReportTempAttachment(string FilePath, string FolderPath);
	}
}
