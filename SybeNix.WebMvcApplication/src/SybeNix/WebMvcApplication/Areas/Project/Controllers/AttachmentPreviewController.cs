/*
 * Serves previews, downloads and metadata for project attachments, and runs a ticket exchange
 * through which a browser extension opens linked local files or links new ones. The attachment
 * endpoints pass through WithAuthorizedAttachment, which resolves project, user and attachment,
 * and then AuthorizeAttachmentAccess, which maps the attachment's owner to a visibility check
 * before the success callback runs. The preview output is chosen from the display name. It is an
 * office response, a media or image stream, a PDF, or HTML that is either rendered per request or
 * generated into a per-attachment temp cache behind a per-path semaphore. Each local-bridge flow
 * has two steps: an authenticated grant call issues a ticket, and an anonymous redeem call
 * consumes it, checks the user and permissions again, and then returns a path or imports the file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RalvenorHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attachments.Preview;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
  using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
  /// <summary>
  /// Every route sits under project/attachment-preview and needs the "project" policy, except the
  /// actions marked AllowAnonymous, which get their authority from a bearer ticket plus the request
  /// origin.
  /// </summary>
  [AreaAttribute("Project")]
  [Route("project/attachment-preview")]
  [Authorize(Policy = "project")]
  public sealed class AttachmentPreviewController : ProjectMvcBaseController
  {
    /// <summary>
    /// This is the first field of each cache token. Changing it makes every existing token
    /// mismatch, so every cached preview is generated again on its next request.
    /// </summary>
    private const int PreviewCacheVersion = 1;
    /// <summary>
    /// Holds one semaphore per cache file path, shared by all requests in the process. The comparer
    /// ignores case, so paths that differ only in letter case share one gate.
    /// </summary>
    private static readonly ConcurrentDictionary<string, SemaphoreSlim> CacheLocks = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// TryNormalizeLinkedFileAction accepts only this value and the next one, after trimming and
    /// lower-casing.
    /// </summary>
    private const string OpenLinkedFileAction = "open";
    private const string RevealLinkedFileAction = "reveal";
    /// <summary>
    /// This is the upper bound on the length of filePath that TryValidateLinkedAttachmentRequest
    /// accepts.
    /// </summary>
    private const int MaximumLinkedFilePathLength = 32767;
    /// <summary>
    /// This is the upper bound on the length of fileName that TryValidateLinkedAttachmentRequest
    /// accepts, checked before any FileInfo is built.
    /// </summary>
    private const int MaximumLinkedFileNameLength = 255;

    /// <summary>
    /// Runs the checks in a fixed order: project, user, attachment, physical file (unless
    /// requireFileExists is false), then owner-based authorization. Each failure returns its own
    /// result and skips the callback. The body runs inside the base class's DoCallExceptionWrapped.
    /// </summary>
    private async Task<IActionResult> WithAuthorizedAttachment(int id, Func<Attachment, Task<IActionResult>> successFunc,
      bool requireFileExists = true)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        Project? project = this.GetCurrentProject();

        if (project == null)
        {
          return ProjectNotFound();
        }

        User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());

        if (user == null)
        {
          return UserNotFound();
        }

        Attachment? attachment = project.AttachmentManager.GetAttachmentByID(id);

        if (attachment == null)
        {
          return AttachmentNotFound(id);
        }

        // The comparison with true treats a null FilePath and a missing file the same way.
        if (requireFileExists && (attachment.FilePath?.Exists != true))
        {
          return AttachmentFileNotFound(id);
        }

        return await AuthorizeAttachmentAccess(project, user, attachment, successFunc);
      });
    }

    /// <summary>
    /// Loads the owning object from the attachment's ObjectID and ObjectType and switches on its
    /// runtime type. Child objects are walked up to their test case, planned test case or test run,
    /// and the check of that parent decides. A null owner, an owner from another project, or an
    /// owner type not listed here yields Forbidden.
    /// </summary>
    private async Task<IActionResult> AuthorizeAttachmentAccess(Project project, User user, Attachment attachment,
      Func<Attachment, Task<IActionResult>> successFunc)
    {
      DBObjectBase? owner = project.LoadDynamicDBObject(attachment.ObjectID, attachment.ObjectType);

      if (owner == null)
      {
        return HttpForbiddenResult();
      }

      switch (owner)
      {
        case TestCase testCase:
          return await AuthorizeTestCaseAttachment(project, user, testCase, attachment, successFunc);
        // A null anywhere in the QuickRow, Variant, TestCase chain passes a null test case on,
        // which AuthorizeTestCaseAttachment turns into Forbidden.
        case TestCaseQuickCell quickCell:
          return await AuthorizeTestCaseAttachment(project, user, quickCell.QuickRow?.Variant?.TestCase, attachment,
            successFunc);
        case PlannedTestCase plannedTestCase:
          return await AuthorizePlannedTestCaseAttachment(project, user, plannedTestCase, attachment, successFunc);
        case PlannedTestCaseVariant plannedVariant:
          return await AuthorizePlannedTestCaseAttachment(project, user, plannedVariant.PlannedTestCase, attachment,
            successFunc);
        // Result items, result details, planned quick rows and planned quick cells are all
        // authorized through the test run that contains them.
        case PlannedTestCaseResultItem resultItem:
          return await AuthorizeTestRunAttachment(resultItem.PlannedTestCaseVariant?.PlannedTestCase?.TestRun,
            attachment, successFunc);
        case PlannedTestCaseResultItemDetail resultItemDetail:
          return await AuthorizeTestRunAttachment(resultItemDetail.ResultItem?.PlannedTestCaseVariant?.PlannedTestCase
            ?.TestRun, attachment, successFunc);
        case PlannedTestCaseQuickRow quickRow:
          return await AuthorizeTestRunAttachment(quickRow.PlannedVariant?.PlannedTestCase?.TestRun, attachment,
            successFunc);
        case PlannedTestCaseQuickCell quickCell:
          return await AuthorizeTestRunAttachment(quickCell.PlannedQuickRow?.PlannedVariant?.PlannedTestCase?.TestRun,
            attachment, successFunc);
        case TestRun testRun:
          return await AuthorizeTestRunAttachment(testRun, attachment, successFunc);
        case TestPlan testPlan:
          return new TestPlanController(project).CanUserSeeTestPlan(user, testPlan)
            ? await successFunc(attachment)
            : HttpForbiddenResult();
        // A Project owner only matches when its ID equals the current project's ID. A project
        // attachment from another project falls to the default case.
        case Project ownerProject when ownerProject.ID == project.ID:
          return ProjectAttachmentsController.CanViewProjectAttachments(user)
            ? await successFunc(attachment)
            : HttpForbiddenResult();
        case ReqDocument requirementDocument:
          return new ReqDocumentTreeController(project, user).CanViewDocument(requirementDocument)
            ? await successFunc(attachment)
            : HttpForbiddenResult();
        case ReqChapter requirementChapter:
          return new ReqChapterTreeController(project, user).CanViewChapter(requirementChapter)
            ? await successFunc(attachment)
            : HttpForbiddenResult();
        case ReqFolder requirementFolder:
          return new ReqFolderTreeController(project, user).CanViewFolder(requirementFolder)
            ? await successFunc(attachment)
            : HttpForbiddenResult();
        default:
          return HttpForbiddenResult();
      }
    }

    /// <summary>
    /// Both conditions must hold: the test case is non-null, and the test case tree controller
    /// reports it as visible to the user.
    /// </summary>
    private async Task<IActionResult> AuthorizeTestCaseAttachment(Project project, User user, TestCase? testCase,
      Attachment attachment, Func<Attachment, Task<IActionResult>> successFunc)
    {
      return testCase != null &&
             new TestCaseTreeController(project, user).CanViewTestCase(testCase)
        ? await successFunc(attachment)
        : HttpForbiddenResult();
    }

    /// <summary>
    /// Delegates to AuthorizeTestRunAccess with read access. The callback ignores the run it
    /// receives and always passes the attachment on.
    /// </summary>
    private async Task<IActionResult> AuthorizeTestRunAttachment(TestRun? testRun, Attachment attachment,
      Func<Attachment, Task<IActionResult>> successFunc)
    {
      if (testRun == null)
      {
        return HttpForbiddenResult();
      }

      return await this.AuthorizeTestRunAccess(testRun, Operations.Read,
        _ => successFunc(attachment));
    }

    /// <summary>
    /// Run permissions decide when the planned test case belongs to a non-empty test run. Otherwise
    /// the planned test case tree visibility decides.
    /// </summary>
    private async Task<IActionResult> AuthorizePlannedTestCaseAttachment(Project project, User user,
      PlannedTestCase? plannedTestCase, Attachment attachment, Func<Attachment, Task<IActionResult>> successFunc)
    {
      if (plannedTestCase == null)
      {
        return HttpForbiddenResult();
      }

      TestRun? runOfPlannedTestCase = plannedTestCase.TestRun;

      if (!DBObjectBase.IsNullOrEmpty(runOfPlannedTestCase))
      {
        return await AuthorizeTestRunAttachment(runOfPlannedTestCase, attachment, successFunc);
      }

      return new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedTestCase)
        ? await successFunc(attachment)
        : HttpForbiddenResult();
    }

    /// <summary>
    /// Builds the not-found text with the current UI culture, inserting the attachment ID into the
    /// localized format string.
    /// </summary>
    private IActionResult AttachmentNotFound(int id)
    {
      return this.NotFound(string.Format(CultureInfo.CurrentUICulture, WebUiRes.UiAttachmentWithIdWasNotFound_Manual,
        id));
    }

    private IActionResult AttachmentFileNotFound(int id)
    {
      return this.NotFound(string.Format(CultureInfo.CurrentUICulture, WebUiRes.UiAttachmentFileForIdWasNotFound_Manual,
        id));
    }

    /// <summary>
    /// Used when the file exists but its display name maps to no preview path.
    /// </summary>
    private IActionResult PreviewNotFound(int id)
    {
      return this.NotFound(string.Format(CultureInfo.CurrentUICulture, WebUiRes.UiNoPreviewAvailableForAttachmentId_Manual, id));
    }

    /// <summary>
    /// The two ticket stores come from dependency injection. All other services go to the project
    /// base controller.
    /// </summary>
    public AttachmentPreviewController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment,
      IAppSettings settings, IProjectAppRepositories repositories, IAuthorizationService authorizationService,
      ILogger<AttachmentPreviewController> logger, NToastNotify.IToastNotification toastNotification,
      IViewRenderService viewRenderer, Microsoft.AspNetCore.Hosting.IWebHostEnvironment webHostEnvironment,
      IMemoryCaching memoryCaching, IAnonymousIdFeature anonymousIdFeature,
      LocalBridgeLinkedFileTicketStore localBridgeLinkedFileTickets,
      LocalBridgeLinkedAttachmentTicketStore localBridgeLinkedAttachmentTickets) :
      base(httpContextAccessor, environment, settings, repositories, authorizationService, logger,
        toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
      LocalBridgeLinkedFileTickets = localBridgeLinkedFileTickets;
      LocalBridgeLinkedAttachmentTickets = localBridgeLinkedAttachmentTickets;
    }

    private LocalBridgeLinkedFileTicketStore LocalBridgeLinkedFileTickets { get; }
    private LocalBridgeLinkedAttachmentTicketStore LocalBridgeLinkedAttachmentTickets { get; }

    /// <summary>
    /// Returns the same previewKind of "document" with canPreview set to true for every attachment
    /// that passes authorization. The client is sent to the Document endpoint, which describes how
    /// to preview the file.
    /// </summary>
    [HttpGet("metadata/{id:int}")]
    [Produces("application/json")]
    public async Task<IActionResult> Metadata([FromRoute] int id)
    {
      return await WithAuthorizedAttachment(id, async attachment =>
      {
        // Present only so the lambda can be async and fit the callback signature.
        await Task.CompletedTask;
        string fileName = GetAttachmentDisplayName(attachment);
        return Json(new
        {
          success = true,
          id = attachment.ID,
          fileName,
          fileSize = attachment.FileSize,
          printableFileSize = attachment.PrintableFileSize,
          previewKind = "document",
          canPreview = true,
          previewUrl = Url.Content($"~/project/attachment-preview/document/{attachment.ID}"),
          downloadUrl = Url.Content($"~/project/attachment-preview/download/{attachment.ID}")
        });
      });
    }

    /// <summary>
    /// Streams the preview body. The file must exist, which the default requireFileExists enforces.
    /// </summary>
    [HttpGet("preview/{id:int}")]
    public async Task<IActionResult> Preview([FromRoute] int id)
    {
      return await WithAuthorizedAttachment(id, CreatePreviewResult);
    }

    /// <summary>
    /// Sends the original file. Passing a third string argument to PhysicalFile makes it a download
    /// named after the display name.
    /// </summary>
    [HttpGet("download/{id:int}")]
    public async Task<IActionResult> Download([FromRoute] int id)
    {
      // The callback checks FilePath again before using it, so it never dereferences a null path.
      return await WithAuthorizedAttachment(id, async attachment =>
      {
        await Task.CompletedTask;
        FileInfo? filePath = attachment.FilePath;

        if (filePath?.Exists != true)
        {
          return AttachmentFileNotFound(id);
        }

        return PhysicalFile(filePath.FullName,
          HtmlConversionHelper.IntelliGetMimeType(filePath.FullName, true), GetAttachmentDisplayName(attachment));
      });
    }

    /// <summary>
    /// The display name decides the branch. Office formats are tried first, then known media types,
    /// then the kind from AttachmentPreviewSupport. Any name that none of them handle gets
    /// PreviewNotFound.
    /// </summary>
    private async Task<IActionResult> CreatePreviewResult(Attachment attachment)
    {
      FileInfo? filePath = attachment.FilePath;

      if (filePath?.Exists != true)
      {
        return AttachmentFileNotFound(attachment.ID);
      }

      string displayName = GetAttachmentDisplayName(attachment);

      // Applied before any branch returns, so every preview response from this method carries the
      // same header treatment.
      FilePreviewResponse.Secure(Response);

      if (OfficePreviewResponse.Supports(displayName))
      {
        using FileStream source = System.IO.File.OpenRead(filePath.FullName);
        // The using declaration disposes the stream when this method returns.
        // OfficePreviewResponse.Content must therefore consume the stream before it returns its
        // result.
        return OfficePreviewResponse.Content(source, displayName, Logger, HttpContext.RequestAborted);
      }

      string? mediaType = FilePreviewResponse.MediaContentType(displayName);
      if (mediaType != null)
      {
        // Here the boolean argument enables range processing, so browsers can seek inside audio or
        // video.
        return PhysicalFile(filePath.FullName, mediaType, true);
      }

      switch (AttachmentPreviewSupport.GetPreviewKind(displayName))
      {
        case "image":
          return PhysicalFile(filePath.FullName,
            HtmlConversionHelper.IntelliGetMimeType(filePath.FullName, true), true);
        case "pdf":
          return PhysicalFile(filePath.FullName, "application/pdf", true);
        case "video":
          return PhysicalFile(filePath.FullName,
            HtmlConversionHelper.IntelliGetMimeType(filePath.FullName, true), true);
        case "html":
          return await CreateHtmlPreviewResult(attachment, filePath, displayName);
        default:
          return PreviewNotFound(attachment.ID);
      }
    }

    /// <summary>
    /// Text and zip previews are rendered as HTML on every request. Word files are converted once
    /// into a cached PDF, and spreadsheets once into cached HTML, through GetGeneratedPreviewFile.
    /// </summary>
    private async Task<IActionResult> CreateHtmlPreviewResult(Attachment attachment, FileInfo filePath,
      string displayName)
    {
      if (AttachmentPreviewSupport.IsTextPreview(displayName))
      {
        string html = AttachmentPreviewGenerator.CreateTextPreviewHtml(filePath, displayName);
        return Content(html, "text/html; charset=utf-8", Encoding.UTF8);
      }

      if (AttachmentPreviewSupport.IsZipPreview(displayName))
      {
        string html = AttachmentPreviewGenerator.CreateZipPreviewHtml(filePath, displayName);
        return Content(html, "text/html; charset=utf-8", Encoding.UTF8);
      }

      if (AttachmentPreviewSupport.IsWordPreview(displayName))
      {
        // The generator writes to the destination it is given, which is a temporary file and not
        // the final cache path.
        FileInfo pdf = await GetGeneratedPreviewFile(attachment, ".pdf",
          destination => AttachmentPreviewGenerator.GenerateWordPdf(filePath, destination));
        return PhysicalFile(pdf.FullName, "application/pdf", true);
      }

      if (AttachmentPreviewSupport.IsSpreadsheetPreview(displayName))
      {
        FileInfo html = await GetGeneratedPreviewFile(attachment, ".html",
          destination => AttachmentPreviewGenerator.GenerateSpreadsheetHtml(filePath, destination));
        return PhysicalFile(html.FullName, "text/html; charset=utf-8");
      }

      return PreviewNotFound(attachment.ID);
    }

    /// <summary>
    /// Returns a cached preview when its token matches the current source, and regenerates it
    /// otherwise. The token joins the version, the size, the write-time ticks and the full path,
    /// for example 1|2048|&lt;ticks&gt;|&lt;path&gt; for a 2048-byte source. If the generator
    /// throws, the exception propagates, the finally block still releases the gate, and the
    /// leftover .tmp file is deleted on the next attempt.
    /// </summary>
    private async Task<FileInfo> GetGeneratedPreviewFile(Attachment attachment, string previewExtension,
      Action<FileInfo> generator)
    {
      FileInfo? source = attachment.FilePath;
      if (source?.Exists != true)
      {
        // This guards the direct caller, because the source can disappear after the earlier
        // existence checks.
        throw new FileNotFoundException("The source file does not exist.", source?.FullName);
      }

      FileInfo cacheFile = CreateCacheFile(attachment, previewExtension);
      FileInfo tokenFile = new FileInfo(cacheFile.FullName + ".token");
      string expectedToken = $"{PreviewCacheVersion}|{source.Length}|{source.LastWriteTimeUtc.Ticks}|{source.FullName}";

      // Serializes checking and generating for one cache file, so two requests never write the
      // same .tmp or preview file at the same time.
      SemaphoreSlim gate = CacheLocks.GetOrAdd(cacheFile.FullName, _ => new SemaphoreSlim(1, 1));
      await gate.WaitAsync();

      try
      {
        // All three conditions must hold for a cache hit. Any change in source size, write time,
        // path or cache version makes the ordinal comparison fail.
        if (cacheFile.Exists
            && tokenFile.Exists
            && string.Equals(await System.IO.File.ReadAllTextAsync(tokenFile.FullName), expectedToken,
              StringComparison.Ordinal))
        {
          return cacheFile;
        }

        // The cache directory is created on the first miss, because it is not there on a fresh
        // temp folder.
        cacheFile.Directory?.Create();
        FileInfo temporaryFile = new FileInfo(cacheFile.FullName + ".tmp");

        // Removes a temporary file left behind by an earlier failed generation, so the generator
        // always starts from an empty destination.
        if (temporaryFile.Exists)
        {
          temporaryFile.Delete();
        }

        generator(temporaryFile);
        // FileInfo caches Exists from its first read. Refresh is needed to see whether a previous
        // cache file is present now.
        cacheFile.Refresh();

        if (cacheFile.Exists)
        {
          cacheFile.Delete();
        }

        // File.Move without the overwrite flag requires a free destination, which is why the old
        // cache file is deleted first.
        System.IO.File.Move(temporaryFile.FullName, cacheFile.FullName);
        // The token is written last. If the move succeeds but this write fails, the old token
        // stays and mismatches, and the next request regenerates.
        await System.IO.File.WriteAllTextAsync(tokenFile.FullName, expectedToken, Encoding.UTF8);
        cacheFile.Refresh();
        return cacheFile;
      }
      finally
      {
        gate.Release();
      }
    }

    /// <summary>
    /// Builds the path &lt;temp&gt;/SybeNixAttachmentPreviewCache/&lt;project unique
    /// ID&gt;/&lt;attachment ID&gt;/preview&lt;extension&gt;. For example, attachment 42 with
    /// ".pdf" maps to .../42/preview.pdf. Different extensions give separate cache files, separate
    /// tokens and separate locks.
    /// </summary>
    private FileInfo CreateCacheFile(Attachment attachment, string previewExtension)
    {
      Project project = attachment.Project;
      string safeName = attachment.ID.ToString(CultureInfo.InvariantCulture);
      string cacheDirectory = Path.Combine(Path.GetTempPath(), "SybeNixAttachmentPreviewCache",
        project.UniqueIDAsString, safeName);
      return new FileInfo(Path.Combine(cacheDirectory, "preview" + previewExtension));
    }

    /// <summary>
    /// Falls back to the stored FileName when UserReadableName is null, empty or only whitespace.
    /// </summary>
    private static string GetAttachmentDisplayName(Attachment attachment)
    {
      return string.IsNullOrWhiteSpace(attachment.UserReadableName)
        ? attachment.FileName
        : attachment.UserReadableName;
    }

    /// <summary>
    /// Returns a JSON description of the document built from the file content, with the URL of the
    /// Preview endpoint for the actual rendering.
    /// </summary>
    [HttpGet("document/{id:int}")]
    [Produces("application/json")]
    public async Task<IActionResult> Document([FromRoute] int id)
    {
      return await WithAuthorizedAttachment(id, attachment =>
      {
        FilePreviewResponse.Secure(Response);

        using FileStream source = System.IO.File.OpenRead(attachment.FilePath!.FullName);

        return Task.FromResult<IActionResult>(Json(OfficePreviewResponse.Describe(source,
          GetAttachmentDisplayName(attachment),
          Url.Content($"~/project/attachment-preview/preview/{attachment.ID}"), Logger, HttpContext.RequestAborted)));
      });
    }

    /// <summary>
    /// The action is normalized and the origin checked before any project or attachment is looked
    /// up. Invalid actions get 400 and foreign origins get 401. The physical-file check is turned
    /// off by the final false argument, because a linked attachment is judged by LinkedToFilePath.
    /// </summary>
    [HttpPost("local-bridge/grant/{linkedFileAction}/{id:int}")]
    [Produces("application/json")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public async Task<IActionResult> CreateLocalBridgeGrant([FromRoute(Name = "linkedFileAction")] string action, [FromRoute] int id)
    {
      if (!TryNormalizeLinkedFileAction(action, out string normalizedAction))
      {
        return BadRequest();
      }

      if (!IsKnownLocalBridgeExtensionOrigin(Request.Headers.Origin.ToString()))
      {
        return Unauthorized();
      }

      return await WithAuthorizedAttachment(id, async attachment =>
      {
        await Task.CompletedTask;

        // Only attachments that are dynamically linked and have a non-blank linked path can
        // receive a ticket.
        if (!attachment.IsDynamicallyLinked || string.IsNullOrWhiteSpace(attachment.LinkedToFilePath))
        {
          return BadRequest(new
          {
            success = false,
            message = "Dieser Anhang ist nicht dynamisch mit einer lokalen Datei verknüpft."
          });
        }

        // The ticket records project, user, attachment ID, the linked path at the time of issue,
        // and the normalized action. Redeeming it later compares against these values.
        string ticket = LocalBridgeLinkedFileTickets.Issue(new LocalBridgeLinkedFileTicket(attachment.Project, this.GetCurrentUserId(), attachment.ID,
          attachment.LinkedToFilePath, normalizedAction));
        // An absolute URL is built from the request's scheme, host and path base, so the extension
        // can post to the same deployment.
        string endpoint = $"{Request.Scheme}://{Request.Host}{Request.PathBase}/project/attachment-preview/local-bridge/redeem";

        return Json(new { success = true, action = normalizedAction, endpoint, ticket });
      }, false);
    }

    /// <summary>
    /// Open to anonymous callers and exempt from antiforgery. Access depends only on a matching
    /// origin and a ticket that can be consumed. All failures answer 401, so the caller cannot tell
    /// which check failed.
    /// </summary>
    [AllowAnonymous]
    [IgnoreAntiforgeryToken]
    [HttpPost("local-bridge/redeem")]
    [Produces("application/json")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public IActionResult RedeemLocalBridgeGrant()
    {
      if (!IsKnownLocalBridgeExtensionOrigin(Request.Headers.Origin.ToString()))
      {
        return Unauthorized();
      }

      string authorization = Request.Headers.Authorization.ToString();
      // The Bearer prefix is matched without regard to case. A missing or differently formed
      // header passes an empty string to TryConsume.
      string ticket = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
        ? authorization.Substring("Bearer ".Length)
        : string.Empty;

      if (!LocalBridgeLinkedFileTickets.TryConsume(ticket, out LocalBridgeLinkedFileTicket? grant)
        || grant == null)
      {
        return Unauthorized();
      }

      // The user and the attachment are loaded fresh instead of being taken from the ticket, so
      // changes made after the grant take effect.
      User? user = grant.Project.UserManager.GetUserByID(grant.UserId);
      Attachment? attachment = grant.Project.AttachmentManager.GetAttachmentByID(grant.AttachmentId);

      // Denies when the user is gone or inactive, when the attachment was deleted or unlinked,
      // when its linked path changed since the grant (ordinal comparison), or when view permission
      // was lost.
      if (user == null || !user.IsActive || attachment == null
        || !attachment.IsDynamicallyLinked
        || !string.Equals(attachment.LinkedToFilePath, grant.LinkedFilePath, StringComparison.Ordinal)
        || !CanUserViewLinkedAttachment(grant.Project, user, attachment))
      {
        return Unauthorized();
      }

      // The path returned is the one stored in the grant. It equals the attachment's current path
      // because of the check above.
      return Json(new
      {
        filePath = grant.LinkedFilePath,
        fileName = GetAttachmentDisplayName(attachment),
        action = grant.Action
      });
    }

    /// <summary>
    /// Synchronous counterpart of AuthorizeAttachmentAccess for the anonymous redeem path. It
    /// returns a bool instead of running a callback, and checks test runs with
    /// TestRunTreeController instead of AuthorizeTestRunAccess. A null owner or an owner type not
    /// listed here returns false.
    /// </summary>
    private static bool CanUserViewLinkedAttachment(Project project, User user, Attachment attachment)
    {
      DBObjectBase? owner = project.LoadDynamicDBObject(attachment.ObjectID, attachment.ObjectType);

      switch (owner)
      {
        case TestCase testCase:
          return new TestCaseTreeController(project, user).CanViewTestCase(testCase);
        case TestCaseQuickCell quickCell:
          return quickCell.QuickRow?.Variant?.TestCase != null
            && new TestCaseTreeController(project, user).CanViewTestCase(quickCell.QuickRow.Variant.TestCase!);
        case PlannedTestCase plannedTestCase:
          return CanUserViewPlannedTestCase(project, user, plannedTestCase);
        case PlannedTestCaseVariant plannedVariant:
          return plannedVariant.PlannedTestCase is PlannedTestCase plannedCase
            && CanUserViewPlannedTestCase(project, user, plannedCase);
        case PlannedTestCaseResultItem resultItem:
          return CanUserViewTestRun(project, user, resultItem.PlannedTestCaseVariant?.PlannedTestCase?.TestRun);
        case PlannedTestCaseResultItemDetail resultItemDetail:
          return CanUserViewTestRun(project, user,
            resultItemDetail.ResultItem?.PlannedTestCaseVariant?.PlannedTestCase?.TestRun);
        case PlannedTestCaseQuickRow quickRow:
          return CanUserViewTestRun(project, user, quickRow.PlannedVariant?.PlannedTestCase?.TestRun);
        case PlannedTestCaseQuickCell quickCell:
          return CanUserViewTestRun(project, user,
            quickCell.PlannedQuickRow?.PlannedVariant?.PlannedTestCase?.TestRun);
        case TestRun testRun:
          return CanUserViewTestRun(project, user, testRun);
        case TestPlan testPlan:
          return new TestPlanController(project).CanUserSeeTestPlan(user, testPlan);
        // Unlike the async version, a Project from a different ID matches this case and returns
        // false directly.
        case Project ownerProject:
          return ownerProject.ID == project.ID && ProjectAttachmentsController.CanViewProjectAttachments(user);
        case ReqDocument requirementDocument:
          return new ReqDocumentTreeController(project, user).CanViewDocument(requirementDocument);
        case ReqChapter requirementChapter:
          return new ReqChapterTreeController(project, user).CanViewChapter(requirementChapter);
        case ReqFolder requirementFolder:
          return new ReqFolderTreeController(project, user).CanViewFolder(requirementFolder);
        default:
          return false;
      }
    }

    /// <summary>
    /// Same rule as AuthorizePlannedTestCaseAttachment: a non-empty run decides, and otherwise the
    /// planned test case tree decides.
    /// </summary>
    private static bool CanUserViewPlannedTestCase(Project project, User user, PlannedTestCase plannedTestCase)
    {
      TestRun? runOfPlannedTestCase = plannedTestCase.TestRun;
      if (DBObjectBase.IsNullOrEmpty(runOfPlannedTestCase))
      {
        return new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedTestCase);
      }

      return CanUserViewTestRun(project, user, runOfPlannedTestCase);
    }

    /// <summary>
    /// A null run denies without creating a tree controller.
    /// </summary>
    private static bool CanUserViewTestRun(Project project, User user, TestRun? testRun)
    {
      return testRun != null && new TestRunTreeController(project, user).CanViewTestRun(testRun);
    }

    /// <summary>
    /// Trailing slashes are trimmed, then the Origin must equal the fixed extension origin exactly,
    /// with case and scheme included. A missing Origin header becomes an empty string and fails.
    /// </summary>
    private static bool IsKnownLocalBridgeExtensionOrigin(string value)
    {
      return string.Equals(value.TrimEnd('/'), "chrome-extension://EXTENSION_ID_PLACEHOLDER",
        StringComparison.Ordinal);
    }

    /// <summary>
    /// For example, " Open " becomes "open" and is accepted, while null becomes an empty string and
    /// is rejected. On failure the out value still holds the normalized text.
    /// </summary>
    private static bool TryNormalizeLinkedFileAction(string value, out string action)
    {
      action = value?.Trim().ToLowerInvariant() ?? string.Empty;
      return action is OpenLinkedFileAction or RevealLinkedFileAction;
    }

    /// <summary>
    /// Checks the origin, the project, the linking setting, and an active user, then resolves the
    /// target. The ticket stores only the normalized kind and the ID, and the redeem call resolves
    /// the target again.
    /// </summary>
    [HttpPost("local-bridge/link/grant/{targetKind}/{id:int}")]
    [Produces("application/json")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public IActionResult CreateLocalBridgeLinkedAttachmentGrant([FromRoute] string targetKind,
      [FromRoute] int id)
    {
      return DoCallExceptionWrapped(() =>
      {
        if (!IsKnownLocalBridgeExtensionOrigin(Request.Headers.Origin.ToString()))
        {
          return Unauthorized();
        }

        Project? project = this.GetCurrentProject();

        if (project == null)
        {
          return ProjectNotFound();
        }

        if (!project.Settings.AllowAttachmentLinking)
        {
          return BadRequest();
        }

        User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null || !user.IsActive)
        {
          return Unauthorized();
        }

        LocalBridgeLinkedAttachmentTargetResolution resolution =
          LocalBridgeLinkedAttachmentTargetResolver.Resolve(project, user, targetKind, id,
            out IAttachmentAware? target, out string? normalizedTargetKind);
        // Maps a failed resolution to an HTTP result, or gives null on success.
        IActionResult? targetError = CreateLinkedAttachmentTargetError(resolution);

        if (targetError != null)
        {
          return targetError;
        }

        string ticket = LocalBridgeLinkedAttachmentTickets.Issue(
          new LocalBridgeLinkedAttachmentTicket(project, user.ID, normalizedTargetKind!, id));
        string endpoint = $"{Request.Scheme}://{Request.Host}{Request.PathBase}/project/attachment-preview/local-bridge/link/redeem";

        return Json(new { success = true, endpoint, ticket });
      });
    }

    /// <summary>
    /// Lists the attachments of a resolved target with the same gates as the grant, except the
    /// origin. A null target gives an empty AttachmentCollection rather than an error.
    /// </summary>
    [HttpGet("local-bridge/link/list/{targetKind}/{id:int}")]
    [Produces("application/json")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public IActionResult GetLocalBridgeLinkedAttachmentTargetAttachments([FromRoute] string targetKind,
      [FromRoute] int id)
    {
      return DoCallExceptionWrapped(() =>
      {
        Project? project = this.GetCurrentProject();

        if (project == null)
        {
          return ProjectNotFound();
        }

        if (!project.Settings.AllowAttachmentLinking)
        {
          return BadRequest();
        }

        User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null || !user.IsActive)
        {
          return Unauthorized();
        }

        LocalBridgeLinkedAttachmentTargetResolution resolution =
          LocalBridgeLinkedAttachmentTargetResolver.Resolve(project, user, targetKind, id,
            out IAttachmentAware? target, out _);
        IActionResult? targetError = CreateLinkedAttachmentTargetError(resolution);

        if (targetError != null)
        {
          return targetError;
        }

        return Json(new
        {
          success = true,
          attachments = TestLibraryDetailViewModelHelper.CreateAttachmentModels(target?.Attachments
            ?? new AttachmentCollection())
        });
      });
    }

    /// <summary>
    /// Accepts only JSON bodies of up to 40960 bytes. The steps run in a fixed order: origin,
    /// ticket, active user with linking still enabled, target resolution, payload shape, path and
    /// name validation, import target preparation, and import.
    /// </summary>
    [AllowAnonymous]
    [IgnoreAntiforgeryToken]
    [HttpPost("local-bridge/link/redeem")]
    [Produces("application/json")]
    [Consumes("application/json")]
    [RequestSizeLimit(40960)]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public IActionResult RedeemLocalBridgeLinkedAttachmentGrant(
      [FromBody] JsonElement requestPayload)
    {
      return DoCallExceptionWrapped(() =>
      {
        if (!IsKnownLocalBridgeExtensionOrigin(Request.Headers.Origin.ToString()))
        {
          return Unauthorized();
        }

        // The ticket is consumed before the payload is examined, so a request that fails later
        // still uses up its ticket.
        if (!LocalBridgeLinkedAttachmentTickets.TryConsume(GetBearerToken(),
          out LocalBridgeLinkedAttachmentTicket? ticket)
          || ticket == null)
        {
          return Unauthorized();
        }

        Project project = ticket.Project;
        User? user = project.UserManager.GetUserByID(ticket.UserId);

        if (user == null || !user.IsActive || !project.Settings.AllowAttachmentLinking)
        {
          return Unauthorized();
        }

        LocalBridgeLinkedAttachmentTargetResolution resolution =
          LocalBridgeLinkedAttachmentTargetResolver.Resolve(project, user, ticket.TargetKind, ticket.TargetId,
            out IAttachmentAware? resolvedTarget, out string? normalizedTargetKind);

        // Unlike the grant endpoint, every resolution failure here answers 401 instead of the
        // mapped 400, 404 or 403.
        if (resolution != LocalBridgeLinkedAttachmentTargetResolution.Success)
        {
          return Unauthorized();
        }

        if (!TryParseLinkedAttachmentRequest(requestPayload, out LocalBridgeLinkedAttachmentRequest? request))
        {
          return BadRequest(new
          {
            success = false,
            message = "Die ausgewählte lokale Datei ist ungültig."
          });
        }

        if (!TryValidateLinkedAttachmentRequest(project, request, out FileInfo? file, out string? message))
        {
          return BadRequest(new { success = false, message });
        }

        if (!LocalBridgeLinkedAttachmentTargetResolver.TryPrepareImportTarget(project, user,
          normalizedTargetKind, ticket.TargetId, resolvedTarget, out IAttachmentAware? target)
          || target == null)
        {
          return Unauthorized();
        }

        // The null-forgiving operator on file is sound, because TryValidateLinkedAttachmentRequest
        // returned true and so the value came from the user's path. The response message is the
        // file name.
        project.AttachmentManager.ImportFile(file!, true, target, user);
        return Json(new { success = true, message = file.Name });
      });
    }

    /// <summary>
    /// Success yields null and means no error. InvalidKind maps to 400, NotFound to 404, and every
    /// other value to Forbidden.
    /// </summary>
    private IActionResult? CreateLinkedAttachmentTargetError(LocalBridgeLinkedAttachmentTargetResolution resolution)
    {
      return resolution switch
      {
        LocalBridgeLinkedAttachmentTargetResolution.Success => null,
        LocalBridgeLinkedAttachmentTargetResolution.InvalidKind => BadRequest(),
        LocalBridgeLinkedAttachmentTargetResolution.NotFound => NotFound(),
        _ => HttpForbiddenResult()
      };
    }

    /// <summary>
    /// Parses the header the same way as RedeemLocalBridgeGrant and returns an empty string when no
    /// Bearer prefix is present.
    /// </summary>
    private string GetBearerToken()
    {
      string authorization = Request.Headers.Authorization.ToString();
      return authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
        ? authorization.Substring("Bearer ".Length)
        : string.Empty;
    }

    /// <summary>
    /// Requires a JSON object with exactly two string properties, filePath and fileName, matched
    /// without regard to case. For example, {"filePath":"C:\\a.txt","fileName":"a.txt"} passes. An
    /// extra property, a number value, a repeated "FILEPATH", or a missing fileName (count 1) all
    /// fail.
    /// </summary>
    private static bool TryParseLinkedAttachmentRequest(JsonElement payload,
      out LocalBridgeLinkedAttachmentRequest? request)
    {
      request = null;

      if (payload.ValueKind != JsonValueKind.Object)
      {
        return false;
      }

      string? filePath = null;
      string? fileName = null;
      HashSet<string> propertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

      foreach (JsonProperty property in payload.EnumerateObject())
      {
        // HashSet.Add returns false on a second name that differs only in case, so duplicates are
        // rejected before any value is read.
        if (!propertyNames.Add(property.Name) || property.Value.ValueKind != JsonValueKind.String)
        {
          return false;
        }

        if (property.Name.Equals("filePath", StringComparison.OrdinalIgnoreCase))
        {
          filePath = property.Value.GetString();
        }
        else if (property.Name.Equals("fileName", StringComparison.OrdinalIgnoreCase))
        {
          fileName = property.Value.GetString();
        }
        else
        {
          return false;
        }
      }

      if (propertyNames.Count != 2)
      {
        return false;
      }

      request = new LocalBridgeLinkedAttachmentRequest(filePath, fileName);
      return true;
    }

    /// <summary>
    /// The out file must be assigned on every return, so it starts at a fixed temp path that is
    /// returned only together with false. The path rules and the exact-name match come first, and
    /// the project's upload file-name rules decide last.
    /// </summary>
    private static bool TryValidateLinkedAttachmentRequest(Project project,
      LocalBridgeLinkedAttachmentRequest? request, out FileInfo file, out string? message)
    {
      file = new FileInfo(Path.Combine(Path.GetTempPath(), "invalid-linked-attachment"));
      string? filePath = request?.FilePath;
      string? fileName = request?.FileName;

      // The path must be non-blank, no longer than 32767 characters, free of NUL, fully qualified,
      // and must not start with the \\?\ or \\.\ device prefixes. The name must be non-blank, no
      // longer than 255 characters, free of NUL, and a bare file name with no directory part.
      if (string.IsNullOrWhiteSpace(filePath)
        || filePath.Length > MaximumLinkedFilePathLength
        || filePath.Contains('\0')
        || !Path.IsPathFullyQualified(filePath)
        || filePath.StartsWith(@"\\?\", StringComparison.Ordinal)
        || filePath.StartsWith(@"\\.\", StringComparison.Ordinal)
        || string.IsNullOrWhiteSpace(fileName)
        || fileName.Length > MaximumLinkedFileNameLength
        || fileName.Contains('\0')
        || !string.Equals(Path.GetFileName(fileName), fileName, StringComparison.Ordinal))
      {
        message = "Die ausgewählte lokale Datei ist ungültig.";
        return false;
      }

      try
      {
        // Building the FileInfo can throw for malformed paths. The catch below turns those
        // exceptions into the same invalid-file message.
        file = new FileInfo(filePath);
        // The comparison is ordinal, so C:\docs\Report.docx together with report.docx is rejected
        // with the name-mismatch message.
        if (!string.Equals(file.Name, fileName, StringComparison.Ordinal))
        {
          message = "Der lokale Dateiname passt nicht zum ausgewählten Pfad.";
          return false;
        }
      }
      catch (Exception exception) when (exception is ArgumentException
        or NotSupportedException
        or PathTooLongException)
      {
        message = "Die ausgewählte lokale Datei ist ungültig.";
        return false;
      }

      // The message out parameter comes from the validator and replaces the null that success
      // would otherwise leave.
      return WebAttachmentUploadValidator.TryValidateFileName(project, file.Name, out message);
    }
  }
}
