/*
 * Emails a status-share link built from the project's configured web access base URL and a
 * relative path, and reports the outcome as a bool instead of throwing.
 */
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Code.Services.StatusReports;

using System.Security.Cryptography;
using System.Text.Json;
using DevExpress.Spreadsheet;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging.Abstractions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

namespace SybeNix.WebMvcApplication.Code.Services;

public static class StatusShareDelivery
{
    /// <summary>
    /// Accepts only an absolute HTTPS URL, or HTTP on a loopback host, with no user info, query or
    /// fragment; anything else returns null.
    /// </summary>
    internal static Uri? TrustedBase(Project project) => Uri.TryCreate(project.Settings.WebAccessBaseUrl, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp && uri.IsLoopback) && uri.UserInfo.Length == 0 && uri.Query.Length == 0 && uri.Fragment.Length == 0 ? uri : null;
    public static bool TrySend(Project project, string email, string relativePath, ILogger logger) => TrySend(project, email, relativePath, logger, StatusShareText.Get(nameof(StatusShareText.MailTitle)), StatusShareText.Get(nameof(StatusShareText.MailBody)));
    internal static bool TrySend(Project project, string email, string relativePath, ILogger logger, string subject, string body)
    { var uri = TrustedBase(project); if (!project.Settings.IsSmtpClientConfigured || uri is null) return false; try { project.Context.EMailSendingProvider.SendEMail(new() { ReceiverEMailAddresses = new[] { email }, MessageSubject = subject, MessageBody = body + Environment.NewLine + uri.AbsoluteUri.TrimEnd('/') + relativePath }); return true; } catch (Exception ex) { logger.LogWarning("Status link delivery failed ({ErrorType}) at {StackTrace}", ex.GetType().Name, ex.StackTrace); return false; } }
}
