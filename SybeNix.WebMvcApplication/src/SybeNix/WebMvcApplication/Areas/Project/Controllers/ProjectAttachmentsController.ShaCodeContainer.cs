/*
 * Serves a project's own attachments as an HTML page plus JSON and file endpoints for refreshing,
 * uploading, linking server files, downloading single files or ZIP archives, deleting and
 * renaming. Each action body runs inside DoCallExceptionWrapped and repeats the same gate: resolve
 * the current project, then look up the current user in that project's UserManager, then check
 * read rights and, for changing actions, write rights. Attachments fetched by ID are accepted only
 * if IsProjectAttachment matches them to the project. Every successful JSON write response carries
 * a freshly built attachment list, so the client can replace its table without another request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAttachments;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
  /// <summary>
  /// Maintains project-level attachments.
  /// </summary>
  [Authorize(Policy = "project")]
  [Route("project/attachments")]
  [Area("Project")]
  public sealed class ProjectAttachmentsController : ProjectMvcBaseController
  {
    /// <summary>
    /// Initializes a new <see cref="ProjectAttachmentsController"/>.
    /// </summary>
    public ProjectAttachmentsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectAttachmentsController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(
                httpContextAccessor,
                environment,
                settings,
                repositories,
                authorizationService,
                logger,
                toastNotification,
                viewRenderer,
                webHostEnvironment,
                memoryCaching,
                anonymousIdFeature)
    {
    }

    /// <summary>
    /// Shows project-level attachments.
    /// </summary>
    [HttpGet("")]
    public IActionResult Index()
    {
      // Failures are returned in a fixed order: unknown project, then unknown user, then missing
      // read permission. This HTML action answers a missing permission with HttpForbiddenResult,
      // not the JSON 403 body.
      return DoCallExceptionWrapped(() =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        // The user is resolved through the project's own UserManager, so an ID that this project
        // does not know yields UserNotFound.
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectAttachments(user))
        {
          return HttpForbiddenResult();
        }

        // The manage flag in the model is computed only for rendering; every write action checks
        // the permission again on its own.
        return View("~/Areas/Project/Views/ProjectAttachments/Index.cshtml", CreateModel(project, user));
      });
    }

    /// <summary>
    /// Returns the current attachment table for the project-level attachment page.
    /// </summary>
    [HttpGet("refresh")]
    [Produces("application/json")]
    public IActionResult Refresh()
    {
      // Returns the same list that Index embeds, but as JSON with a success flag, so the page can
      // reload its table in place.
      return DoCallExceptionWrapped(() =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectAttachments(user))
        {
          // JSON callers get a 403 whose body has success false and a message, instead of the
          // page-style forbidden result.
          return JsonForbidden();
        }

        return Json(new
        {
          success = true,
          attachments = CreateAttachmentModels(project)
        });
      });
    }

    /// <summary>
    /// Read access depends only on the user, while write access below also takes the project into
    /// account.
    /// </summary>
    internal static bool CanViewProjectAttachments(User user)
    {
      return PlanningAttachmentService.CanReadProjectAttachments(user);
    }

    internal static bool CanManageProjectAttachments(Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
      return PlanningAttachmentService.CanWriteProjectAttachments(project, user);
    }

    /// <summary>
    /// A null project name is turned into an empty string so the view never receives null.
    /// </summary>
    private static ProjectAttachmentsIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
      return new ProjectAttachmentsIndexViewModel
      {
        ProjectId = project.ID,
        ProjectName = project.Name ?? string.Empty,
        CanManageProjectAttachments = CanManageProjectAttachments(project, user),
        AllowAttachmentLinking = project.Settings.AllowAttachmentLinking,
        Attachments = CreateAttachmentModels(project)
      };
    }

    /// <summary>
    /// Every success response calls this after its change has been applied, so the returned list
    /// already shows the new state.
    /// </summary>
    private static List<AttachmentViewModel> CreateAttachmentModels(Runtime.Code.BusinessLogic.Projects.Project project)
    {
      return TestLibraryDetailViewModelHelper.CreateAttachmentModels(project.Attachments);
    }

    /// <summary>
    /// The project is read through ISimpleAttachmentAware to get its ID and Type. A match needs an
    /// equal ObjectID and an ObjectType that is equal ignoring case, so types that differ only in
    /// letter case still match.
    /// </summary>
    private static bool IsProjectAttachment(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.Attachments.Attachment attachment)
    {
      ISimpleAttachmentAware attachmentAware = project;
      return attachment.ObjectID == attachmentAware.ID
        && string.Equals(attachment.ObjectType, attachmentAware.Type, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reports failure with HTTP 200 and success false, so clients must check the success flag
    /// rather than the status code.
    /// </summary>
    private IActionResult JsonError(string message)
    {
      return Json(new
      {
        success = false,
        message
      });
    }

    private IActionResult JsonForbidden()
    {
      // Unlike JsonError, this sets status 403 and still returns a JSON body with the localized
      // message.
      return StatusCode(
          403,
          new
          {
            success = false,
            message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
          });
    }

    /// <summary>
    /// Downloads project-level attachments as ZIP archive.
    /// </summary>
    [HttpGet("download")]
    public async Task<IActionResult> DownloadAllAttachments()
    {
      // The async lambda makes DoCallExceptionWrapped produce a task, which is awaited here to get
      // the result.
      return await DoCallExceptionWrapped(async () =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectAttachments(user))
        {
          return HttpForbiddenResult();
        }

        // A null ID list selects all project attachments. Entries whose file is missing are
        // dropped, and if none remain the request gets 400 instead of an empty archive.
        var attachments = GetDownloadableProjectAttachments(project, null);
        if (attachments.Count <= 0)
        {
          return BadRequest(WebUiRes.UiProjectHasNoDownloadableAttachments_Manual);
        }

        // The whole archive is built in memory before the response starts, so memory use grows
        // with the total size of the files.
        var zipStream = await CreateZipStream(attachments);

        // The download name comes from the project name and goes through the same file-name
        // sanitizing as the entries.
        return File(zipStream, "application/zip", CreateProjectAttachmentsZipFileName(project));
      });
    }

    /// <summary>
    /// Downloads selected project-level attachments as ZIP archive.
    /// </summary>
    [HttpGet("download-selected")]
    public async Task<IActionResult> DownloadSelectedAttachments([FromQuery] int[] attachmentIds)
    {
      // IDs are bound from repeated query keys, for example attachmentIds=3&attachmentIds=7.
      return await DoCallExceptionWrapped(async () =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectAttachments(user))
        {
          return HttpForbiddenResult();
        }

        // Filtering runs over project.Attachments, so IDs of other objects' attachments are simply
        // ignored. An empty array becomes an empty set, which matches nothing and leads to 400;
        // only a null argument would select every attachment.
        var attachments = GetDownloadableProjectAttachments(project, attachmentIds);
        if (attachments.Count <= 0)
        {
          return BadRequest(WebUiRes.UiSelectedProjectAttachmentsNotDownloadable_Manual);
        }

        var zipStream = await CreateZipStream(attachments);

        return File(zipStream, "application/zip", CreateProjectAttachmentsZipFileName(project));
      });
    }

    /// <summary>
    /// Each ID is looked up through AttachmentManager. Unknown IDs and attachments of other objects
    /// are dropped, so IDs that are not positive, repeated or foreign never reach Delete. The
    /// result follows the set's enumeration order, not the order of the request.
    /// </summary>
    private static List<Runtime.Code.BusinessLogic.Attachments.Attachment> GetSelectedProjectAttachments(
        Runtime.Code.BusinessLogic.Projects.Project project,
        IEnumerable<int> attachmentIds)
    {
      var selectedIds = CreateSelectedAttachmentIdSet(attachmentIds);
      if (selectedIds.Count <= 0)
      {
        return new List<Runtime.Code.BusinessLogic.Attachments.Attachment>();
      }

      return selectedIds
          .Select(project.AttachmentManager.GetAttachmentByID)
          .Where(attachment => attachment != null && IsProjectAttachment(project, attachment))
          .Select(attachment => attachment)
          .ToList();
    }

    private static List<Runtime.Code.BusinessLogic.Attachments.Attachment> GetDownloadableProjectAttachments(
        Runtime.Code.BusinessLogic.Projects.Project project,
        IEnumerable<int> attachmentIds)
    {
      // Null and empty mean different things here: null means no filter at all, while an empty set
      // rejects every attachment.
      var selectedIds = attachmentIds == null ? null : CreateSelectedAttachmentIdSet(attachmentIds);

      // An attachment with a null FilePath counts as missing and is left out.
      return project.Attachments
          .Cast<Runtime.Code.BusinessLogic.Attachments.Attachment>()
          .Where(attachment => selectedIds == null || selectedIds.Contains(attachment.ID))
          .Where(attachment => attachment.FilePath?.Exists ?? false)
          .ToList();
    }

    /// <summary>
    /// The archive is opened with leaveOpen true, so disposing it at the end of the using block
    /// writes the ZIP directory without closing the MemoryStream that is returned.
    /// </summary>
    private static async Task<MemoryStream> CreateZipStream(IReadOnlyCollection<Runtime.Code.BusinessLogic.Attachments.Attachment> attachments)
    {
      var zipStream = new MemoryStream();
      using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Create, true))
      {
        var knownNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var attachment in attachments)
        {
          var file = attachment.FilePath;
          // File existence is checked again because time passes between filtering and writing; a
          // file gone by then is skipped and the archive has fewer entries.
          if (file == null || !file.Exists)
          {
            continue;
          }

          // Entry names are made unique per archive, ignoring case, so two attachments with the
          // same export name do not overwrite each other on extraction.
          var entry = archive.CreateEntry(CreateUniqueZipEntryName(attachment, knownNames), CompressionLevel.Optimal);
          await using (var entryStream = entry.Open())
          await using (var fileStream = file.OpenRead())
          {
            await fileStream.CopyToAsync(entryStream);
          }
        }
      }

      // The stream must be rewound after the archive is disposed, or the response would read from
      // the end and send nothing.
      zipStream.Position = 0;
      return zipStream;
    }

    /// <summary>
    /// Keeps the first use of a name and adds " (n)" before the extension, starting at 2. For
    /// example, "report.pdf" twice gives "report.pdf" and "report (2).pdf"; a third "Report.PDF"
    /// collides with both ignoring case and becomes "Report (3).PDF". A later real "report (2).pdf"
    /// becomes "report (2) (2).pdf".
    /// </summary>
    private static string CreateUniqueZipEntryName(
        Runtime.Code.BusinessLogic.Attachments.Attachment attachment,
        HashSet<string> knownNames)
    {
      var baseName = SybeNixStringHelper.MakeValidFileName(attachment.GetExportFileName());
      if (knownNames.Add(baseName))
      {
        return baseName;
      }

      var extension = Path.GetExtension(baseName);
      var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(baseName);
      var suffix = 2;
      while (true)
      {
        var candidate = $"{fileNameWithoutExtension} ({suffix}){extension}";
        if (knownNames.Add(candidate))
        {
          return candidate;
        }

        suffix++;
      }
    }

    private static HashSet<int> CreateSelectedAttachmentIdSet(IEnumerable<int> attachmentIds)
    {
      // A null input becomes an empty set, IDs that are not positive are dropped and repeats
      // collapse. For example, [5, 0, -1, 5] gives {5}.
      return (attachmentIds ?? Array.Empty<int>()).Where(attachmentId => attachmentId > 0).ToHashSet();
    }

    private static string CreateProjectAttachmentsZipFileName(Runtime.Code.BusinessLogic.Projects.Project project)
    {
      // The result is the project name, " - ", the localized word for attachments in lower case,
      // and ".zip", all cleaned by MakeValidFileName. A null project name adds nothing, so the
      // name starts with " - ".
      return SybeNixStringHelper.MakeValidFileName(
              project.Name + " - " + WebUiRes.UiAttachments_2C7A4201.ToLower(CultureInfo.CurrentUICulture) + ".zip");
    }

    private static string GetAttachmentDisplayName(Runtime.Code.BusinessLogic.Attachments.Attachment attachment)
    {
      // Falls back to the stored file name when the readable name is null, empty or only
      // whitespace.
      return !string.IsNullOrWhiteSpace(attachment.UserReadableName)
              ? attachment.UserReadableName
              : attachment.FileName;
    }

    /// <summary>
    /// Used only by the file download, which answers with a plain 404 text; the JSON actions report
    /// a missing attachment through JsonError instead.
    /// </summary>
    private IActionResult AttachmentNotFound(int id)
    {
      return NotFound(string.Format(CultureInfo.CurrentUICulture,
              WebUiRes.UiAttachmentWithIdWasNotFound_Manual,
              id));
    }

    private IActionResult AttachmentFileNotFound(int id)
    {
      return NotFound(string.Format(CultureInfo.CurrentUICulture,
              WebUiRes.UiAttachmentFileForIdWasNotFound_Manual,
              id));
    }

    /// <summary>
    /// Links a file already available on the server to the project.
    /// </summary>
    [HttpPost("link")]
    [Produces("application/json")]
    public IActionResult LinkAttachment([FromBody] ProjectAttachmentLinkRequest request)
    {
      // Steps run in order: permissions, the project's linking setting, path resolution, upload
      // validation and then import, and each step can end the request with a JSON error.
      return DoCallExceptionWrapped(() =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        // Both read and write rights are required, as in every changing action.
        if (!CanViewProjectAttachments(user) || !CanManageProjectAttachments(project, user))
        {
          return JsonForbidden();
        }

        if (!project.Settings.AllowAttachmentLinking)
        {
          return JsonError(WebUiRes.UiAttachmentLinkingDisabled_Manual);
        }

        // A missing body gives a null path, which ends with the same "enter a server file path"
        // message as an empty input.
        if (!TryResolveServerAttachmentFile(request?.FilePath, out var file, out var errorMessage))
        {
          return JsonError(errorMessage);
        }

        if (!WebAttachmentUploadValidator.TryValidate(project, file, out errorMessage))
        {
          return JsonError(errorMessage);
        }

        // The imported file is the same FileInfo that the validator has just checked.
        project.AttachmentManager.ImportFile(file, true, project, user);

        return Json(new
        {
          success = true,
          message = WebUiRes.UiAttachmentLinked_Manual,
          attachments = CreateAttachmentModels(project)
        });
      });
    }

    /// <summary>
    /// The out file is first set to a fixed placeholder under the temp path, so it always has a
    /// value; callers must ignore it when the method returns false.
    /// </summary>
    private static bool TryResolveServerAttachmentFile(string requestedFilePath, out FileInfo file, out string errorMessage)
    {
      file = new FileInfo(Path.Combine(Path.GetTempPath(), "invalid-attachment"));

      if (string.IsNullOrWhiteSpace(requestedFilePath))
      {
        errorMessage = WebUiRes.UiPleaseEnterAServerFilePath_Manual;
        return false;
      }

      var normalizedInput = requestedFilePath.Trim();
      // Only fully qualified paths pass, such as "C:\data\a.pdf" or "/srv/a.pdf"; a relative input
      // like "data\a.pdf" is rejected with the same message as an empty one.
      if (!Path.IsPathFullyQualified(normalizedInput))
      {
        errorMessage = WebUiRes.UiPleaseEnterAServerFilePath_Manual;
        return false;
      }

      try
      {
        // GetFullPath collapses dot segments, so "/srv/files/../a.pdf" resolves to "/srv/a.pdf"
        // before the existence check.
        file = new FileInfo(Path.GetFullPath(normalizedInput));
        if (file.Exists)
        {
          errorMessage = string.Empty;
          return true;
        }
      }
      catch
      {
        // Any exception while building or probing the path is reported the same way as a path that
        // does not exist.
        errorMessage = string.Format(
            CultureInfo.CurrentUICulture,
            WebUiRes.UiPathWasNotFound_Manual,
            normalizedInput);
        return false;
      }

      // Reached when the path resolved without error but no file exists there.
      errorMessage = string.Format(
          CultureInfo.CurrentUICulture,
          WebUiRes.UiPathWasNotFound_Manual,
          normalizedInput);
      return false;
    }

    /// <summary>
    /// Downloads one project-level attachment.
    /// </summary>
    [HttpGet("download/{id:int}")]
    public IActionResult DownloadAttachment([FromRoute] int id)
    {
      return DoCallExceptionWrapped(() =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectAttachments(user))
        {
          return HttpForbiddenResult();
        }

        // The route ID is checked against the project, so an ID that belongs to another object's
        // attachment gives 404, as an unknown ID does.
        var attachment = project.AttachmentManager.GetAttachmentByID(id);
        if (attachment == null || !IsProjectAttachment(project, attachment))
        {
          return AttachmentNotFound(id);
        }

        var file = attachment.FilePath;
        if (file == null || !file.Exists)
        {
          return AttachmentFileNotFound(id);
        }

        // The file is streamed straight from disk. Its MIME type comes from HtmlConversionHelper,
        // and the suggested name is the display name rather than the stored file name.
        return PhysicalFile(
                file.FullName,
                HtmlConversionHelper.IntelliGetMimeType(file.FullName, true),
                GetAttachmentDisplayName(attachment));
      });
    }

    /// <summary>
    /// Uploads a project-level attachment.
    /// </summary>
    [HttpPost("upload")]
    [Produces("application/json")]
    public async Task<IActionResult> UploadAttachment(IFormFile file)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectAttachments(user) || !CanManageProjectAttachments(project, user))
        {
          return JsonForbidden();
        }

        // A missing file or an empty one is rejected before anything is read.
        if (file == null || file.Length <= 0)
        {
          return JsonError(WebUiRes.UiNoAttachmentFileWasSelected_406809EB);
        }

        // The whole upload is buffered in memory, so the validator and the import both work on the
        // same bytes.
        using var stream = new MemoryStream();
        await file.CopyToAsync(stream);
        var content = stream.ToArray();

        // Validation gets the client-supplied file name together with the content, and a rejection
        // returns its message as a JSON error.
        if (!WebAttachmentUploadValidator.TryValidate(project, file.FileName, content, out var errorMessage))
        {
          return JsonError(errorMessage);
        }

        // Imports the validated bytes under the client's file name, attached to this project and
        // recorded for the current user.
        project.AttachmentManager.ImportFile(content, file.FileName, project, user);

        return Json(new
        {
          success = true,
          message = WebUiRes.UiAttachmentUploaded_41377FE9,
          attachments = CreateAttachmentModels(project)
        });
      });
    }

    /// <summary>
    /// Deletes a project-level attachment.
    /// </summary>
    [HttpPost("delete/{id:int}")]
    [Produces("application/json")]
    public IActionResult DeleteAttachment([FromRoute] int id)
    {
      return DoCallExceptionWrapped(() =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectAttachments(user) || !CanManageProjectAttachments(project, user))
        {
          return JsonForbidden();
        }

        // Lookup plus the ownership check keeps this action from deleting an attachment that
        // belongs to another object.
        var attachment = project.AttachmentManager.GetAttachmentByID(id);
        if (attachment == null || !IsProjectAttachment(project, attachment))
        {
          return JsonError(WebUiRes.UiTheAttachmentWasNotFound_22585B02);
        }

        attachment.Delete();

        return Json(new
        {
          success = true,
          message = WebUiRes.UiAttachmentDeleted_FF820EF4,
          attachments = CreateAttachmentModels(project)
        });
      });
    }

    /// <summary>
    /// Deletes selected project-level attachments.
    /// </summary>
    [HttpPost("delete-selected")]
    [Produces("application/json")]
    public IActionResult DeleteSelectedAttachments([FromBody] AttachmentIdsRequest request)
    {
      return DoCallExceptionWrapped(() =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectAttachments(user) || !CanManageProjectAttachments(project, user))
        {
          return JsonForbidden();
        }

        // A null request or an ID list that matches nothing gives the same "not found" error as a
        // single missing attachment.
        var attachments = GetSelectedProjectAttachments(project, request?.AttachmentIds);
        if (attachments.Count <= 0)
        {
          return JsonError(WebUiRes.UiTheAttachmentWasNotFound_22585B02);
        }

        // Attachments are deleted one at a time; if one Delete throws, the loop stops, earlier
        // attachments stay deleted and later ones stay in place.
        foreach (var attachment in attachments)
        {
          attachment.Delete();
        }

        return Json(new
        {
          success = true,
          message = WebUiRes.UiAttachmentDeleted_FF820EF4,
          attachments = CreateAttachmentModels(project)
        });
      });
    }

    /// <summary>
    /// Updates editable metadata of a project-level attachment.
    /// </summary>
    [HttpPost("update/{id:int}")]
    [Produces("application/json")]
    public IActionResult UpdateAttachment([FromRoute] int id, [FromBody] AttachmentMetadataUpdateRequest request)
    {
      return DoCallExceptionWrapped(() =>
      {
        var project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectAttachments(user) || !CanManageProjectAttachments(project, user))
        {
          return JsonForbidden();
        }

        var attachment = project.AttachmentManager.GetAttachmentByID(id);
        if (attachment == null || !IsProjectAttachment(project, attachment))
        {
          return JsonError(WebUiRes.UiTheAttachmentWasNotFound_22585B02);
        }

        // The display name must contain more than whitespace; remarks may be null or empty.
        if (request == null || string.IsNullOrWhiteSpace(request.UserReadableName))
        {
          return JsonError(WebUiRes.UiTheAttachmentDisplayNameIsRequired_Manual);
        }

        // Only the display name and the remarks are passed on; the file itself and the owner are
        // left as they are.
        WebAttachmentMetadataUpdater.Update(attachment, request.UserReadableName, request.Remarks);

        return Json(new
        {
          success = true,
          message = WebUiRes.UiAttachmentSaved_Manual,
          attachments = CreateAttachmentModels(project)
        });
      });
    }
  }
}
