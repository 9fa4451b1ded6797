/*
 * The server-wide admin pages each answer in one of three ways: they render a view under
 * ~/Areas/Admin/Views/Home, return JSON to a grid or dialog, or stream a file. Their data comes
 * from static managers and stores and from services that are injected or held in fields. Every
 * state-changing POST needs an antiforgery token. Successful posts usually show a toast and
 * redirect to the page's GET action. Failed report data source posts instead render the page again
 * through ShowReportDataSources, so that the entered values and ModelState errors stay visible.
 */
using System.Globalization;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.Sys;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.BusinessLogic.Encryption;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.UpdateCheck;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Users;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.ReleaseHistory;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

/// <summary>
/// The server's own admin pages: system health, server users, info and version history, update check,
/// report data sources, AI usage, the MCP keys of all projects and string encryption.
/// </summary>
public sealed partial class AdminController
{
    /// <summary>
    /// The inspection is awaited on every request, and the view only displays the resulting report.
    /// </summary>
    [HttpGet("system-health")]
    public async Task<IActionResult> SystemHealth([FromServices] SystemHealthInspectionService inspection, CancellationToken cancellationToken) =>
        View("~/Areas/Admin/Views/Home/SystemHealth.cshtml", new AdminSystemHealthViewModel { Report = await inspection.InspectAsync(cancellationToken) });

    /// <summary>
    /// Applies the safe repairs of the report the administrator saw (its fingerprint); a system that
    /// changed meanwhile is only inspected again.
    /// </summary>
    [HttpPost("system-health/repair")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> RepairSystemHealth(string fingerprint, [FromServices] SystemHealthInspectionService inspection, CancellationToken cancellationToken)
    {
        // Only SystemHealthChangedException is turned into a warning; any other exception from the
        // repair propagates to the caller.
        try
        {
            // The fingerprint from the form ties the repair to the report the administrator saw.
            // The user name may be null when the request has no identity.
            await inspection.ApplySafeRepairsAsync(fingerprint, User.Identity?.Name, cancellationToken);
            ToastNotification.Erfolg(SystemHealthLocalization.RepairSucceeded);
        }
        catch (SystemHealthChangedException)
        {
            ToastNotification.Warn(SystemHealthLocalization.ConfigurationChanged);
        }
        // Both outcomes redirect to the GET action, which runs a new inspection, so the page shows
        // the state after the repair or after the change. A browser refresh also does not post the
        // repair again.
        return RedirectToAction(nameof(SystemHealth));
    }

    /// <summary>
    /// The model is empty; the grid fetches its rows through LoadUsers.
    /// </summary>
    [HttpGet("users")]
    public IActionResult Users() => View("~/Areas/Admin/Views/Home/Users.cshtml", new AdminUsersViewModel());

    /// <summary>
    /// DataSourceLoader applies the grid's paging, sorting and filtering options to the full list
    /// that GetAllUsers returns.
    /// </summary>
    [HttpGet("users/load")]
    public IActionResult LoadUsers(DataSourceLoadOptions loadOptions) =>
        Json(DataSourceLoader.Load(AdminDatabaseUsersManager.GetAllUsers(), loadOptions));

    /// <summary>
    /// A null result counts as not found. The response is always JSON with an IsSuccess flag, never
    /// an HTTP error status.
    /// </summary>
    [HttpGet("users/get/{id:int}")]
    public IActionResult GetUser(int id) => AdminDatabaseUsersManager.GetUser(id) is { } user
        ? Json(new { IsSuccess = true, Model = user })
        : Json(new { IsSuccess = false, Message = WebResources.ErrorUserNotFound });

    [HttpPost("users/save")]
    [ValidateAntiForgeryToken]
    public IActionResult SaveUser([FromBody] AdminUserEditRequest request)
    {
        // The name is trimmed before the check, so a name of only blanks counts as missing, and
        // the trimmed value is the one saved.
        request.SamName = request.SamName?.Trim();
        if (string.IsNullOrEmpty(request.SamName))
            return Json(new { IsSuccess = false, Message = WebUiRes.UiTheUserNameIsRequired_Manual });
        // An id of 0 or below is treated as failure. On success the user is read again, so the
        // response carries the stored record rather than the posted request.
        int id = AdminDatabaseUsersManager.SaveUser(request);
        return id > 0
            ? Json(new { IsSuccess = true, Model = AdminDatabaseUsersManager.GetUser(id) })
            : Json(new { IsSuccess = false, Message = WebResources.ErrorUserNotFound });
    }

    /// <summary>
    /// The id comes from the form body. This response uses lowercase success and message
    /// properties, unlike the IsSuccess and Message of the other user endpoints, so the client has
    /// to read those names.
    /// </summary>
    [HttpDelete("users/delete")]
    [ValidateAntiForgeryToken]
    public IActionResult DeleteUser([FromForm] int id) => AdminDatabaseUsersManager.DeleteUser(id)
        ? Json(new { success = true })
        : Json(new { success = false, message = WebResources.ErrorUserNotFound });

    [HttpGet("info")]
    public IActionResult Info() => View("~/Areas/Admin/Views/Home/Info.cshtml", CreateAdminInfoModel());

    /// <summary>
    /// The query carries the page's filters. The log and the environment name go to the catalog
    /// along with it.
    /// </summary>
    [HttpGet("version-history")]
    public IActionResult VersionHistory([FromQuery] ReleaseHistoryQuery query) =>
        View("~/Areas/Admin/Views/Home/VersionHistory.cshtml", ReleaseHistoryCatalog.CreateRuntimePage(query, log, WebHostEnvironment.EnvironmentName));

    /// <summary>The entries the page's filters select, as Markdown.</summary>
    [HttpGet("version-history/export/markdown")]
    public IActionResult ExportVersionHistory([FromQuery] ReleaseHistoryQuery query) =>
        File(System.Text.Encoding.UTF8.GetBytes(ReleaseHistoryExport.Markdown(query)), "text/markdown", "version-history.md");

    /// <summary>
    /// The GET only fills the version and endpoint fields. Result and CheckedAt stay unset until
    /// the POST runs the check.
    /// </summary>
    [HttpGet("update-check")]
    public IActionResult UpdateCheck() => View("~/Areas/Admin/Views/Home/UpdateCheck.cshtml", CreateUpdateCheckModel(new AdminProgramUpdateCheckClient(_httpClientFactory)));

    /// <summary>
    /// Asks the update server that the "ws.url.checkUpdate" setting names whether a newer version
    /// than this one is out.
    /// </summary>
    [HttpPost("update-check")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> CheckForUpdate(CancellationToken cancellationToken)
    {
        // The client is created per request from the injected factory. It also supplies the
        // endpoint that the page shows and that the warning logs.
        var client = new AdminProgramUpdateCheckClient(_httpClientFactory);
        var model = CreateUpdateCheckModel(client);
        // The time is set before the call, so it is shown even when the check fails. It is local
        // server time.
        model.CheckedAt = DateTime.Now;
        try
        {
            // The license number stored in the settings is sent along with the query.
            model.Result = await client.IsUpdatePresentAsync(AdminDatabaseSettingsManager.GetValue("LicenseNumber"), cancellationToken);
            // The URLs in the result are normalized only after a successful answer. On failure
            // Result stays unset.
            AdminProgramUpdateCheckClient.NormalizeExternalUrls(model.Result);
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
        {
            // Only network, JSON and TaskCanceledException errors are caught. A
            // TaskCanceledException comes from an HttpClient timeout or a cancelled request. Any
            // other exception propagates instead of being shown on the page.
            log.LogWarning(exception, "The update check at {Endpoint} failed.", client.ServiceEndpoint);
            model.ErrorMessage = exception.Message;
        }
        return View("~/Areas/Admin/Views/Home/UpdateCheck.cshtml", model);
    }

    private static AdminUpdateCheckViewModel CreateUpdateCheckModel(AdminProgramUpdateCheckClient client)
    {
        // When no location is known, the current time is used, so the build age reads as just now.
        DateTime buildDate = string.IsNullOrEmpty(AppVersionInfo.Location) ? DateTime.Now : new FileInfo(AppVersionInfo.Location).LastWriteTime;
        return new AdminUpdateCheckViewModel
        {
            CurrentVersion = AppVersionInfo.Version.ToString(3),
            FileVersion = AppVersionInfo.FileVersion.ToString(),
            BuildDate = buildDate,
            BuildDateText = buildDate.ToString("g"),
            BuildDateAgo = DateHelper.FormatAgo(buildDate, DateTime.Now),
            BackendEndpoint = client.ServiceEndpoint.ToString()
        };
    }

    /// <summary>
    /// A null id is looked up as an empty string. An unknown id or no id gives an empty form for a
    /// new profile. The stored connection string is never copied into the form; only
    /// HasStoredConnectionString says that one exists.
    /// </summary>
    [HttpGet("report-data-sources")]
    public IActionResult ReportDataSources(string? id) => ShowReportDataSources(
        ReportDataSourceProfileStore.GetProfile(id ?? "") is { } profile
            ? new AdminReportDataSourceEditViewModel
            {
                Id = profile.Id, Name = profile.Name, Provider = profile.Provider, IsEnabled = profile.IsEnabled,
                CommandTimeoutSeconds = profile.CommandTimeoutSeconds, HasStoredConnectionString = profile.HasConnectionString
            }
            : new AdminReportDataSourceEditViewModel());

    /// <summary>
    /// The GET action and the failed POSTs share this method, and it reloads the profile list from
    /// the store each time.
    /// </summary>
    private IActionResult ShowReportDataSources(AdminReportDataSourceEditViewModel edit) =>
        View("~/Areas/Admin/Views/Home/ReportDataSources.cshtml", new AdminReportDataSourcesViewModel { Profiles = ReportDataSourceProfileStore.GetProfiles(), Edit = edit });

    [HttpPost("report-data-sources/save")]
    [ValidateAntiForgeryToken]
    public IActionResult SaveReportDataSource([Bind(Prefix = "Edit")] AdminReportDataSourceEditViewModel model)
    {
        // A connection string is required only for a new profile, one without an id. The key uses
        // the "Edit." prefix that matches the Bind prefix, so the error appears beside the field.
        // For an existing profile, an empty field is passed to Save as it is.
        if (string.IsNullOrWhiteSpace(model.Id) && string.IsNullOrWhiteSpace(model.ConnectionString))
            ModelState.AddModelError("Edit." + nameof(model.ConnectionString), AdminRes.ReportDataSourcesConnectionStringRequired);
        if (!ModelState.IsValid)
            return ShowReportDataSources(model);
        try
        {
            // Save returns the profile's id, which is a new one for a new profile. The redirect
            // uses it so the saved profile opens again in the form.
            string id = ReportDataSourceProfileStore.Save(model.Id, model.Name, model.Provider, model.ConnectionString, model.IsEnabled, model.CommandTimeoutSeconds);
            ToastNotification.Erfolg(AdminRes.SuccessfullyStored);
            return RedirectToAction(nameof(ReportDataSources), new { id });
        }
        catch (Exception exception) when (exception is ArgumentException or KeyNotFoundException)
        {
            // Only ArgumentException and KeyNotFoundException from Save are shown on the page with
            // the entered values kept; other exceptions propagate.
            ModelState.AddModelError(string.Empty, exception.Message);
            return ShowReportDataSources(model);
        }
    }

    /// <summary>
    /// Opens a connection with the form's connection string, or with the stored one of the profile
    /// when the field is empty; the page shows whether it opened.
    /// </summary>
    [HttpPost("report-data-sources/test")]
    [ValidateAntiForgeryToken]
    public IActionResult TestReportDataSource([Bind(Prefix = "Edit")] AdminReportDataSourceEditViewModel model)
    {
        try
        {
            // Failure is reported by an exception. Every exception is caught, logged and shown
            // along with the connection-failed text.
            ReportDataSourceProfileStore.TestConnection(model.Id, model.Provider, model.ConnectionString);
            ViewData["ReportDataSourceTestResult"] = AdminRes.ReportDataSourcesConnectionSuccessful;
        }
        catch (Exception exception)
        {
            log.LogWarning(exception, "The report data source test failed.");
            ModelState.AddModelError(string.Empty, AdminRes.ReportDataSourcesConnectionFailed + " " + exception.Message);
        }
        // The flag is read from the store, not from the post. A null Id is looked up as an empty
        // string, which gives false when no such profile exists.
        model.HasStoredConnectionString = ReportDataSourceProfileStore.GetProfile(model.Id ?? "")?.HasConnectionString == true;
        return ShowReportDataSources(model);
    }

    [HttpPost("report-data-sources/delete")]
    [ValidateAntiForgeryToken]
    public IActionResult DeleteReportDataSource(string id)
    {
        // The redirect carries no id, so the page opens with an empty form.
        ReportDataSourceProfileStore.Delete(id);
        ToastNotification.Erfolg(AdminRes.ReportDataSourcesDeleted);
        return RedirectToAction(nameof(ReportDataSources));
    }

    /// <summary>
    /// The AI usage page and its CSV and Excel exports all take their content from the same
    /// injected service.
    /// </summary>
    [HttpGet("ai/usage")]
    public async Task<IActionResult> AiUsage(CancellationToken cancellationToken) =>
        View("~/Areas/Admin/Views/Home/AiUsage.cshtml", await _aiAdminService.GetUsageAsync(cancellationToken));

    [HttpGet("ai/usage/export/csv")]
    public async Task<IActionResult> ExportAiUsageCsv(CancellationToken cancellationToken) =>
        File(await _aiAdminService.ExportUsageCsvAsync(cancellationToken), "text/csv", "ai-usage.csv");

    [HttpGet("ai/usage/export/xlsx")]
    public async Task<IActionResult> ExportAiUsageExcel(CancellationToken cancellationToken) =>
        File(await _aiAdminService.ExportUsageExcelAsync(cancellationToken), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "ai-usage.xlsx");

    /// <summary>
    /// The MCP API keys that the users of every project of this server made; a project that cannot
    /// be opened is counted as unresolved.
    /// </summary>
    [HttpGet("mcp/project-api-keys")]
    public IActionResult ProjectMcpApiKeys([FromServices] McpProjectApiKeyStore keyStore)
    {
        // ProjectCount counts every distinct unique ID, including projects that later prove
        // unresolved. ProjectCount minus UnresolvedProjectCount is therefore the number of
        // projects opened, whether or not they have keys.
        var model = new AdminProjectMcpApiKeysViewModel { GlobalMcpEnabled = _mcpFeatureSettings.IsGlobalEnabled() };
        var keys = new List<AdminProjectMcpApiKeyInListViewModel>();
        // Registered and available projects are merged, blank IDs are dropped, and IDs that differ
        // only in case, such as "Abc" and "ABC", count as one project.
        foreach (string projectUnique in ServerProjectInfoCentral.GetRegisteredProjects().Concat(GetAvailableProjectsSafely())
                     .Select(project => project.ProjectUniqueID).Where(unique => !string.IsNullOrWhiteSpace(unique))
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            model.ProjectCount++;
            try
            {
                // With ThrowOnException set to false, a failed open gives a null Project instead
                // of throwing. The using disposes the opened info at the end of each pass,
                // including the continue below.
                using var opened = FullProjectLoader.GetInfoByUnique(projectUnique, Am, new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });
                var project = opened.Project;
                if (project == null)
                {
                    model.UnresolvedProjectCount++;
                    continue;
                }
                // The project's MCP setting is read once and copied into each of its key rows.
                bool projectMcpEnabled = _mcpFeatureSettings.IsProjectEnabled(project);
                // Users that are null, IsNull or IsEmpty are skipped. Each remaining user adds one
                // row per key that keyStore.List returns for that user.
                foreach (var user in project.UserManager.GetAllUsers().Where(user => user != null && !user.IsNull && !user.IsEmpty))
                    keys.AddRange(keyStore.List(user).Select(key => new AdminProjectMcpApiKeyInListViewModel
                    {
                        ProjectName = GetProjectDisplayName(project.BaseFolderPath?.FullName) ?? project.Name, ProjectUniqueId = project.UniqueIDAsString,
                        ProjectFolderPath = project.BaseFolderPath?.FullName, ProjectMcpEnabled = projectMcpEnabled, UserId = user.ID,
                        UserName = user.NameIntelli, UserSamName = user.SamName, UserEmail = user.EMail, UserIsActive = user.IsActive,
                        Label = key.Label, SecretPrefix = key.SecretPrefix, CreatedAtUtc = key.CreatedAtUtc, ExpiresAtUtc = key.ExpiresAtUtc,
                        RevokedAtUtc = key.RevokedAtUtc, LastUsedAtUtc = key.LastUsedAtUtc, UseCount = key.UseCount, IsActive = key.IsActive
                    }));
            }
            catch (Exception exception)
            {
                // Any exception while reading a project marks it unresolved, and the loop goes on
                // with the next project.
                log.LogWarning(exception, "The MCP keys of project {Project} could not be read.", projectUnique);
                model.UnresolvedProjectCount++;
            }
        }
        // Rows are sorted by display name, ignoring case in the current culture, with the newest
        // key first within each name.
        model.Keys = keys.OrderBy(key => key.ProjectName, StringComparer.CurrentCultureIgnoreCase).ThenByDescending(key => key.CreatedAtUtc).ToArray();
        // The count covers active keys across all projects.
        model.ActiveKeyCount = keys.Count(key => key.IsActive);
        return View("~/Areas/Admin/Views/Home/ProjectMcpApiKeys.cshtml", model);
    }

    /// <summary>
    /// The form opens empty; the POST overload fills both strings.
    /// </summary>
    [HttpGet("encrypt-string")]
    public IActionResult EncryptString() => View("~/Areas/Admin/Views/Home/EncryptString.cshtml", new AdminEncryptStringViewModel());

    /// <summary>
    /// Protects the string as the program's protected settings values are (EncryptionHelper), without
    /// its leading and trailing blanks.
    /// </summary>
    [HttpPost("encrypt-string")]
    [ValidateAntiForgeryToken]
    public IActionResult EncryptString(AdminEncryptStringProtectRequest request) => View("~/Areas/Admin/Views/Home/EncryptString.cshtml", new AdminEncryptStringViewModel
    {
        UnprotectedString = request.UnprotectedString,
        ProtectedString = EncryptionHelper.Protect(request.UnprotectedString?.Trim())
    });
}
