/*
 * Serves the current project's report settings page and its JSON endpoints for saving, removing
 * the logo and reloading. Each action runs inside DoCallExceptionWrapped and resolves the current
 * project, then the user through the project's user manager, then checks permissions. Viewing
 * needs CanViewProjectReportSettings; changing also needs CanManageProjectReportSettings. Save
 * validates an uploaded logo with TryNormalizeLogoBase64 before it changes any setting, then
 * writes into project.Settings.ReportSettings and calls Store. Every successful response carries a
 * fresh model from CreateModel, which rebuilds the preview data URL by detecting the image type
 * from the stored bytes with GetImageMimeType.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using System;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// The "project" policy is enforced by ASP.NET Core before the action runs, so the role checks
    /// inside the actions only ever see requests that already passed it.
    /// </summary>
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/report-settings")]
    public sealed class ProjectReportSettingsController : ProjectMvcBaseController
    {
        /// <summary>
        /// The limit applies to the decoded image bytes, not the Base64 text: 2 * 1024 * 1024 =
        /// 2,097,152 bytes. The size message in TryNormalizeLogoBase64 passes the literal 2, so
        /// both must change together.
        /// </summary>
        private const int MaxLogoBytes = 2 * 1024 * 1024;

        /// <summary>Initialisiert den Report-Settings-Controller mit der notwendigen Request-, App- und UI-Infrastruktur.</summary>
        /// <param name="httpContextAccessor">HTTP-Kontextzugriff für Request-, Response- und Userdaten.</param>
        /// <param name="environment">Aktuelle Anwendungsumgebung inklusive Pfaden und Rechten.</param>
        /// <param name="settings">Globale App-Einstellungen und Sitzungsdefaults.</param>
        /// <param name="repositories">Datenzugriff für Userbasis, Projektbasis und Projektstammdaten.</param>
        /// <param name="authorizationService">ASP.NET-Autorisierungsdienst für Policy-Prüfungen.</param>
        /// <param name="logger">Logger für Diagnose und Fehlerprotokollierung.</param>
        /// <param name="toastNotification">Dienst für Toast-/Hinweis-Nachrichten im Browser.</param>
        /// <param name="viewRenderer">Dienst zum Rendern von Razor-Views in den MVC-Controller.</param>
        /// <param name="webHostEnvironment">Webhost-Metadaten wie Inhaltswurzel und UI-Build-Version.</param>
        /// <param name="memoryCaching">Projektübergreifender Speichercache.</param>
        /// <param name="anonymousIdFeature">Auflösung und Persistenz der anonymen Id.</param>
        public ProjectReportSettingsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectReportSettingsController> logger,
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

        // GET: /project/report-settings
        /// <summary>Zeigt die Report-Einstellungen des aktuellen Projekts an.</summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null) return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) return UserNotFound();

                // Only the view right is required here; whether the page may edit is carried into
                // the model as CanManageProjectSettings.
                if (!CanViewProjectReportSettings(user))
                {
                    return HttpForbiddenResult();
                }

                return View(
                    viewName: "~/Areas/Project/Views/ProjectReportSettings/Index.cshtml",
                    model: CreateModel(project, user)
                );
            });
        }

        // POST: /project/report-settings/save
        /// <summary>Speichert die projektbezogenen Report-Einstellungen.</summary>
        /// <param name="request">Serverseitig aufbereiteter Request für den JSON-Save-Post.</param>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectReportSettingsSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null) return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) return UserNotFound();

                // Permissions are checked before the body is looked at, so a user without rights
                // gets 403 even when the request body is missing or malformed.
                if (!CanViewProjectReportSettings(user) || !CanManageProjectReportSettings(project, user))
                {
                    return JsonForbidden();
                }

                if (request == null)
                {
                    return JsonError(WebUiRes.UiTheReportSettingsCouldNotBeSaved_Manual);
                }

                string normalizedLogoBase64;
                string errorMessage;
                // Validation happens before any setting is assigned, so an invalid or oversized
                // logo leaves the stored settings completely unchanged.
                if (!TryNormalizeLogoBase64(request.CompanyLogoBase64, out normalizedLogoBase64, out errorMessage))
                {
                    return JsonError(errorMessage);
                }

                // A null footer name is stored as an empty string, and surrounding whitespace is
                // trimmed.
                project.Settings.ReportSettings.StandardReportFooterName = (request.StandardReportFooterName ?? String.Empty).Trim();
                // An empty or missing CompanyLogoBase64 in the request normalizes to an empty
                // string, so saving without a logo clears any existing one.
                project.Settings.ReportSettings.CompanyLogoBase64 = normalizedLogoBase64;
                // Both properties are assigned first and then persisted with a single Store call.
                project.Settings.Store();

                // The reply contains the model rebuilt from the saved settings, so the client can
                // redraw the dialog from the server's normalized values.
                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiReportSettingsSaved_Manual,
                    model = CreateModel(project, user)
                });
            });
        }

        // POST: /project/report-settings/remove-logo
        /// <summary>Entfernt das Report-Logo des aktuellen Projekts.</summary>
        [HttpPost("remove-logo")]
        [Produces("application/json")]
        public IActionResult RemoveLogo()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null) return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) return UserNotFound();

                if (!CanViewProjectReportSettings(user) || !CanManageProjectReportSettings(project, user))
                {
                    return JsonForbidden();
                }

                // The empty string is the same "no logo" value that TryNormalizeLogoBase64
                // produces for empty input, and CreateLogoDataUrl turns it into an empty preview.
                project.Settings.ReportSettings.CompanyLogoBase64 = String.Empty;
                project.Settings.Store();

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiReportLogoRemoved_Manual,
                    model = CreateModel(project, user)
                });
            });
        }

        // GET: /project/report-settings/refresh
        /// <summary>Lädt die Report-Einstellungen des aktuellen Projekts neu.</summary>
        [HttpGet("refresh")]
        [Produces("application/json")]
        public IActionResult Refresh()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null) return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) return UserNotFound();

                // Refresh only reads, so like Index it needs just the view right.
                if (!CanViewProjectReportSettings(user))
                {
                    return JsonForbidden();
                }

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiReportSettingsRefreshed_Manual,
                    model = CreateModel(project, user)
                });
            });
        }

        /// <summary>Prüft, ob der Benutzer die Report-Einstellungsseite im aktuellen Projekt sehen darf.</summary>
        /// <param name="user">Benutzer, der den Bereich verwenden möchte.</param>
        internal static bool CanViewProjectReportSettings(Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            // A null user is treated as having no access instead of throwing.
            if (user == null)
            {
                return false;
            }

            // Both roles are passed to HasRole; the user's manage right is decided separately by
            // CanManageProjectReportSettings.
            return user.HasRole(
                Runtime.Code.BusinessLogic.UserManagement.UserRole.ProjectManager,
                Runtime.Code.BusinessLogic.UserManagement.UserRole.TestManager);
        }

        /// <summary>Prüft, ob der Benutzer die Report-Einstellungen im aktuellen Projekt ändern darf.</summary>
        /// <param name="project">Aktuell geöffnetes Projekt.</param>
        /// <param name="user">Benutzer, der den Bereich verwenden möchte.</param>
        internal static bool CanManageProjectReportSettings(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            // A new actions controller is built for each call from the given project and user, and
            // the edit-settings rule is delegated to it. CreateModel and the write actions each
            // call this.
            Runtime.Code.BusinessLogic.Projects.ProjectUserActionsController controller =
                new Runtime.Code.BusinessLogic.Projects.ProjectUserActionsController(project, user);

            return controller.CanEditProjectSettings();
        }

        /// <summary>Erzeugt das View-Modell für den Report-Einstellungsdialog im Projektbereich.</summary>
        /// <param name="project">Aktuell geöffnetes Projekt.</param>
        /// <param name="user">Benutzer, der den Bereich verwenden möchte.</param>
        private static ProjectReportSettingsIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            // The stored logo is trimmed once, and that trimmed value feeds both CompanyLogoBase64
            // and the preview URL.
            string companyLogoBase64 = (project.Settings.ReportSettings.CompanyLogoBase64 ?? String.Empty).Trim();

            // Unlike the logo, the footer name is only null-coalesced here; Save already trims it.
            return new ProjectReportSettingsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectReportSettings(project, user),
                StandardReportFooterName = project.Settings.ReportSettings.StandardReportFooterName ?? String.Empty,
                CompanyLogoBase64 = companyLogoBase64,
                CompanyLogoDataUrl = CreateLogoDataUrl(companyLogoBase64)
            };
        }

        /// <summary>Normalisiert das vom UI gesendete Logo in ein gespeicherbares Base64-Format.</summary>
        /// <param name="logoBase64">Vom Client gesendetes Logo als Base64.</param>
        /// <param name="normalizedLogoBase64">Bereinigtes Base64 ohne Data-URL-Präfix.</param>
        /// <param name="errorMessage">Fehlermeldung für die HTTP-Antwort des MVC-Templates.</param>
        private static bool TryNormalizeLogoBase64(string logoBase64, out string normalizedLogoBase64, out string errorMessage)
        {
            // Both out values start empty, so the early success return for empty input yields an
            // empty logo and no message.
            normalizedLogoBase64 = String.Empty;
            errorMessage = String.Empty;

            string input = (logoBase64 ?? String.Empty).Trim();
            // Empty or whitespace-only input counts as success with an empty result, which clears
            // the logo rather than reporting an error.
            if (input.Length <= 0)
            {
                return true;
            }

            int commaIndex = input.IndexOf(',');
            // A data URL prefix such as "data:image/png;base64,..." is cut off after the first
            // comma. Without a "data:image/" start, the whole string is decoded and a leftover
            // prefix fails as invalid Base64.
            if (input.StartsWith("data:image/", StringComparison.OrdinalIgnoreCase) && commaIndex >= 0)
            {
                input = input.Substring(commaIndex + 1).Trim();
            }

            byte[] imageBytes;
            try
            {
                // Convert.FromBase64String ignores embedded whitespace and throws FormatException
                // for invalid characters or length, which is reported as an invalid logo.
                imageBytes = Convert.FromBase64String(input);
            }
            catch (FormatException)
            {
                errorMessage = WebUiRes.UiTheSelectedReportLogoIsInvalid_Manual;
                return false;
            }

            // The size check comes before type detection, so an oversized file is reported as too
            // large even if it is not a recognized image.
            if (imageBytes.Length > MaxLogoBytes)
            {
                errorMessage = String.Format(WebUiRes.UiTheSelectedReportLogoIsTooLarge_Manual, 2);
                return false;
            }

            // Only the types recognized by GetImageMimeType are accepted; any other decoded
            // content is rejected as invalid.
            if (GetImageMimeType(imageBytes) == null)
            {
                errorMessage = WebUiRes.UiTheSelectedReportLogoIsInvalid_Manual;
                return false;
            }

            // Re-encoding the decoded bytes stores a canonical Base64 string without whitespace or
            // prefix, whatever form the client sent.
            normalizedLogoBase64 = Convert.ToBase64String(imageBytes);
            return true;
        }

        /// <summary>Erzeugt eine Data-URL für die Browser-Vorschau aus einem Base64-String.</summary>
        /// <param name="logoBase64">Bereinigtes Base64-Logo.</param>
        private static string CreateLogoDataUrl(string logoBase64)
        {
            // No stored logo gives an empty URL, which the view gets instead of a broken data URL.
            if (String.IsNullOrWhiteSpace(logoBase64))
            {
                return String.Empty;
            }

            try
            {
                // Stored values are decoded again to find the image type. A malformed stored value
                // gives an empty URL through the catch, not an exception.
                byte[] imageBytes = Convert.FromBase64String(logoBase64);
                string mimeType = GetImageMimeType(imageBytes);
                if (mimeType == null)
                {
                    return String.Empty;
                }

                // For example, a PNG logo "iVBOR..." becomes "data:image/png;base64,iVBOR...",
                // using the given string unchanged.
                return "data:" + mimeType + ";base64," + logoBase64;
            }
            catch (FormatException)
            {
                return String.Empty;
            }
        }

        /// <summary>Erkennt MIME-Typen für gängige Bilddateien aus den ersten Bytes.</summary>
        /// <param name="imageBytes">Dekodierter Logo-Inhalt.</param>
        private static string GetImageMimeType(byte[] imageBytes)
        {
            // Each check tests the array length before indexing, so short inputs, including empty
            // ones, fall through to null instead of throwing. Checks run in the order PNG, JPEG,
            // GIF, BMP, with the first match winning.
            if (imageBytes.Length >= 8
                && imageBytes[0] == 0x89 && imageBytes[1] == 0x50 && imageBytes[2] == 0x4E && imageBytes[3] == 0x47
                && imageBytes[4] == 0x0D && imageBytes[5] == 0x0A && imageBytes[6] == 0x1A && imageBytes[7] == 0x0A)
            {
                return "image/png";
            }

            if (imageBytes.Length >= 3
                && imageBytes[0] == 0xFF && imageBytes[1] == 0xD8 && imageBytes[2] == 0xFF)
            {
                return "image/jpeg";
            }

            // Byte 4 accepts either of two values, so both GIF signature variants map to
            // image/gif.
            if (imageBytes.Length >= 6
                && imageBytes[0] == 0x47 && imageBytes[1] == 0x49 && imageBytes[2] == 0x46
                && imageBytes[3] == 0x38 && (imageBytes[4] == 0x37 || imageBytes[4] == 0x39) && imageBytes[5] == 0x61)
            {
                return "image/gif";
            }

            // Only two leading bytes are compared for BMP, the shortest signature checked here.
            if (imageBytes.Length >= 2
                && imageBytes[0] == 0x42 && imageBytes[1] == 0x4D)
            {
                return "image/bmp";
            }

            // Null means "not a supported image" to both callers: TryNormalizeLogoBase64 rejects
            // the upload, and CreateLogoDataUrl returns an empty preview.
            return null;
        }

        /// <summary>Erzeugt eine JSON-Antwort mit Fehlermeldung für den Editor.</summary>
        /// <param name="message">Meldung für UI-Feedback.</param>
        private IActionResult JsonError(string message)
        {
            // Json returns HTTP 200, so callers must read the success flag to tell validation
            // errors from successes.
            return Json(new
            {
                success = false,
                message = message
            });
        }

        /// <summary>Erzeugt eine Forbidden-JSON-Antwort, wenn der Benutzer nicht ausreichende Rechte hat.</summary>
        private IActionResult JsonForbidden()
        {
            // Uses the same success/message shape as JsonError but with status 403, so the client
            // can show the message either way.
            return StatusCode(403, new
            {
                success = false,
                message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
            });
        }
    }
}
