/*
 * Serves the reference baseline pages of a project: a paged list with a creation form, creating a
 * baseline from a posted scope, a detail view with an optional selected item and comparison
 * against current data, and downloads or previews of stored assets. Each action first calls
 * Context, which resolves the current project and an active user and fills the title ViewData, and
 * answers 404 when that pair is null. LibraryBaselineService does the work. LogFailure turns its
 * LibraryBaselineException codes into HTTP results, except in Create and in the comparison step,
 * where most codes are shown on the rendered page instead.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RuntimeWebMain;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.LibraryBaselines;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [ProjectFeature(ProjectFeature.ReferenceBaselines)]
    [Authorize(Policy = "project")]
    [Area("Project")]
    [Route("project/reference-baselines")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public sealed class LibraryBaselinesController : ProjectMvcBaseController
    {
        private readonly ILogger<LibraryBaselinesController> _logger;

        public LibraryBaselinesController(ILogger<LibraryBaselinesController> logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Prefix joined with a view file name, so views resolve by absolute path rather than by
        /// controller convention.
        /// </summary>
        private const string Views = "~/Areas/Project/Views/LibraryBaselines/";

        /// <summary>
        /// The flags are checked in this order, and the first that applies wins: preview returns a
        /// JSON description; previewContent streams an office-supported file, then a decoded image,
        /// then any known media type; inline serves a decodable PNG or JPEG; anything left falls
        /// through to a plain download.
        /// </summary>
        [HttpGet("{id:guid}/asset")]
        public IActionResult Asset(Guid id, string assetID, bool inline = false, bool preview = false, bool previewContent = false)
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            try
            {
                var content = LibraryBaselineService.GetAsset(project, user, id, assetID);
                // Applied before any result branch, so JSON, preview and download responses all go
                // out through it.
                FilePreviewResponse.Secure(Response);
                var mediaType = FilePreviewResponse.MediaContentType(content.Asset.FileName);
                // A file name with no known media type gives null here, which makes isImage false.
                var isImage = mediaType?.StartsWith("image/", StringComparison.Ordinal) == true;
                if (preview)
                {
                    // Images over 16 MiB (16,777,216 bytes) get an "unsupported" description with
                    // a null URL instead of being passed to the describer.
                    if (isImage && content.Content.Length > 16 * 1024 * 1024)
                        return Json(new { kind = "unsupported", url = (string?)null });
                    using var stream = new MemoryStream(content.Content, writable: false);
                    // The URL given to Describe points back at this action with inline=true, so a
                    // client following it gets the bytes through the inline branch.
                    return Json(OfficePreviewResponse.Describe(stream, content.Asset.FileName, Url.Action(nameof(Asset), new { id, assetID, inline = true }), Logger, HttpContext.RequestAborted));
                }
                if (previewContent && OfficePreviewResponse.Supports(content.Asset.FileName))
                {
                    using var stream = new MemoryStream(content.Content, writable: false);
                    return OfficePreviewResponse.Content(stream, content.Asset.FileName, Logger, HttpContext.RequestAborted);
                }
                if (previewContent && isImage)
                {
                    // The content type comes from decoding the bytes, not from the extension, so a
                    // ".png" whose data fails to decode, or decodes as neither PNG nor JPEG, gets
                    // 415.
                    var imageType = BaselineImageContentType(content.Content, Logger);
                    return imageType == null ? StatusCode(StatusCodes.Status415UnsupportedMediaType) : File(content.Content, imageType);
                }
                if (previewContent && mediaType != null)
                    return File(content.Content, mediaType, enableRangeProcessing: true);
                if (inline)
                {
                    var imageType = BaselineImageContentType(content.Content, Logger);
                    // If the bytes are not a decodable PNG or JPEG, inline falls through to the
                    // attachment download below.
                    if (imageType != null) return File(content.Content, imageType);
                }
                // Path.GetFileName drops any directory part of the stored name, so "docs/a.bin" is
                // offered as "a.bin".
                return File(content.Content, "application/octet-stream", Path.GetFileName(content.Asset.FileName));
            }
            catch (LibraryBaselineException exception)
            {
                return LogFailure(exception);
            }
        }

        /// <summary>
        /// Returns "image/png" or "image/jpeg" only when System.Drawing decodes the bytes as that
        /// format. It returns null for content over 16 MiB, for images over 40 million pixels
        /// (8000×5001 = 40,008,000 is rejected), for other formats, and for data that fails to
        /// load.
        /// </summary>
        internal static string? BaselineImageContentType(byte[] content, Microsoft.Extensions.Logging.ILogger logger)
        {
            if (content.Length > 16 * 1024 * 1024) return null;
            try
            {
                using var stream = new MemoryStream(content, writable: false);
                using var image = System.Drawing.Image.FromStream(stream, useEmbeddedColorManagement: true, validateImageData: true);
                // Widening to long keeps width times height from overflowing int before the
                // comparison.
                if ((long)image.Width * image.Height > 40_000_000)
                    return null;
                return image.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Png.Guid ? "image/png"
                    : image.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Jpeg.Guid ? "image/jpeg" : null;
            }
            catch (Exception exception) when (exception is ArgumentException or OutOfMemoryException)
            {
                logger.LogInformation(exception, "Reference baseline asset is not a supported preview image.");
                return null;
            }
        }

        /// <summary>
        /// The optional query values prefill the creation form with a test unit and a requirement
        /// scope.
        /// </summary>
        [HttpGet("")]
        public async Task<IActionResult> Index(int skip = 0, int testUnitID = 0, string requirementType = "", int requirementID = 0)
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            try
            {
                var model = await ListModel(project, user, skip);
                model.Form.TestUnitID = testUnitID;
                // Joined as "type:id", the form TryScope parses; with the defaults this is ":0",
                // which TryScope accepts as no requirement scope.
                model.Form.RequirementSelection = requirementType + ":" + requirementID;
                return View(Views + "Index.cshtml", model);
            }
            catch (LibraryBaselineException exception)
            {
                return LogFailure(exception);
            }
        }

        [HttpPost("create")]
        [ValidateAntiForgeryToken, RequestSizeLimit(16 * 1024)]
        public async Task<IActionResult> Create(LibraryBaselineForm form)
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            // Shared demo visitors get 403 before the service is called.
            if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)) return HttpForbiddenResult();
            try
            {
                // An invalid model or scope is raised as code "Invalid", so it takes the same
                // catch path as service rejections and re-renders the form.
                if (!ModelState.IsValid || !TryScope(form, out var scope)) throw new LibraryBaselineException("Invalid");
                var baseline = LibraryBaselineService.Create(project, user, new LibraryBaselineCreateRequest(form.Name, form.Reason, scope, form.OperationID));
                // The redirect keeps the library page navigation values of the current query and
                // adds the new baseline's id.
                return RedirectToAction(nameof(Detail),
                    LibraryPageNavigation.Routes(AppSettings, Request.Query, new { id = baseline.Summary.ID }));
            }
            catch (LibraryBaselineException exception)
            {
                _logger.LogInformation(exception, "Reference baseline creation rejected: {Code}", exception.Code);
                if (exception.Code == "Forbidden") return HttpForbiddenResult();
                // Other codes rebuild the list from the first page and put the posted form back,
                // so the user's input survives along with a localized "Error_" + code message.
                var model = await ListModel(project, user, 0);
                model.Form = form;
                model.Error = LibraryBaselineLocalization.Get("Error_" + exception.Code);
                return View(Views + "Index.cshtml", model);
            }
        }

        [HttpGet("{id:guid}")]
        public IActionResult Detail(Guid id, bool compare = false, string? objectType = null, int objectID = 0)
        {
            var (project, user) = Context();
            if (project == null || user == null) return NotFound();
            try
            {
                var baseline = LibraryBaselineService.Get(project, user, id);
                // Selecting an item needs both objectType and objectID to match; with no
                // objectType, no item is selected.
                var selected = objectType == null ? null : baseline.Items.SingleOrDefault(item => item.ObjectType == objectType && item.ObjectID == objectID);
                // A requested objectType that matches no item is a 404 rather than the baseline
                // shown without a selection.
                if (objectType != null && selected == null) return NotFound();
                var model = new LibraryBaselineViewModel { Baseline = baseline, SelectedItem = selected };
                // A stored item whose JSON deserializes to null is reported as "Corrupt", which
                // LogFailure turns into a 500.
                if (selected != null)
                    model.Content = JsonConvert.DeserializeObject<LibraryBaselineItemContent>(selected.ContentJson)
                        ?? throw new LibraryBaselineException("Corrupt");
                if (compare)
                {
                    // Comparison failures other than Forbidden and NotFound keep the detail page
                    // and show the localized error in place of the comparison.
                    try { model.Comparison = LibraryBaselineService.CompareCurrent(project, user, id); }
                    catch (LibraryBaselineException exception)
                    {
                        _logger.LogInformation(exception, "Reference baseline comparison rejected: {Code}", exception.Code);
                        if (exception.Code is "Forbidden" or "NotFound")
                            return LogFailure(exception);
                        model.Error = LibraryBaselineLocalization.Get("Error_" + exception.Code);
                    }
                }
                return View(Views + "Detail.cshtml", model);
            }
            catch (LibraryBaselineException exception)
            {
                return LogFailure(exception);
            }
        }

        private async Task<LibraryBaselineViewModel> ListModel(Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user, int skip)
        {
            // Shared demo visitors never get creation rights, and scope options are only loaded
            // when creation is allowed; otherwise both option lists are empty.
            var canCreate = LibraryBaselineService.CanCreate(project, user);
            if (canCreate) canCreate = !await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
            return new LibraryBaselineViewModel
            {
                Page = LibraryBaselineService.List(project, user, skip, 25),
                CanCreate = canCreate,
                Options = canCreate ? LibraryBaselineService.GetOptions(project, user)
                    : new LibraryBaselineOptions(Array.Empty<LibraryBaselineScopeOption>(), Array.Empty<LibraryBaselineScopeOption>())
            };
        }

        /// <summary>
        /// Returns (null, null) when there is no project, no matching user, or the user is
        /// inactive. ViewData titles are still set whenever a project is found.
        /// </summary>
        private (Runtime.Code.BusinessLogic.Projects.Project?, Runtime.Code.BusinessLogic.UserManagement.User?) Context()
        {
            var project = this.GetCurrentProject();
            if (project != null)
            {
                ViewData["ProjectName"] = project.Name;
                var terminology = Areas.Project.Code.BusinessLogic.Terminology.ProjectTerminology.Create(project);
                ViewData["LibraryTitle"] = terminology.TestLibrary;
                ViewData["RequirementsTitle"] = terminology.Requirements;
            }
            var user = project?.UserManager.GetUserByID(this.GetCurrentUserId());
            return user != null && user.IsActive ? (project, user) : (null, null);
        }

        /// <summary>
        /// Forbidden maps to 403, Corrupt to 500 with the localized corrupt message, and any other
        /// code to 404 carrying the localized "Error_" + code text.
        /// </summary>
        private IActionResult LogFailure(LibraryBaselineException exception)
        {
            _logger.LogInformation(exception, "Reference baseline access rejected: {Code}", exception.Code);
            return exception.Code switch
            {
                "Forbidden" => HttpForbiddenResult(),
                "Corrupt" => StatusCode(StatusCodes.Status500InternalServerError, LibraryBaselineLocalization.Get("Error_Corrupt")),
                _ => NotFound(LibraryBaselineLocalization.Get("Error_" + exception.Code))
            };
        }

        /// <summary>
        /// RequirementSelection must be "type:id" with a non-negative id, and TestUnitID must be
        /// non-negative. An empty type needs id 0 and a non-empty type needs a non-zero id from
        /// ReqFolders, ReqDocuments or ReqChapters. "ReqFolders:12" with test unit 3 yields
        /// ("ReqFolders", 12, 3), ":0" yields ("", 0, 3), and ":5", "ReqFolders:0" or "Other:4"
        /// fail.
        /// </summary>
        internal static bool TryScope(LibraryBaselineForm form, out LibraryBaselineScope scope)
        {
            // The out value must be assigned before the early returns, so failures leave an empty
            // scope.
            scope = new LibraryBaselineScope(string.Empty, 0, 0);
            var parts = (form.RequirementSelection ?? string.Empty).Split(':');
            if (parts.Length != 2 || !int.TryParse(parts[1], out var requirementID) || requirementID < 0 || form.TestUnitID < 0) return false;
            if (parts[0] == string.Empty ? requirementID != 0 : requirementID == 0 || (parts[0] != "ReqFolders" && parts[0] != "ReqDocuments" && parts[0] != "ReqChapters")) return false;
            scope = new LibraryBaselineScope(parts[0], requirementID, form.TestUnitID);
            return true;
        }
    }
}
