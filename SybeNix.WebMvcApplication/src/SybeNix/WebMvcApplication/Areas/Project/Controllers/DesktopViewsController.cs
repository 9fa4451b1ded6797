/*
 * Serves server-rendered HTML views and template reports for a desktop client, plus an anonymous
 * endpoint that returns resources by token. Render checks that the route's project and user match
 * the session, then loads the catalogued object and enforces access and an optional revision
 * fingerprint. It then either renders a Razor partial view or passes the request to RenderReport.
 * Resource finds a stored entry by token, confirms its session binding and that the user is still
 * active, and returns preview HTML, a stored file or an image through ReportImage. ReportImage
 * reads from the entry's in-memory files, or from disk through the ReadReportImage overloads when
 * the entry has a report image root.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using SkiaSharp;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.DesktopViews;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers {
    /// <summary>
    /// Every action here needs the "project" policy unless marked otherwise, and responses are
    /// marked not to be stored or cached.
    /// </summary>
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("desktop/views")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public sealed class DesktopViewsController : ProjectMvcBaseController {
        /// <summary>
        /// Renders a partial view to a string for Render; it is set only by the constructor.
        /// </summary>
        private IViewRenderService viewRenderService;

        public DesktopViewsController(IViewRenderService viewRenderService) => this.viewRenderService = viewRenderService;

        [HttpGet("render/{key}")]
        public IActionResult Render(string key, Guid project, int user, int id = 0, string revision = null, bool review = false, string reportFile = null, bool projectReport = false) {
            // An unknown key gives 404; a known key yields its table name, which may be empty for
            // views that show no object.
            if (!DesktopViewCatalog.TryGetTable(key, out string table)) return NotFound();
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project sessionProject = this.GetCurrentProject();
            // The project GUID and user id in the query must equal the session's, so a link cannot
            // be replayed under another session.
            if (sessionProject == null || ((DBObjectBase)sessionProject).UniqueID != project || this.GetCurrentUserId() != user) return HttpForbiddenResult();
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User sessionUser = sessionProject.UserManager.GetUserByID(user);
            if (sessionUser == null || ((DBObjectBase)sessionUser).IsEmpty) return HttpForbiddenResult();
            // A non-empty table needs a positive id and an empty table needs id 0; for example,
            // key mapped to "" with id=5 gives 400.
            if ((table.Length > 0 && id <= 0) || (table.Length == 0 && id != 0)) return BadRequest();
            // With no table, item stays null, and later steps such as access checks and scope
            // building must handle null.
            DBObjectBase item = table.Length == 0 ? null : sessionProject.LoadDynamicDBObject(id, table, false);
            if (table.Length > 0 && (item == null || item.IsEmpty)) return NotFound();
            if (!DesktopViewAccess.CanView(sessionProject, sessionUser, key, item)) return HttpForbiddenResult();
            // When a revision is given, the object must be reviewable and its current fingerprint
            // must equal it, otherwise the result is 409; for views without an object, item is
            // null and so always conflicts.
            if (revision != null) {
                IReviewable versioned = item as IReviewable;
                if (versioned == null || ReviewRevisionGuard.Fingerprint(versioned) != revision) return Conflict();
            }
            Response.Headers["Referrer-Policy"] = "no-referrer";
            Response.Headers["X-Content-Type-Options"] = "nosniff";
            // This policy has no script source, so rendered views cannot run scripts; styles and
            // images may come only from this origin, and images also from data URIs.
            Response.Headers["Content-Security-Policy"] = "default-src 'none'; style-src 'self' 'unsafe-inline'; img-src 'self' data:; base-uri 'none'; form-action 'none'; frame-ancestors 'none'";
            FastWebApiHostInlineImageUrlConverter converter = sessionProject.Context.Host.InlineImageUrlConverter as FastWebApiHostInlineImageUrlConverter;
            // The converter on the host gets the application root as its base URL before
            // rendering, so finalized inline image URLs point back at this server.
            if (converter != null) converter.ServerBaseUrl = HttpContext.ReplaceTildeAbsolute("~/");
            // A report file takes precedence over view rendering; projectReport is meaningful only
            // together with reportFile, so alone it gives 400.
            if (reportFile != null) return RenderReport(sessionProject, sessionUser, item, key, reportFile, projectReport);
            if (projectReport) return BadRequest();
            // The key goes straight into the view path, which is acceptable only because
            // TryGetTable has already accepted it.
            string view = "~/Areas/Project/Views/DesktopViews/Objects/" + key + ".cshtml";
            DesktopRenderModel model = new DesktopRenderModel(sessionProject, sessionUser, item);
            string html = null;
            if (review) {
                IReviewable reviewable = item as IReviewable;
                if (reviewable == null) return BadRequest();
                // In review mode the view is rendered inside ReviewRevisionGuard.Execute with the
                // requested revision, and the callback assigns html; an object that is not
                // reviewable gives 400.
                ReviewRevisionGuard.Execute(reviewable, revision, () => html = viewRenderService.RenderPartialView(this, view, model).GetAwaiter().GetResult());
            } else html = viewRenderService.RenderPartialView(this, view, model).GetAwaiter().GetResult();
            // Inline image URLs are finalized first when a converter exists, then
            // DesktopThemeHtml.Prepare processes the result.
            return Content(DesktopThemeHtml.Prepare(converter?.FinalizeInlineImageUrls(html) ?? html), "text/html; charset=utf-8");
        }

        private IActionResult ReportImage(DesktopResourceStore.Entry entry, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, string path, int width, int height) {
            // Width and height must lie in 0..10000, where 0 means no limit on that side, and the
            // path is capped at 1024 characters.
            if (path == null || path.Length > 1024 || width < 0 || height < 0 || width > 10000 || height > 10000) return BadRequest();
            if (Uri.TryCreate(path, UriKind.Absolute, out Uri uri) && uri.IsFile) path = uri.LocalPath;
            // Without a report image root, the path is matched case-insensitively against the
            // original paths of the entry's stored files; with one, it goes through the disk
            // checks in ReadReportImage.
            byte[] source = entry.ReportImageRoot == null ? entry.Files.Values.FirstOrDefault(file => string.Equals(file.OriginalPath, path, StringComparison.OrdinalIgnoreCase))?.Content : ReadReportImage(project, user, entry, path);
            if (source == null) return NotFound();
            // When both dimensions are 0, the bytes are returned unchanged, with a content type
            // sniffed from their content.
            if (width == 0 && height == 0) return File(source, DesktopResourceStore.ImageContentType(source));
            using (MemoryStream input = new MemoryStream(source, false))
            using (SKBitmap sourceBitmap = SKBitmap.Decode(input)) {
                // Bytes that SkiaSharp cannot decode give 415 instead of an error.
                if (sourceBitmap == null) return StatusCode(StatusCodes.Status415UnsupportedMediaType);
                // Scale is the smaller of the two ratios, capped at 1 so images never grow; for an
                // 800x600 source, width=400 and height=0 give 0.5 and a 400x300 result, while
                // width=1600 still gives 1.
                double scale = Math.Min(1, Math.Min(width == 0 ? 1 : (double)width / sourceBitmap.Width, height == 0 ? 1 : (double)height / sourceBitmap.Height));
                using SKBitmap target = new SKBitmap(Math.Max(1, (int)(sourceBitmap.Width * scale)), Math.Max(1, (int)(sourceBitmap.Height * scale)), false);
                using (SKCanvas canvas = new SKCanvas(target)) canvas.DrawBitmap(sourceBitmap, new SKRect(0, 0, target.Width, target.Height), null);
                // Resized output is always PNG, whatever the source format was.
                using (SKData encoded = target.Encode(SKEncodedImageFormat.Png, 100)) return File(encoded.ToArray(), "image/png");
            }
        }

        internal static byte[] ReadReportImage(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, DesktopResourceStore.Entry entry, string path) {
            // The entry must belong to this project's unique id and this user's id and must have a
            // root; otherwise the result is null and the caller returns 404.
            if (entry.ProjectUnique != ((DBObjectBase)project).UniqueID.ToString() || entry.UserId != ((DBObjectBase)user).ID || entry.ReportImageRoot == null) return null;
            string key = ReportImageKey(entry.ReportImageRoot, path);
            // Reading also needs the entry's image permission object to allow this key; a missing
            // permission object counts as refusal.
            if (key == null || entry.ReportImages?.CanRead(project, user, key) != true) return null;
            // Files are read from the project's inline image folder, while the client root is used
            // only to map the path to a key.
            return ReadReportImage(project.HtmlEditorInlineImagesBaseFolderPath.FullName, entry.ReportImageRoot, path);
        }

        internal static byte[] ReadReportImage(string serverRoot, string clientRoot, string path) {
            string key = ReportImageKey(clientRoot, path);
            if (key == null) return null;
            // The key has exactly two segments, a folder name and a GUID file name, which are
            // joined under serverRoot.
            string[] parts = key.Split('/');
            string directory = Path.Combine(serverRoot, parts[0]);
            string file = Path.Combine(directory, parts[1]);
            foreach (string candidate in new[] { serverRoot, directory, file }) {
                // The root, folder and file must each exist and must not be a reparse point such
                // as a symbolic link or junction; any failure gives null.
                if ((!System.IO.File.Exists(candidate) && !Directory.Exists(candidate)) || (System.IO.File.GetAttributes(candidate) & FileAttributes.ReparsePoint) != 0) return null;
            }
            using (FileStream input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                // Files over 8 MiB (8 × 1024 × 1024 bytes) are refused before any buffer is
                // allocated.
                if (input.Length > 8388608) return null;
                byte[] bytes = new byte[(int)input.Length];
                input.ReadExactly(bytes);
                // The bytes are returned only if DesktopResourceStore.IsBoundedImage accepts them.
                return DesktopResourceStore.IsBoundedImage(bytes) ? bytes : null;
            }
        }

        private static string ReportImageKey(string clientRoot, string path) {
            if (Uri.TryCreate(path, UriKind.Absolute, out Uri uri) && uri.IsFile) path = uri.LocalPath;
            // The root is normalized to exactly one trailing separator, so "C:\img" and "C:\img\"
            // both become "C:\img\".
            string root = Path.GetFullPath(clientRoot).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase)) return null;
            string[] segments = path.Substring(root.Length).Split('/', '\\');
            // For example, "C:\img\abc\" followed by a hyphenated GUID maps to "abc/" plus that
            // GUID; deeper paths, unsafe folder names or non-GUID file names give null.
            return segments.Length == 2 && DesktopResourceStore.IsSafeName(segments[0]) && Guid.TryParseExact(segments[1], "D", out _) ? string.Join('/', segments) : null;
        }
        private IActionResult RenderReport(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, DBObjectBase item, string key, string fileName, bool projectReport) {
            // Project-wide reports are accepted only for the "Empty-main-summary" key.
            if (projectReport && key != "Empty-main-summary") return BadRequest();
            // The template object is the key text before the first hyphen, so "TestUnitRoot-x"
            // gives "TestUnitRoot".
            string templateObject = projectReport ? "project" : key.Split('-')[0];
            // Project and TestUnitRoot reports also need the right to export test cases to Excel.
            if ((templateObject == "project" || templateObject == "TestUnitRoot") && !new TestUnitRootUserActionsController(project, user).CanExportTestCasesToExcel()) return HttpForbiddenResult();
            HtmlTemplateReportFile file = HtmlTemplateReportFileProvider.Resolve(project, templateObject, templateObject, fileName);
            if (file == null) return NotFound();
            RuntimeAppBaseHost host = project.Context.Host;
            // The template is rendered with the item as scope, or with the project when the view
            // has no object.
            string html = RenderInterpreter.QuickRender(project, user, file.FilePath, new SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering.MyRenderScopeContextProvider(new DBObjectBase[] { item ?? project }), new SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering.MyRenderAdditionalInfoProvider(host.FolderStorageManager.ResourcesBaseFolder, host.UsedUILanguage2));
            FastWebApiHostInlineImageUrlConverter converter = host.InlineImageUrlConverter as FastWebApiHostInlineImageUrlConverter;
            return Content(converter?.FinalizeInlineImageUrls(html) ?? html, "text/html; charset=utf-8");
        }

        [HttpGet("/desktop/resources/{token}/{name}")]
        [AllowAnonymous]
        public IActionResult Resource(string token, string name, string path = null, int width = 0, int height = 0) {
            // No login is needed here, so the token lookup and the binding and user checks below
            // decide access, and every failure returns 404.
            var entry = DesktopResourceStore.Shared.Get(token);
            if (entry == null || !DesktopResourceStore.IsSafeName(name)) return NotFound();
            var binding = AiWindowsSessionBinding.Resolve(Am.MemoryCaching, entry.SessionId);
            // The user id is formatted with the invariant culture so it compares equal to the
            // binding's string reference.
            if (binding == null || binding.ProjectReference != entry.ProjectUnique || binding.UserReference != entry.UserId.ToString(System.Globalization.CultureInfo.InvariantCulture)) return NotFound();
            // Disposing the loaded project info ends its use once the response is built.
            using (FullLoadedProjectInfo info = FullProjectLoader.GetInfoByUnique(entry.ProjectUnique, Am)) {
            var user = info.Project?.UserManager.GetUserByID(entry.UserId);
            // A user who is inactive, empty or offboarded through SCIM loses access even with a
            // valid token.
            if (user == null || ((DBObjectBase)user).IsEmpty || !user.IsActive || ProjectScimOffboarding.IsOffboarded(info.Project, ((DBObjectBase)user).ID)) return NotFound();
            Response.Headers["Cache-Control"] = "no-store";
            Response.Headers["Referrer-Policy"] = "no-referrer";
            Response.Headers["X-Content-Type-Options"] = "nosniff";
            // Unlike Render, this policy adds sandbox, so served documents are isolated from this
            // origin.
            Response.Headers["Content-Security-Policy"] = "default-src 'none'; img-src 'self' data:; style-src 'self' 'unsafe-inline'; base-uri 'none'; form-action 'none'; frame-ancestors 'none'; sandbox";
            if (name == "image") return ReportImage(entry, info.Project, user, path, width, height);
            // Stored HTML is wrapped in a full document with the desktop stylesheet; only the
            // stylesheet URL is encoded, while entry.Html is inserted as stored.
            if (name == "preview.html" && entry.Html != null) return Content(DesktopThemeHtml.Prepare("<!doctype html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width,initial-scale=1\"><link rel=\"stylesheet\" href=\"" + WebUtility.HtmlEncode(Url.Content("~/css/desktop-views.css")) + "\"></head><body class=\"desktop-preview\">" + entry.Html + "</body></html>"), "text/html; charset=utf-8");
            // Any other name must be a key in the entry's stored files.
            if (!entry.Files.TryGetValue(name, out var file)) return NotFound();
            return File(file.Content, DesktopResourceStore.ImageContentType(file.Content));
            }
        }
    }
}
