/*
 * Serves a page for composing an email to chosen recipients and two JSON endpoints that send it,
 * one of them accepting an optional uploaded attachment. Each action resolves the current project
 * and user and checks the send permission. The send paths then build an EMailInformation through
 * CreateProjectEmailInformation, which validates the request, and pass it to
 * SendProjectEmailInformation, which hands it to the project's sending provider and reports the
 * outcome as JSON. An uploaded attachment is buffered in memory, validated and written to its own
 * temporary folder, and a finally block deletes it after the send attempt. Index fills its view
 * model with recipient suggestions and email templates.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Authorize(Policy = "project")]
[Area("Project")]
[Route("project/send-email")]
public sealed class ProjectSendEmailController : ProjectMvcBaseController
{
    /// <summary>
    /// The request is validated before the uploaded file is read, so a rejected request never
    /// writes anything to disk.
    /// </summary>
    [HttpPost("send-with-attachment")]
    [Produces("application/json")]
    public async Task<IActionResult> SendWithAttachment([FromForm] ProjectSendEmailRequest request,
        [FromForm(Name = "AttachmentFile")] IFormFile attachmentFile)
    {
        return await DoCallExceptionWrapped(async () =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();

            // This endpoint answers with a JSON 403 body, while Index, which renders a page, uses
            // HttpForbiddenResult instead.
            if (!CanSendProjectEmail(project, user)) return JsonForbidden();

            IActionResult maybeError = CreateProjectEmailInformation(project, request, out EMailInformation? information);
            if (maybeError != null) return maybeError;

            // This guards the nullable out value: CreateProjectEmailInformation returns a null
            // error only after it has assigned information.
            if (information == null) return JsonError(WebUiRes.UiTheEMailCouldNotBeSent_Manual);

            // When no file was posted, the result has empty paths and no error, so the email is
            // sent without an attachment.
            ProjectSendEmailTempAttachment tempAttachment = await TryCreateTempAttachmentFile(project, attachmentFile);
            if (!string.IsNullOrEmpty(tempAttachment.ErrorMessage))
                return JsonError(tempAttachment.ErrorMessage);

            try
            {
                // An empty FilePath means no upload, so AttachmentFilePaths keeps whatever
                // CreateProjectEmailInformation left in it.
                if (!string.IsNullOrEmpty(tempAttachment.FilePath))
                {
                    information.AttachmentFilePaths = new[] { tempAttachment.FilePath };
                }

                return SendProjectEmailInformation(project, information);
            }
            finally
            {
                // The finally block runs whether sending succeeds, fails or throws. With empty
                // paths the cleanup does nothing, because both delete helpers skip blank paths.
                DeleteTempAttachment(tempAttachment);
            }
        });
    }

    /// <summary>
    /// The result carries either ErrorMessage or the file and folder paths, never both. A missing
    /// file gives an all-empty result. A zero-length file gives an error. The content is copied
    /// into a byte array so the validator can inspect the bytes together with the name.
    /// </summary>
    private static async Task<ProjectSendEmailTempAttachment> TryCreateTempAttachmentFile(
        Runtime.Code.BusinessLogic.Projects.Project project, IFormFile attachmentFile)
    {
        if (attachmentFile == null) return new ProjectSendEmailTempAttachment();

        if (attachmentFile.Length <= 0)
            return new ProjectSendEmailTempAttachment { ErrorMessage = WebUiRes.UiNoAttachmentFileWasSelected_406809EB };

        byte[] content;
        await using (var stream = new MemoryStream())
        {
            await attachmentFile.CopyToAsync(stream);
            content = stream.ToArray();
        }

        if (!WebAttachmentUploadValidator.TryValidate(project, attachmentFile.FileName, content, out string errorMessage))
            return new ProjectSendEmailTempAttachment { ErrorMessage = errorMessage };

        // Path.GetFileName drops any directory part of the client-supplied name, so
        // "dir/report.pdf" becomes "report.pdf". A blank result, such as for a name ending in a
        // separator, falls back to "attachment.bin".
        string fileName = Path.GetFileName(attachmentFile.FileName);
        if (string.IsNullOrWhiteSpace(fileName)) fileName = "attachment.bin";

        // Each upload gets its own folder named with a GUID in "N" format (32 hex digits, no
        // hyphens). Concurrent uploads with the same file name therefore cannot collide, and the
        // file keeps its original name.
        string folderPath = Path.Combine(Path.GetTempPath(), "garravio-send-email-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folderPath);

        string filePath = Path.Combine(folderPath, fileName);
        var tempAttachment = new ProjectSendEmailTempAttachment
        {
            FilePath = filePath,
            FolderPath = folderPath,
        };

        // If the write fails, any partial file and the new folder are removed before the exception
        // is rethrown to the caller.
        try
        {
            await System.IO.File.WriteAllBytesAsync(filePath, content);
        }
        catch
        {
            DeleteTempAttachment(tempAttachment);
            throw;
        }

        return tempAttachment;
    }

    /// <summary>
    /// The file must be deleted first, because Directory.Delete without the recursive flag only
    /// removes an empty folder.
    /// </summary>
    private static void DeleteTempAttachment(ProjectSendEmailTempAttachment attachment)
    {
        TryDeleteFile(attachment.FilePath);
        TryDeleteFolder(attachment.FolderPath);
    }

    /// <summary>
    /// Cleanup is best effort: exceptions are swallowed so that a failed delete inside the caller's
    /// finally block cannot replace the send result.
    /// </summary>
    private static void TryDeleteFile(string filePath)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(filePath) && System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// This is non-recursive and swallows errors, so a folder that still holds files is left in
    /// place silently.
    /// </summary>
    private static void TryDeleteFolder(string folderPath)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(folderPath) && Directory.Exists(folderPath))
            {
                Directory.Delete(folderPath);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Empty strings, not nulls, mean "not set", which lets callers test every property with
    /// string.IsNullOrEmpty.
    /// </summary>
    private sealed class ProjectSendEmailTempAttachment
    {
        public string FilePath { get; init; } = string.Empty;

        public string FolderPath { get; init; } = string.Empty;

        public string ErrorMessage { get; init; } = string.Empty;
    }

    public ProjectSendEmailController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<ProjectSendEmailController> logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature)
        : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger,
            toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
    }

    /// <summary>
    /// Renders the compose page. Permission is checked here as well as in the send actions, so the
    /// form is never shown to a user who could not send it.
    /// </summary>
    [HttpGet("")]
    public IActionResult Index()
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();

            if (!CanSendProjectEmail(project, user)) return HttpForbiddenResult();

            var model = CreateModel(project);
            return View("~/Areas/Project/Views/ProjectSendEmail/Index.cshtml", model);
        });
    }

    /// <summary>
    /// The body may be missing or unreadable, giving a null request. That case is turned into a
    /// JSON error by CreateProjectEmailInformation, and this path never carries attachments.
    /// </summary>
    [HttpPost("send")]
    [Produces("application/json")]
    public IActionResult Send([FromBody] ProjectSendEmailRequest? request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();

            return SendProjectEmail(project, user, request, null);
        });
    }

    internal static bool CanSendProjectEmail(Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
        // The decision belongs entirely to ProjectUserActionsController.CanSendEMail for this
        // project and user.
        var actions = new ProjectUserActionsController(project, user);
        return actions.CanSendEMail();
    }

    internal static string[] NormalizeReceiverEMailAddresses(string? value)
    {
        return (value ?? string.Empty)
            .Split([',', ';', '\r', '\n', '\t'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Where(address => address.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    private static string NormalizeText(string? value)
    {
        return (value ?? string.Empty).Trim();
    }

    private IActionResult SendProjectEmail(Runtime.Code.BusinessLogic.Projects.Project project, User user, ProjectSendEmailRequest? request, string[]? attachmentFilePaths)
    {
        if (!CanSendProjectEmail(project, user)) return JsonForbidden();

        IActionResult? maybeError = CreateProjectEmailInformation(project, request, out EMailInformation? information);
        if (maybeError != null) return maybeError;

        if (information == null) return JsonError(WebUiRes.UiTheEMailCouldNotBeSent_Manual);

        // This always overwrites the attachment list, so Send, which passes null, sends without
        // attachments.
        information.AttachmentFilePaths = attachmentFilePaths;
        return SendProjectEmailInformation(project, information);
    }

    /// <summary>
    /// Returns null with information set on success, or an error result with information left null.
    /// The checks run in this order: null request, SMTP configuration, at least one recipient,
    /// every address valid, then subject or body non-empty.
    /// </summary>
    private IActionResult? CreateProjectEmailInformation(Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectSendEmailRequest? request, out EMailInformation? information)
    {
        information = null;

        if (request == null) return JsonError(WebUiRes.UiTheEMailCouldNotBeSent_Manual);

        if (!project.Settings.IsSmtpClientConfigured) return JsonError(
            WebUiRes.UiSmtpServerAndSenderAddressAreNotFullyConfigured_Manual);

        string[] receiverEMailAddresses = NormalizeReceiverEMailAddresses(request.ReceiverEMailAddresses);
        if (receiverEMailAddresses.Length == 0) return JsonError(
            WebUiRes.UiEnterAtLeastOneRecipientAddress_Manual);

        // Only the first invalid address is reported, even when several fail
        // StringHelper.IsValidEMailAddress.
        string? invalidAddress =
            receiverEMailAddresses.FirstOrDefault(address => !StringHelper.IsValidEMailAddress(address));
        if (!string.IsNullOrEmpty(invalidAddress))
            return JsonError(
                string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTheEMailAddress0IsInvalid_Manual, invalidAddress));

        string messageSubject = NormalizeText(request.MessageSubject);
        string messageBody = NormalizeText(request.MessageBody);
        // Either a subject or a body is enough; the error appears only when both are empty after
        // trimming.
        if (messageSubject.Length <= 0 && messageBody.Length <= 0)
            return JsonError(WebUiRes.UiTheSubjectOrContentIsRequired_Manual);

        information = new EMailInformation
        {
            ReceiverEMailAddresses = receiverEMailAddresses,
            MessageSubject = messageSubject,
            MessageBody = messageBody,
            EMailPlaceholderReplacer = new DefaultEMailPlaceholderReplacer(project),
        };

        return null;
    }

    /// <summary>
    /// Provider exceptions are caught and logged as warnings, and their message is embedded in the
    /// JSON error text. Like JsonError, this still answers HTTP 200 with success false.
    /// </summary>
    private IActionResult SendProjectEmailInformation(Runtime.Code.BusinessLogic.Projects.Project project, EMailInformation information)
    {
        try
        {
            project.Context.EMailSendingProvider.SendEMail(information);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, ex.Message);
            return JsonError(
                string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTheEMailCouldNotBeSentFormat_Manual, ex.Message));
        }

        // A null recipient array counts as 0, which selects the plural message, as do counts of 2
        // or more. Only exactly 1 selects the singular.
        int receiverCount = information.ReceiverEMailAddresses?.Length ?? 0;
        return Json(new
        {
            success = true,
            message = receiverCount == 1 ? WebUiRes.UiTheEMailWasSent_Manual : WebUiRes.UiTheEMailsWereSent_Manual,
            receiverCount,
        });
    }

    /// <summary>
    /// Suggestions are trimmed, blanks are dropped, duplicates are removed ignoring case, and the
    /// rest is sorted case-insensitively by current culture. Templates are ordered by name, with ID
    /// breaking ties, and null text fields become empty strings.
    /// </summary>
    private static ProjectSendEmailIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project)
    {
        var receiverSuggestions = project.UserManager.GetAllDistinctEMailAddresses()
            .Select(address => address?.Trim() ?? string.Empty)
            .Where(address => address.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(address => address, StringComparer.CurrentCultureIgnoreCase)
            .Select(address => new ProjectSendEmailRecipientSuggestionViewModel { Address = address })
            .ToList();

        var mailTemplates = project.EMailTextManager.GetEMailTexts()
            .OrderBy(template => template.Name, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(template => template.ID)
            .Select(template => new ProjectSendEmailTemplateViewModel
            {
                Id = template.ID,
                Name = template.Name ?? string.Empty,
                Subject = template.Subject ?? string.Empty,
                Content = template.Content ?? string.Empty,
            })
            .ToList();

        return new ProjectSendEmailIndexViewModel
        {
            ProjectStateStorageKey = $"sybenix:project-send-email:{project.UniqueIDAsString}",
            IsSmtpClientConfigured = project.Settings.IsSmtpClientConfigured,
            ProjectName = project.ProjectName,
            ReceiverSuggestions = receiverSuggestions,
            ReceiverSuggestionsText = string.Join(Environment.NewLine, receiverSuggestions.Select(address => address.Address)),
            Templates = mailTemplates,
        };
    }

    /// <summary>
    /// The response is HTTP 200 with success false, so clients must check the success flag rather
    /// than the status code.
    /// </summary>
    private IActionResult JsonError(string message)
    {
        return Json(new
        {
            success = false,
            message,
        });
    }

    /// <summary>
    /// This uses the same success and message shape as JsonError, but with status 403, so a client
    /// can handle every failure the same way.
    /// </summary>
    private IActionResult JsonForbidden()
    {
        return StatusCode(StatusCodes.Status403Forbidden, new
        {
            success = false,
            message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C,
        });
    }
}
