/*
 * Serves the project's bug tracker settings page: Index renders the page, Refresh returns the same
 * model as JSON, and the POST actions load remote projects, advanced-setting list values and
 * result statuses, test a connection, and save. Each action first resolves the current project and
 * then its user, then checks the role and edit rights; several also refuse the shared public-demo
 * visitor. All settings are read from and written to the ProjectPropertyGridProvider that the
 * host's bug tracker module returns for the project. Save runs every validation before assigning
 * anything, mutates the provider and project settings in memory, and persists once through
 * project.Settings.Store. CreateModel builds the view model that Index, Refresh and Save's reply
 * all use.
 */
using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Code.Scheduling;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using ProjectExtensions = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects.ProjectExtensions;

    /// <summary>
    /// Every action needs the "project" authorization policy and sits under the same route prefix;
    /// the per-action checks below add role, edit-right and demo-visitor rules on top of that
    /// policy.
    /// </summary>
    [Authorize(Policy = "project")]
    [Route("project/bugtracker-settings")]
    [Area("Project")]
    public sealed class ProjectBugTrackerSettingsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Failures here are JSON replies with IsSuccess false and HTTP 200, not status codes, so
        /// the page reads the flag to tell errors from results.
        /// </summary>
        [HttpPost("advanced-settings/list-values")]
        [Produces("application/json")]
        public IActionResult LoadAdvancedSettingListValues([FromBody] ProjectBugTrackerAdvancedSettingsListValuesRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                // The project is resolved before the user because the user is looked up through
                // that project's user manager.
                var project = ProjectExtensions.GetCurrentProject(this);
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (user == null)
                {
                    return UserNotFound();
                }

                // Needs the manager or member role, the right to edit project settings, and a
                // caller that is not the shared demo visitor. The asynchronous visitor check is
                // waited on synchronously because this wrapped lambda is not async.
                if (!CanViewProjectBugTrackerSettings(user)
                    || !CanManageProjectBugTrackerSettings(project, user)
                    || PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext).GetAwaiter().GetResult())
                {
                    return Json(CreateAdvancedSettingsListValuesError(WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C));
                }

                // A null request or a blank key both end in the same "setting not found" message.
                // The key is trimmed before it is used in the lookup.
                var settingKey = request?.SettingKey?.Trim() ?? string.Empty;
                if (request == null || settingKey.Length == 0)
                {
                    return Json(CreateAdvancedSettingsListValuesError(WebUiRes.UiTheAdvancedSettingWasNotFound_8E7B3D90));
                }

                if (!CanConfigureProjectBugTrackerSettings(project))
                {
                    return Json(CreateAdvancedSettingsListValuesError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual));
                }

                // When the configured provider reports it is not usable, the project's context
                // info is formatted into the message and no remote call is made.
                var provider = GetProvider(project);
                if (!provider.IsUsable)
                {
                    return Json(CreateAdvancedSettingsListValuesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
                }

                try
                {
                    // The request's remote project id wins. With 0 or a negative value, the
                    // configured id is used instead.
                    int resolvedProjectId = request.BugTrackerProjectId > 0
                        ? request.BugTrackerProjectId
                        : provider.BugTrackerProjectID.ProjectID;

                    // Without a positive project id, only Azure DevOps can look up values, since
                    // its scope lives in the advanced settings. Other trackers get an empty
                    // success response.
                    if (resolvedProjectId <= 0 && provider.BugtrackerType != BugTrackerType.AzureDevOps)
                    {
                        return Json(new ProjectBugTrackerAdvancedSettingsListValuesResponse
                        {
                            IsSuccess = true,
                            Values = new List<ProjectBugTrackerAdvancedSettingsListValueViewModel>()
                        });
                    }

                    // The advanced settings come from the request, not from storage, so values are
                    // looked up with whatever the form currently holds, including unsaved edits.
                    var result = provider.BugTrackerApi.GetListValues(new FieldListValuesInformation
                    {
                        ProjectID = resolvedProjectId,
                        SettingKey = settingKey,
                        AdvancedSettings = NormalizeAdvancedSettings(request.AdvancedSettings)
                    });

                    // Entries with both name and value blank are dropped. A missing value falls
                    // back to the name, and a missing name falls back to the value.
                    var values = result?.Values?
                        .Where(x => !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Name))
                        .Select(x =>
                        {
                            // Example: Name "Bug" and Value "" give value "Bug" and name "Bug";
                            // Name null and Value "7" give value "7" and name "7". Value and Text
                            // both receive the combined string, so that string is what the page
                            // submits back.
                            string value = !string.IsNullOrWhiteSpace(x.Value) ? x.Value : x.Name ?? string.Empty;
                            string name = !string.IsNullOrWhiteSpace(x.Name) ? x.Name : value;
                            string text = BugTrackerHelper.CombineAdvancedSettingValue(name, value);
                            return new ProjectBugTrackerAdvancedSettingsListValueViewModel { Name = name, Value = text, Text = text };
                        })
                        .OrderBy(x => x.Text, StringComparer.CurrentCultureIgnoreCase)
                        .ToList()
                        ?? new List<ProjectBugTrackerAdvancedSettingsListValueViewModel>();

                    // The list is sorted by its combined text using current-culture,
                    // case-insensitive order. A null result or null Values gives an empty list.
                    return Json(new ProjectBugTrackerAdvancedSettingsListValuesResponse
                    {
                        IsSuccess = true,
                        Values = values
                    });
                }
                catch
                {
                    // Any exception from the lookup becomes a success reply with an empty list, so
                    // the page shows no choices instead of an error. The exception is neither
                    // logged nor returned.
                    return Json(new ProjectBugTrackerAdvancedSettingsListValuesResponse
                    {
                        IsSuccess = true,
                        Values = new List<ProjectBugTrackerAdvancedSettingsListValueViewModel>()
                    });
                }
            });
        }

        /// <summary>
        /// Builds a case-insensitive map with trimmed keys and values. Blank keys are skipped, and
        /// among keys that differ only in case, the last one wins.
        /// </summary>
        private static Dictionary<string, string> NormalizeAdvancedSettings(IEnumerable<ProjectBugTrackerAdvancedSettingViewModel>? advancedSettings)
        {
            // Example: " Area "="x" followed by "area"="y" leaves one entry. The key keeps the
            // first spelling "Area" because the indexer keeps the existing key, and the value
            // becomes "y".
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // A null sequence is treated as empty and gives an empty dictionary.
            foreach (var setting in advancedSettings ?? Array.Empty<ProjectBugTrackerAdvancedSettingViewModel>())
            {
                string key = NormalizeString(setting.Key);
                if (key.Length > 0)
                {
                    result[key] = NormalizeString(setting.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// The Azure project id and work item type are cleaned up for display. Other values pass
        /// through unchanged.
        /// </summary>
        private static List<ProjectBugTrackerAdvancedSettingViewModel> ToAdvancedSettingViewModels(IDictionary<string, string>? values)
        {
            // A null map gives an empty list. Keys are sorted with current-culture,
            // case-insensitive order, so the page shows a stable order whatever order the
            // dictionary holds.
            return (values ?? new Dictionary<string, string>())
                .OrderBy(x => x.Key, StringComparer.CurrentCultureIgnoreCase)
                .Select(x => new ProjectBugTrackerAdvancedSettingViewModel
                {
                    Key = x.Key,
                    Value = IsAzureDevOpsProjectSetting(x.Key)
                        ? BugTrackerHelper.CleanupValue(x.Value)
                        : x.Value
                })
                .ToList();
        }

        /// <summary>
        /// Values stays unset on error replies; only the flag and the message are filled.
        /// </summary>
        private static ProjectBugTrackerAdvancedSettingsListValuesResponse CreateAdvancedSettingsListValuesError(string message)
        {
            return new ProjectBugTrackerAdvancedSettingsListValuesResponse
            {
                IsSuccess = false,
                Message = message
            };
        }

        /// <summary>
        /// Unlike the list-value endpoints, this action needs an anti-forgery token, forbids
        /// response caching, and answers a permission failure with HTTP 403 instead of a 200 JSON
        /// error.
        /// </summary>
        [HttpPost("test-connection")]
        [ValidateAntiForgeryToken]
        [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
        public async Task<IActionResult> TestConnection(
            [FromBody] ProjectBugTrackerConnectionRequest request)
        {
            // This action is not wrapped in DoCallExceptionWrapped; its own try/catch covers only
            // the remote call and the shaping of its results.
            var project = ProjectExtensions.GetCurrentProject(this);
            if (project == null) return ProjectNotFound();

            // A missing user is not reported as "user not found" here. The single-argument
            // CanViewProjectBugTrackerSettings returns false for null, so the request ends as 403
            // before CanManageProjectBugTrackerSettings, which takes a non-null user, is reached.
            var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
            // The shared public-demo visitor is refused even when role checks pass, because a
            // connection test makes outbound calls with stored secrets.
            if (!CanViewProjectBugTrackerSettings(project, user)
                || user == null
                || !CanManageProjectBugTrackerSettings(project, user)
                || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
            {
                return JsonForbidden();
            }

            // An undefined tracker type and an address that TryConnectionAddress rejects, such as
            // plain HTTP to a non-loopback host or an address with a query string, both get the
            // "InvalidAddress" text.
            if (request == null || !Enum.IsDefined(request.BugtrackerType) ||
                !TryConnectionAddress(request.BugTrackerWebServiceUrl, out Uri connectionEndpoint))
            {
                return JsonError(BugTrackerConnectionText.Get(
                    "InvalidAddress"));
            }

            // sameTracker is true only when the stored type equals the requested type and both
            // addresses parse to the same absolute URI, ignoring one trailing slash. Stored
            // secrets and the project's dynamic settings are reused only in that case.
            var configuredProvider = GetProvider(project);
            bool sameTracker = IsSameTrackerEndpoint(
                configuredProvider.BugtrackerType,
                configuredProvider.BugTrackerWebServiceUrl,
                request.BugtrackerType,
                connectionEndpoint.AbsoluteUri);
            // The trimmed user name is used both for the password-reuse comparison and as the name
            // sent to the tracker.
            string normalizedUserName = NormalizeString(request.BugTrackerUserName);
            // A stored password is reused only for the same type and endpoint and the same trimmed
            // user name. This keeps a saved secret from being sent to a different host or account
            // during a test.
            string? password = request.ChangeBugTrackerPassword
                ? request.BugTrackerPassword
                : sameTracker && string.Equals(
                    normalizedUserName,
                    configuredProvider.BugTrackerUserName,
                    StringComparison.Ordinal)
                    ? configuredProvider.BugTrackerPassword
                    : null;
            // A stored token is reused only when type and normalized endpoint match. Otherwise the
            // user must enter a new token.
            string? securityToken = request.ChangeBugTrackerSecurityToken
                ? request.BugTrackerSecurityToken
                : sameTracker
                    ? configuredProvider.BugTrackerSecurityToken
                    : null;

            // The proxy and the proxy-protection flag come from the host's bug tracker module, so
            // test calls go through the same outbound proxy setup as the module.
            var host = project.Context.Host;
            var module = host.BugTrackerModule;
            // The address sent is the parsed absolute URI without a trailing slash. Backend
            // storage is passed only for the same tracker, so a different endpoint never receives
            // this project's dynamic settings.
            var settings = new BugTrackerApiSettings
            {
                Type = request.BugtrackerType,
                WebServiceUrl = connectionEndpoint.AbsoluteUri.TrimEnd('/'),
                UserName = normalizedUserName,
                Password = password,
                TokenString = securityToken,
                BackendStorage = sameTracker ? project.Settings.DynamicSettings : null,
                BugTrackerHttpProxyProtector = new BugTrackerHttpProxyProtector
                {
                    Proxy = module.Proxy,
                    DoProxyProtect = module.DoProxyProtect
                }
            };
            // When the assembled settings report they are not usable, no remote call is made and
            // the caller is asked for credentials.
            if (!settings.IsReallyUseAble)
            {
                return JsonError(BugTrackerConnectionText.Get(
                    "MissingCredentials"));
            }

            try
            {
                // A new API instance is built from the request's values, not from the provider's
                // configured API, so the test checks the unsaved form values. A null Infos counts
                // as an empty list, and an empty list still counts as a working connection, only
                // with different text.
                var api = new BugTrackerApi.Common.BugTrackerApi(settings);
                var result = api.GetProjects(new ProjectsInformation());
                var projects = result.Infos ?? Array.Empty<BugTrackerApi.Common.Objects.DorbevanProject>();
                string successText = BugTrackerConnectionText.Get(projects.Length == 0
                    ? "ConnectionEmpty"
                    : "ConnectionOk");
                // Azure DevOps scopes are keyed by GUID, and entries whose value is not a GUID are
                // dropped. For other tracker types the list is empty.
                var scopes = request.BugtrackerType == BugTrackerType.AzureDevOps
                    ? projects
                        .Where(x => Guid.TryParse(x.Value, out _))
                        .OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
                        .Select(x => new { Id = x.Value!, Name = x.Name! })
                        .ToArray()
                    : Array.Empty<object>();
                // GitLab and GitHub repositories need a positive integer id. NumberStyles.None
                // rejects signs and whitespace, so "42" passes and " 42" or "-1" is dropped.
                var repositories = request.BugtrackerType is
                    BugTrackerType.GitLab or BugTrackerType.GitHub
                    ? projects
                        .Where(x => int.TryParse(
                            x.Value,
                            NumberStyles.None,
                            CultureInfo.InvariantCulture,
                            out int id) && id > 0)
                        .OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
                        .Select(x => new
                        {
                            Id = x.ValueAsInt,
                            Name = x.Name!
                        })
                        .ToArray<object>()
                    : Array.Empty<object>();

                // Both lists are always present in the reply; at most one of them is non-empty,
                // depending on whether the type is Azure DevOps or GitLab/GitHub.
                return Json(new { IsSuccess = true, Message = successText,
                    Projects = scopes, Repositories = repositories });
            }
            catch (BugTrackerApi.Common.AzureDevOpsApiException exception)
            {
                // Only the HTTP status is logged and the exception object is not. The text
                // returned to the caller is the exception message.
                Logger.LogWarning(
                    "Azure DevOps connection test failed. HTTP status: {Status}.",
                    exception.StatusCode);
                return JsonError(exception.Message);
            }
            catch (BugTrackerApi.Common.GitHubApiException exception)
            {
                // Unlike the Azure DevOps branch, the full exception object is passed to the
                // logger. The caller again receives the exception message.
                Logger.LogWarning(
                    exception,
                    "GitHub connection test failed.");
                return JsonError(exception.Message);
            }
            catch (BugTrackerApi.Common.GitLabApiException exception)
            {
                // The GitLab branch matches the GitHub one: the exception is logged and its
                // message is returned as the error text.
                Logger.LogWarning(
                    exception,
                    "GitLab connection test failed.");
                return JsonError(exception.Message);
            }
            catch (Exception exception)
            {
                // Only the exception type name is logged, and the caller gets a generic text. The
                // exception message could contain endpoint or credential details.
                Logger.LogWarning(
                    "Bug tracker connection test failed: {ExceptionType}.",
                    exception.GetType().Name);
                // Exceptions not caught by the three tracker-specific branches above reach this
                // branch, which returns a fixed text.
                return JsonError(BugTrackerConnectionText.Get("ConnectionFailed"));
            }
        }

        /// <summary>
        /// Both addresses must pass TryConnectionAddress, so a null or invalid stored address
        /// always makes this false and blocks reuse of stored secrets. AbsoluteUri lowercases
        /// scheme and host, so a stored host differing only in case still matches, while path case
        /// must match exactly.
        /// </summary>
        private static bool IsSameTrackerEndpoint(
            BugTrackerType previousType,
            string? previousAddress,
            BugTrackerType currentType,
            string currentAddress)
        {
            return previousType == currentType
                && TryConnectionAddress(previousAddress, out var previous)
                && TryConnectionAddress(currentAddress, out var current)
                && string.Equals(
                    previous.AbsoluteUri.TrimEnd('/'),
                    current.AbsoluteUri.TrimEnd('/'),
                    StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns null when the save request passes the checks, or else a message. It applies only
        /// when either the requested or the current type is GitLab, GitHub or Azure DevOps.
        /// </summary>
        private static string? ValidateTokenTrackerConfiguration(
            ProjectPropertyGridProvider provider,
            ProjectBugTrackerSettingsSaveRequest request)
        {
            // The request carries the type as an integer, so it is cast here. Save has already
            // checked with Enum.IsDefined that the value is defined.
            var requestedType = (BugTrackerType)request.BugtrackerType;
            if (requestedType is not (BugTrackerType.GitLab or BugTrackerType.AzureDevOps or BugTrackerType.GitHub) &&
                provider.BugtrackerType is not (BugTrackerType.GitLab or BugTrackerType.AzureDevOps or BugTrackerType.GitHub))
                return null;
            // Keeping the stored token while moving it to another type or endpoint is refused. The
            // user has to enter credentials again instead of sending the old token elsewhere.
            if (!request.ChangeBugTrackerSecurityToken
                && !string.IsNullOrWhiteSpace(provider.BugTrackerSecurityToken)
                && !IsSameTrackerEndpoint(
                    provider.BugtrackerType,
                    provider.BugTrackerWebServiceUrl,
                    requestedType,
                    request.BugTrackerWebServiceUrl))
            {
                return BugTrackerConnectionText.Get("ReplaceCredentials");
            }

            // When only the stored type is token-based, for example a switch from GitLab to Jira,
            // the token-move check above is the only rule applied and the final else returns null.
            string rawUrl = NormalizeString(request.BugTrackerWebServiceUrl);
            bool active = request.BugTrackerIsActive;
            if (requestedType == BugTrackerType.GitLab)
            {
                // The address is checked when the tracker is active or any address is given. An
                // inactive tracker may be saved with an empty address.
                if ((active || rawUrl.Length > 0) &&
                    !GitLabSettings.IsValidBaseUrl(rawUrl))
                    return BugTrackerConnectionText.Get("InvalidAddress");
                // An active GitLab tracker needs a positive project id. Zero or a negative id,
                // which Save would store as 0, is refused.
                if (active && request.BugTrackerProjectId <= 0)
                    return BugTrackerConnectionText.Get(
                        "GitLabProjectRequired");
            }
            else if (requestedType == BugTrackerType.GitHub)
            {
                if ((active || rawUrl.Length > 0) &&
                    !GitHubSettings.IsValidBaseUrl(rawUrl))
                    return BugTrackerConnectionText.Get("InvalidAddress");
                // GitHub repeats the GitLab rules: the address must pass the GitHub base-URL
                // check, and an active tracker needs a positive repository id.
                if (active && request.BugTrackerProjectId <= 0)
                    return BugTrackerConnectionText.Get(
                        "GitHubRepositoryRequired");
            }
            else if (requestedType == BugTrackerType.AzureDevOps)
            {
                // Azure DevOps checks the organization address instead of a base URL. Its project
                // scope is validated from the advanced settings, not from the numeric project id.
                if ((active || rawUrl.Length > 0) &&
                    !AzureDevOpsSettings.IsValidOrganizationUrl(rawUrl))
                    return BugTrackerConnectionText.Get("InvalidAddress");
                // The Azure project id comes from the advanced settings after cleanup. It must be
                // a non-empty GUID when active, or whenever one is given.
                string projectId = BugTrackerHelper.CleanupValue(
                    NormalizeAdvancedSettings(request.AdvancedSettings)
                        .GetValueOrDefault("AzureDevOps.ProjectId") ?? string.Empty);
                // Example: an inactive tracker with an empty project id passes; an active one with
                // an empty id, an all-zero GUID or a non-GUID text gets "InvalidProjectId".
                if ((active || !string.IsNullOrWhiteSpace(projectId)) &&
                    (!Guid.TryParse(projectId, out var azure) ||
                     azure == Guid.Empty))
                    return BugTrackerConnectionText.Get("InvalidProjectId");
            }
            else
                return null;

            // An active token-based tracker needs a token, either the new one from the request or
            // the one already stored.
            string? token = request.ChangeBugTrackerSecurityToken
                ? request.BugTrackerSecurityToken
                : provider.BugTrackerSecurityToken;
            // Without the change flag the stored token counts, so an active tracker can be saved
            // again without re-entering a token that is already stored.
            return active && string.IsNullOrWhiteSpace(token)
                ? BugTrackerConnectionText.Get("MissingCredentials")
                : null;
        }

        /// <summary>
        /// Both keys are compared ignoring case. Settings with these keys have their values cleaned
        /// for display and are left out of the names offered for new advanced settings.
        /// </summary>
        private static bool IsAzureDevOpsProjectSetting(string key)
        {
            return string.Equals(key, "AzureDevOps.ProjectId", StringComparison.OrdinalIgnoreCase)
                || string.Equals(key, "AzureDevOps.WorkItemType", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Accepts only absolute HTTPS URLs, or plain HTTP to a loopback host. User info, query and
        /// fragment are rejected. On failure, endpoint is null despite the non-null signature.
        /// </summary>
        private static bool TryConnectionAddress(string? value, out Uri endpoint)
        {
            // The input is trimmed first, and a null input fails parsing. IsLoopback accepts both
            // localhost names and loopback IP addresses, so plain HTTP is allowed only to the
            // local machine.
            if (Uri.TryCreate(value?.Trim(), UriKind.Absolute, out endpoint!) &&
                (endpoint.Scheme == Uri.UriSchemeHttps ||
                 endpoint.Scheme == Uri.UriSchemeHttp && endpoint.IsLoopback) &&
                endpoint.Host.Length > 0 && endpoint.UserInfo.Length == 0 &&
                endpoint.Query.Length == 0 && endpoint.Fragment.Length == 0)
            {
                return true;
            }
            // A URI that parsed but broke one of the rules is discarded here, so callers never
            // receive a rejected address through the out parameter.
            endpoint = null!;
            return false;
        }

        /// <summary>
        /// Holds no state of its own; every injected service is handed to the base controller.
        /// </summary>
        public ProjectBugTrackerSettingsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectBugTrackerSettingsController> logger,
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
        /// Returns the first validation error, or null. Each of the built-in field types up to
        /// Description may appear only once. Custom types need a symbolic name, and choice types
        /// need at least one list value.
        /// </summary>
        private static string? ValidateBugEnteringFields(IEnumerable<ProjectBugEnteringFieldSaveViewModel>? fields)
        {
            // Tracks the built-in field types already seen, so a second field with the same
            // built-in type fails the duplicate check.
            var defaultFieldNames = new HashSet<FieldType>();
            string invalidTemplateMessage = WebUiRes.UiBugTrackerBugEnteringFieldsAreInvalid_Manual;
            // A null field list counts as empty and passes validation.
            foreach (var field in fields ?? Array.Empty<ProjectBugEnteringFieldSaveViewModel>())
            {
                string name = NormalizeString(field.Name);
                if (name.Length == 0)
                    return invalidTemplateMessage;
                // The integer is checked against the enum before the cast below, so out-of-range
                // values never reach the ordering comparisons.
                if (!Enum.IsDefined(typeof(FieldType), field.FieldType))
                    return invalidTemplateMessage;
                var fieldType = (FieldType)field.FieldType;
                // Relies on the FieldType ordering. The built-in types sit at or below
                // Description, and everything above it is custom.
                if (fieldType <= FieldType.Description && !defaultFieldNames.Add(fieldType))
                    return invalidTemplateMessage;
                if (RequiresBugEnteringFieldSymbolicName(fieldType) &&
                    NormalizeString(field.SymbolicName).Length == 0)
                    return invalidTemplateMessage;
                // Heights of zero or less are refused here, although the display and apply paths
                // also clamp the height to at least 1.
                if (field.HeightInLines < 1)
                    return invalidTemplateMessage;
                // Example: a ChoiceMultipleValues field whose list text is "\r\n  " splits to no
                // entries and is refused. A list with one non-blank line passes.
                if (fieldType is FieldType.ChoiceMultipleValues or FieldType.ChoiceUserDefinedString &&
                    SplitListValues(field.ListValuesText).Length == 0)
                    return invalidTemplateMessage;
            }
            return null;
        }

        /// <summary>
        /// Uses the same ordering rule as the duplicate check: every type above Description is
        /// custom and needs a symbolic name.
        /// </summary>
        private static bool RequiresBugEnteringFieldSymbolicName(FieldType fieldType)
        {
            return fieldType > FieldType.Description;
        }

        /// <summary>
        /// Normalizes CRLF and CR to LF, then trims and drops empty lines. "a\r\n\r\n b " gives
        /// ["a", "b"].
        /// </summary>
        private static string[] SplitListValues(string? raw)
        {
            return (raw ?? string.Empty)
                .Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n')
                .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Where(x => x.Length > 0)
                .ToArray();
        }

        /// <summary>
        /// Maps a property type to one of the three value-type names sent to the page. Nullable
        /// bool and int map like their plain forms, and every other type, enums included, is
        /// "String".
        /// </summary>
        private static string GetCustomSettingValueType(Type propertyType)
        {
            if (propertyType == typeof(bool) || propertyType == typeof(bool?)) return "Boolean";
            if (propertyType == typeof(int) || propertyType == typeof(int?)) return "Integer";
            return "String";
        }

        /// <summary>
        /// Booleans are written as lowercase "true" or "false" so that bool.TryParse in
        /// ConvertCustomSettingValue reads them back.
        /// </summary>
        private static string ConvertCustomSettingValueToString(object? value, Type propertyType)
        {
            // A null value becomes an empty string. Other types are formatted with the invariant
            // culture, so a double 1.5 is written as "1.5" whatever the UI culture is.
            if (value == null) return string.Empty;
            if (propertyType == typeof(bool) || propertyType == typeof(bool?))
                return Convert.ToBoolean(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture).ToLowerInvariant();
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        /// <summary>
        /// Reverses ConvertCustomSettingValueToString for the page's string input. For bool? and
        /// int? the result is never null, because failed parsing falls back to false or 0.
        /// </summary>
        private static object? ConvertCustomSettingValue(string value, Type propertyType)
        {
            if (propertyType == typeof(string)) return value;
            // Unparseable input becomes false for booleans and 0 for integers, and no error is
            // raised.
            if (propertyType == typeof(bool) || propertyType == typeof(bool?)) return bool.TryParse(value, out var result) && result;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -5 "
            // gives -5 and "abc" gives 0.
            if (propertyType == typeof(int) || propertyType == typeof(int?))
                return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : 0;
            // Other types go through their TypeDescriptor converter with invariant parsing, or
            // Convert.ChangeType when no string conversion exists. Failures in either path are not
            // caught here.
            var converter = TypeDescriptor.GetConverter(propertyType);
            return converter.CanConvertFrom(typeof(string))
                ? converter.ConvertFromInvariantString(value)
                : Convert.ChangeType(value, propertyType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The direct cast throws if the module returns a provider of another type. The module is
        /// asked again on every call.
        /// </summary>
        private static ProjectPropertyGridProvider GetProvider(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            return (ProjectPropertyGridProvider)project.Context.Host.BugTrackerModule.GetPropertyGridProvider(project);
        }

        /// <summary>
        /// Null becomes an empty string, so callers can test Length without their own null checks.
        /// </summary>
        private static string NormalizeString(string? value)
        {
            return (value ?? string.Empty).Trim();
        }

        /// <summary>
        /// Sent with HTTP 200; the page tells errors apart only by IsSuccess being false.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new { IsSuccess = false, Message = message });
        }

        /// <summary>
        /// Returns status 403 together with the same JSON shape as other errors, so the page can
        /// still show the message.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(403, new
            {
                IsSuccess = false,
                Message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
            });
        }

        /// <summary>
        /// The page opens for anyone allowed to view it; the edit right is only recorded in the
        /// model's CanManageProjectSettings, so the view can render read-only.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = ProjectExtensions.GetCurrentProject(this);
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectBugTrackerSettings(project, user))
                {
                    // A page request without view rights gets a bare 403 with no body, unlike the
                    // JSON actions.
                    return StatusCode((int)System.Net.HttpStatusCode.Forbidden);
                }

                return View("~/Areas/Project/Views/ProjectBugTrackerSettings/Index.cshtml", CreateModel(project, user));
            });
        }

        /// <summary>
        /// Uses the same checks as Index but answers in JSON, reusing CreateModel so the page can
        /// replace its state without a reload.
        /// </summary>
        [HttpGet("refresh")]
        [Produces("application/json")]
        public IActionResult Refresh()
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = ProjectExtensions.GetCurrentProject(this);
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectBugTrackerSettings(project, user))
                {
                    return JsonForbidden();
                }

                return Json(new
                {
                    IsSuccess = true,
                    Message = WebUiRes.UiBugTrackerSettingsRefreshed_Manual,
                    Settings = CreateModel(project, user)
                });
            });
        }

        internal static bool CanViewProjectBugTrackerSettings(User? user)
        {
            // False for a null user; otherwise the ProjectManager and ProjectMember roles are
            // passed to the user's HasRole check.
            return user != null && user.HasRole(UserRole.ProjectManager, UserRole.ProjectMember);
        }

        internal static bool CanViewProjectBugTrackerSettings(Runtime.Code.BusinessLogic.Projects.Project project, User? user)
        {
            // Adds the project check to the role check. The project-less overload is used where
            // the project was already checked separately.
            return CanViewProjectBugTrackerSettings(user) && CanConfigureProjectBugTrackerSettings(project);
        }

        internal static bool CanManageProjectBugTrackerSettings(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            // A new ProjectUserActionsController is built for each check and asked whether this
            // user may edit project settings.
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// Only checks that the project is not null, so for a non-null project this is always true.
        /// </summary>
        internal static bool CanConfigureProjectBugTrackerSettings(Runtime.Code.BusinessLogic.Projects.Project project)
        {
            return project != null;
        }

        /// <summary>
        /// Secrets never go into the model; only HasBugTrackerPassword and
        /// HasBugTrackerSecurityToken record whether a non-empty value is stored. Null addresses
        /// and the user name become empty strings for the view.
        /// </summary>
        private static ProjectBugTrackerSettingsIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            var provider = GetProvider(project);
            return new ProjectBugTrackerSettingsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectBugTrackerSettings(project, user),
                BugTrackerIsActive = provider.BugTrackerIsActive,
                BugtrackerType = (int)provider.BugtrackerType,
                UseUserLoginNameAsAuthorName = provider.UseUserLoginNameAsAuthorName,
                UseUserLoginNameAsUserName = provider.UseUserLoginNameAsUserName,
                AllowMultipleBugsPerTestCase = provider.AllowMultipleBugsPerTestCase,
                UseTitleFromTestCase = provider.UseTitleFromTestCase,
                UseDescriptionFromTestCase = provider.UseDescriptionFromTestCase,
                DescriptionTemplate = ResultIssueTemplate.Read(project),
                TestResultTrackerNotesEnabled =
                    RetestTrackerNoteDestination.IsEnabled(project, provider),
                TrackerResolvedStatuses = project.Settings.TrackerResolvedStatuses,
                BugTrackerUseFormToEnterBug = provider.BugTrackerUseFormToEnterBug,
                BugTrackerUploadAttachmentsWithoutBugEnterForm = provider.BugTrackerUploadAttachmentsWithoutBugEnterForm,
                EnableImportTestRunCommentsFromBugTracker = provider.EnableImportTestRunCommentsFromBugTracker,
                EnableTestCaseImportFromBugTracker = provider.EnableTestCaseImportFromBugTracker,
                BugTrackerSummaryText = CreateBugTrackerSummaryText(provider),
                BugTrackerRootUrl = provider.BugTrackerRootUrl ?? string.Empty,
                BugTrackerWebServiceUrl = provider.BugTrackerWebServiceUrl ?? string.Empty,
                BugTrackerRawTicketUrl = provider.BugTrackerRawTicketUrl ?? string.Empty,
                BugTrackerRawProjectUrl = provider.BugTrackerRawProjectUrl ?? string.Empty,
                BugTrackerProjectId = provider.BugTrackerProjectID.ProjectID,
                BugTrackerUserName = provider.BugTrackerUserName ?? string.Empty,
                HasBugTrackerPassword = !string.IsNullOrEmpty(provider.BugTrackerPassword),
                HasBugTrackerSecurityToken = !string.IsNullOrEmpty(provider.BugTrackerSecurityToken),
                BugTrackerTypeOptions = CreateBugTrackerTypeOptions(),
                AdvancedSettings = CreateAdvancedSettings(provider),
                SupportedAdvancedSettingNames = CreateSupportedAdvancedSettingNames(provider),
                AdvancedSettingsHelpText = CreateAdvancedSettingsHelpText(provider),
                BugEnteringFields = CreateBugEnteringFields(provider),
                FieldTypeOptions = CreateFieldTypeOptions(),
                CustomSettings = CreateCustomSettings(provider)
            };
        }

        private static List<ProjectBugTrackerTypeOptionViewModel> CreateBugTrackerTypeOptions()
        {
            // Each tracker once (the enum's aliases share its values); the trackers without a connector have no description.
            return Enum.GetValues<BugTrackerType>().Distinct()
                .Select(type => new ProjectBugTrackerTypeOptionViewModel
                {
                    Id = (int)type,
                    Text = type.GetEnumDescription(useCache: true)
                })
                .Where(option => !string.IsNullOrEmpty(option.Text))
                .OrderBy(option => option.Text, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Unlike the tracker type list, values without a description are not filtered out, so
        /// every distinct FieldType becomes an option.
        /// </summary>
        private static List<ProjectBugTrackerFieldTypeOptionViewModel> CreateFieldTypeOptions()
        {
            return Enum.GetValues<FieldType>().Distinct()
                .Select(type => new ProjectBugTrackerFieldTypeOptionViewModel
                {
                    Id = (int)type,
                    Text = type.GetEnumDescription(useCache: true)
                })
                .OrderBy(option => option.Text, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Example: an active non-Azure tracker with project id 12 gives three lines (the active
        /// hint, the type line and "…: 12"). An Azure tracker without an Azure project id gives
        /// only two lines, and an inactive tracker gives just the disabled hint.
        /// </summary>
        private static string CreateBugTrackerSummaryText(ProjectPropertyGridProvider provider)
        {
            var lines = new List<string>
            {
                provider.BugTrackerIsActive
                    ? WebUiRes.UiProjectBugTrackerIsActiveHint_Manual
                    : WebUiRes.UiProjectBugTrackerIsDisabledHint_Manual
            };

            if (provider.BugTrackerIsActive)
            {
                lines.Add($"{Runtime.Properties.Resources.SR_BugtrackerType_DisplayName}: {provider.BugtrackerType.GetEnumDescription(useCache: true)}");
                if (provider.BugtrackerType == BugTrackerType.AzureDevOps &&
                    provider.AzureDevOpsProjectId is { } azureProjectId)
                {
                    // The D format writes the GUID as 32 hex digits grouped by hyphens, without
                    // braces.
                    lines.Add($"{BugTrackerConnectionText.Get("AzureProjectId")}: {azureProjectId:D}");
                }
                else if (provider.BugtrackerType != BugTrackerType.AzureDevOps && provider.BugTrackerProjectID.ProjectID > 0)
                {
                    lines.Add($"{WebUiRes.UiBugTrackerProjectId_57881746}: {provider.BugTrackerProjectID.ProjectID}");
                }
            }

            return string.Join(Environment.NewLine, lines);
        }

        private static List<ProjectBugTrackerAdvancedSettingViewModel> CreateAdvancedSettings(
            ProjectPropertyGridProvider provider)
        {
            // If reading the stored advanced settings throws, the provider's lookup is used as a
            // fallback.
            try
            {
                return ToAdvancedSettingViewModels(
                    provider.BugTrackerAdvancedSettings.AdvancedSettings);
            }
            catch
            {
                return ToAdvancedSettingViewModels(provider.LookupBugTrackerAdvancedSettings());
            }
        }

        /// <summary>
        /// If the stored settings throw while listing names, an empty list is returned and the page
        /// offers no names.
        /// </summary>
        private static List<string> CreateSupportedAdvancedSettingNames(ProjectPropertyGridProvider provider)
        {
            try
            {
                // Azure project id and work item type are left out of the offered names, which are
                // de-duplicated without regard to case.
                return (provider.BugTrackerAdvancedSettings.SupportedAdvancedSettingNames ?? Array.Empty<string>())
                    .Where(x => !string.IsNullOrWhiteSpace(x) && !IsAzureDevOpsProjectSetting(x))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
            }
            catch
            {
                return new List<string>();
            }
        }

        private static string CreateAdvancedSettingsHelpText(ProjectPropertyGridProvider provider)
        {
            try
            {
                // A null text or any exception while reading the tracker information gives an
                // empty help text.
                return provider.BugTrackerInformation.Text ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private static List<ProjectBugEnteringFieldViewModel> CreateBugEnteringFields(ProjectPropertyGridProvider provider)
        {
            try
            {
                // Sorted by the field info objects' own default comparison. Heights below 1 are
                // shown as 1, and list values are joined with newlines, which SplitListValues
                // splits again on save.
                return provider.BugEnteringFieldInfos
                    .OrderBy(x => x)
                    .Select(field => new ProjectBugEnteringFieldViewModel
                    {
                        Name = field.Name ?? string.Empty,
                        SymbolicName = field.SymbolicName ?? string.Empty,
                        FieldType = (int)field.FieldType,
                        FieldTypeName = field.FieldTypeName ?? string.Empty,
                        HeightInLines = Math.Max(1, field.HeightInLines),
                        IsVisible = field.IsVisible,
                        IsReadOnly = field.IsReadOnly,
                        InputRequired = field.InputRequired,
                        DefaultValue = field.DefaultValue ?? string.Empty,
                        ListValuesText = string.Join(Environment.NewLine, field.ListValues ?? Array.Empty<string>())
                    })
                    .ToList();
            }
            catch
            {
                return new List<ProjectBugEnteringFieldViewModel>();
            }
        }

        private static List<ProjectBugTrackerCustomSettingViewModel> CreateCustomSettings(ProjectPropertyGridProvider provider)
        {
            try
            {
                // Custom settings come from the capabilities' property-grid object. Without one,
                // or on any exception below, the page gets an empty list.
                var capabilities = provider.BugTrackerApi.GetCapabilities(new CapabilitiesInformation());
                var customProvider = capabilities.CustomSettingsPropertyGridProvider;
                if (customProvider == null) return new List<ProjectBugTrackerCustomSettingViewModel>();
                // Only browsable properties are listed, sorted by category and then display name.
                // Name holds the property name, which is the key ApplyCustomSettings matches on
                // save.
                return TypeDescriptor.GetProperties(customProvider)
                    .Cast<PropertyDescriptor>()
                    .Where(property => property.IsBrowsable)
                    .Select(property => new ProjectBugTrackerCustomSettingViewModel
                    {
                        Name = property.Name,
                        DisplayName = string.IsNullOrWhiteSpace(property.DisplayName) ? property.Name : property.DisplayName,
                        Description = property.Description ?? string.Empty,
                        Category = property.Category ?? string.Empty,
                        ValueType = GetCustomSettingValueType(property.PropertyType),
                        Value = ConvertCustomSettingValueToString(property.GetValue(customProvider), property.PropertyType),
                        IsReadOnly = property.IsReadOnly
                    })
                    .OrderBy(setting => setting.Category, StringComparer.CurrentCultureIgnoreCase)
                    .ThenBy(setting => setting.DisplayName, StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
            }
            catch
            {
                return new List<ProjectBugTrackerCustomSettingViewModel>();
            }
        }

        /// <summary>
        /// Uses the configured provider's API and its stored credentials, but the advanced settings
        /// from the request; a null request sends an empty settings map.
        /// </summary>
        [HttpPost("projects")]
        [Produces("application/json")]
        public IActionResult LoadProjects([FromBody] ProjectBugTrackerProjectsRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = ProjectExtensions.GetCurrentProject(this);
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (user == null)
                {
                    return UserNotFound();
                }

                // The same permission gate as the advanced-setting list values: a role, the edit
                // right, and a caller who is not the shared demo visitor.
                if (!CanViewProjectBugTrackerSettings(user)
                    || !CanManageProjectBugTrackerSettings(project, user)
                    || PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext).GetAwaiter().GetResult())
                {
                    return Json(CreateProjectsError(WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C));
                }

                if (!CanConfigureProjectBugTrackerSettings(project))
                {
                    return Json(CreateProjectsError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual));
                }

                var provider = GetProvider(project);
                if (!provider.IsUsable)
                {
                    return Json(CreateProjectsError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
                }

                try
                {
                    var result = provider.BugTrackerApi.GetProjects(new ProjectsInformation
                    {
                        AdvancedSettings = NormalizeAdvancedSettings(request?.AdvancedSettings)
                    });
                    // Only remote projects with a positive integer id are listed, because the
                    // saved project id must be greater than 0.
                    var projects = result.Infos?
                        .Where(x => x.ValueAsInt > 0)
                        .Select(x => new ProjectBugTrackerProjectViewModel
                        {
                            ProjectId = x.ValueAsInt,
                            ProjectName = BugTrackerHelper.CombineAdvancedSettingValue(
                                x.Name ?? string.Empty,
                                x.Value ?? x.ValueAsInt.ToString(CultureInfo.InvariantCulture))
                        })
                        .OrderBy(x => x.ProjectName, StringComparer.CurrentCultureIgnoreCase)
                        .ToList()
                        ?? new List<ProjectBugTrackerProjectViewModel>();

                    return Json(new ProjectBugTrackerProjectsResponse
                    {
                        IsSuccess = true,
                        Projects = projects
                    });
                }
                catch (Exception exception)
                {
                    // Unlike TestConnection's generic branch, the exception message is returned to
                    // the page as it is.
                    return Json(CreateProjectsError(exception.Message));
                }
            });
        }

        private static ProjectBugTrackerProjectsResponse CreateProjectsError(string message)
        {
            return new ProjectBugTrackerProjectsResponse
            {
                IsSuccess = false,
                Message = message
            };
        }

        /// <summary>
        /// Takes no body; statuses are always loaded for the stored type, project id and advanced
        /// settings, not for values in the form.
        /// </summary>
        [HttpPost("result-statuses")]
        [ValidateAntiForgeryToken]
        [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
        public async Task<IActionResult> LoadResultStatuses()
        {
            var project = ProjectExtensions.GetCurrentProject(this);
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(
                ProjectExtensions.GetCurrentUserId(this));
            // A null user is answered with 403, not "user not found", and the shared demo visitor
            // is refused as in TestConnection.
            if (user == null || !CanViewProjectBugTrackerSettings(project, user) ||
                !CanManageProjectBugTrackerSettings(project, user) ||
                await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
            {
                return JsonForbidden();
            }

            var provider = GetProvider(project);
            if (!provider.IsUsable)
                return JsonError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo));
            // GitLab issue states are fixed, so no remote lookup is made.
            if (provider.BugtrackerType == BugTrackerType.GitLab)
            {
                return Json(new { IsSuccess = true, Statuses =
                    new[] { "opened", "closed" } });
            }
            // Only these four types name a status field to query. Any other type, GitHub included,
            // gets "ResultStatusesUnsupported" without a remote call.
            string? settingKey = provider.BugtrackerType switch
            {
                BugTrackerType.Jira => "Jira-Status",
                BugTrackerType.AzureDevOps => "System.State",
                BugTrackerType.Redmine => "Redmine-Status",
                BugTrackerType.Mantis => "Mantis-Status",
                _ => null
            };
            if (settingKey is null)
                return JsonError(BugTrackerConnectionText.Get(
                    "ResultStatusesUnsupported"));
            try
            {
                // The stored scope is queried, which matches Save refusing statuses sent together
                // with a scope change. A null stored settings map is replaced by an empty one.
                var result = provider.BugTrackerApi.GetListValues(
                    new FieldListValuesInformation
                    {
                        ProjectID = provider.BugTrackerProjectID.ProjectID,
                        SettingKey = settingKey,
                        AdvancedSettings = provider.BugTrackerAdvancedSettings.AdvancedSettings
                            ?? new Dictionary<string, string>()
                    });
                // Names are trimmed and invalid ones dropped, then names that differ only in case
                // are merged and the rest sorted.
                string[] statuses = (result?.Values ?? Array.Empty<
                    BugTrackerApi.Common.Objects.DorbevanListItem>())
                    .Select(value => value.Name?.Trim())
                    .OfType<string>()
                    .Where(IsValidResultStatus)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(value => value, StringComparer.CurrentCultureIgnoreCase)
                    .ToArray();
                // An empty list after filtering is an error, so the page never offers an empty
                // choice of resolved statuses.
                return statuses.Length == 0
                    ? JsonError(BugTrackerConnectionText.Get("ResultStatusesEmpty"))
                    : Json(new { IsSuccess = true, Statuses = statuses });
            }
            catch (Exception exception)
            {
                // The exception is logged with the tracker type, and the caller gets only a fixed
                // text.
                Logger.LogWarning(exception,
                    "Could not load configured bug tracker statuses for {BugTrackerType}.",
                    provider.BugtrackerType);
                return JsonError(BugTrackerConnectionText.Get("ResultStatusesFailed"));
            }
        }

        /// <summary>
        /// Stored values are read through GetAdvancedSettingValue with a null default for the
        /// project id and "Bug" for the work item type; requested values are cleaned with
        /// CleanupValue. Comparison ignores case, so "Bug" and "bug" count as unchanged.
        /// </summary>
        private static bool AzureStatusScopeChanged(
            Dictionary<string, string> previous,
            Dictionary<string, string> requested)
        {
            return !string.Equals(
                    BugTrackerHelper.GetAdvancedSettingValue(previous, "AzureDevOps.ProjectId", null),
                    BugTrackerHelper.CleanupValue(requested.GetValueOrDefault("AzureDevOps.ProjectId") ?? string.Empty),
                    StringComparison.OrdinalIgnoreCase) ||
                !string.Equals(
                    BugTrackerHelper.GetAdvancedSettingValue(previous, "AzureDevOps.WorkItemType", "Bug"),
                    BugTrackerHelper.CleanupValue(requested.GetValueOrDefault("AzureDevOps.WorkItemType") ?? "Bug"),
                    StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// At most 64 statuses, each non-blank, at most 128 characters and free of control
        /// characters.
        /// </summary>
        private static bool AreValidResultStatuses(string[] statuses)
        {
            return statuses.Length <= 64 &&
                statuses.All(IsValidResultStatus);
        }

        /// <summary>
        /// Used both to filter loaded status names and to check lists being saved. Example: a
        /// 129-character name or "Done\t" is invalid.
        /// </summary>
        private static bool IsValidResultStatus(string status)
        {
            return !string.IsNullOrWhiteSpace(status) &&
                status.Length <= 128 &&
                !status.Any(char.IsControl);
        }

        /// <summary>
        /// Needs an anti-forgery token. Permission failures return 403, and every other refusal is
        /// a 200 JSON error; no settings change until all checks below have passed.
        /// </summary>
        [HttpPost("save")]
        [ValidateAntiForgeryToken]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectBugTrackerSettingsSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = ProjectExtensions.GetCurrentProject(this);
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectBugTrackerSettings(user) || !CanManageProjectBugTrackerSettings(project, user))
                {
                    return JsonForbidden();
                }

                if (request == null)
                {
                    return JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
                }

                // This request type carries the tracker type as an integer, so the non-generic
                // IsDefined is used.
                if (!Enum.IsDefined(typeof(BugTrackerType), request.BugtrackerType))
                {
                    return JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
                }

                if (!CanConfigureProjectBugTrackerSettings(project))
                {
                    return JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
                }

                // A null template or status list means "leave unchanged". Only non-null values are
                // validated and stored.
                string? template = request.DescriptionTemplate;
                if (template != null && !ResultIssueTemplate.IsValid(template))
                    return JsonError(ResultIssueTemplateText.Get(
                        "InvalidTemplate"));
                string[]? statuses = request.TrackerResolvedStatuses;
                if (statuses != null && !AreValidResultStatuses(statuses))
                    return JsonError(BugTrackerConnectionText.Get(
                        "ResultStatusesInvalid"));
                // Turning notes on is refused for a requested type whose destination does not
                // support notes. A null or false flag skips this check.
                if (request.TestResultTrackerNotesEnabled == true &&
                    !RetestTrackerNoteDestination.SupportsNotes(
                        (BugTrackerType)request.BugtrackerType))
                {
                    return JsonError(BugTrackerConnectionText.Get(
                        "ResultNotesUnavailable"));
                }

                // This one provider instance is checked against the old values first, then mutated
                // in place and stored.
                var provider = GetProvider(project);
                var requestedType = (BugTrackerType)request.BugtrackerType;
                // Both GitHub flags and the two change flags below are taken from the provider
                // before any assignment, so they describe the old state.
                bool gitHubSelected = requestedType == BugTrackerType.GitHub;
                bool previousGitHub = provider.BugtrackerType == BugTrackerType.GitHub;
                // Unlike scopeChanged, this ignores the project id and is used only for clearing
                // the password. Example: changing only the project id from 5 to 7 changes the
                // scope but keeps the stored password.
                bool endpointChanged = provider.BugtrackerType != requestedType ||
                    !string.Equals(
                        NormalizeString(provider.BugTrackerWebServiceUrl).TrimEnd('/'),
                        NormalizeString(request.BugTrackerWebServiceUrl).TrimEnd('/'),
                        StringComparison.Ordinal);
                // A change of tracker type, remote project id or service address (compared
                // trimmed, without a trailing slash) counts as a new scope. Statuses and GitHub
                // note targets recorded for the old scope are then discarded further down.
                bool scopeChanged = provider.BugtrackerType != requestedType ||
                    provider.BugTrackerProjectID.ProjectID !=
                        request.BugTrackerProjectId ||
                    !string.Equals(
                        NormalizeString(provider.BugTrackerWebServiceUrl).TrimEnd('/'),
                        NormalizeString(request.BugTrackerWebServiceUrl).TrimEnd('/'),
                        StringComparison.Ordinal);
                // For Azure DevOps the numeric project id stays 0, so the scope is the Azure
                // project id and work item type held in the advanced settings. A missing work item
                // type counts as "Bug" on both sides.
                if (request.BugtrackerType == (int)BugTrackerType.AzureDevOps &&
                    !scopeChanged)
                {
                    scopeChanged = AzureStatusScopeChanged(
                        provider.BugTrackerAdvancedSettings.AdvancedSettings,
                        NormalizeAdvancedSettings(request.AdvancedSettings));
                }
                // Statuses sent together with a scope change would have been loaded for the old
                // scope. The request is refused, so the new scope is saved first and its statuses
                // are loaded afterwards.
                if (scopeChanged && request.TrackerResolvedStatuses?.Length > 0)
                    return JsonError(BugTrackerConnectionText.Get(
                        "ResultStatusesSaveFirst"));

                // The GitHub notes target is derived from the stored repository. It can only be
                // enabled once an active GitHub scope is already saved and yields a non-empty
                // target.
                if (gitHubSelected &&
                    request.TestResultTrackerNotesEnabled == true &&
                    (scopeChanged || !request.BugTrackerIsActive ||
                     RetestTrackerNoteDestination.GitHubTarget(
                         project, provider).Length == 0))
                {
                    return JsonError(BugTrackerConnectionText.Get(
                        "ResultNotesSaveFirst"));
                }

                // Runs against the old provider values, so a stored token is compared with the
                // stored type and address.
                string? trackerValidation = ValidateTokenTrackerConfiguration(provider, request);
                if (trackerValidation != null)
                {
                    return JsonError(trackerValidation);
                }

                // Field validation runs last, so a tracker configuration error is reported before
                // any field error.
                string? validationMessage = ValidateBugEnteringFields(request.BugEnteringFields);
                if (!string.IsNullOrEmpty(validationMessage))
                {
                    return JsonError(validationMessage);
                }

                // From here on nothing is validated. ApplyCustomSettings can still throw for names
                // differing only in case, in which case Store below is not reached.
                provider.BugTrackerIsActive = request.BugTrackerIsActive;
                provider.BugtrackerType = (BugTrackerType)request.BugtrackerType;
                provider.UseUserLoginNameAsAuthorName = request.UseUserLoginNameAsAuthorName;
                provider.UseUserLoginNameAsUserName = request.UseUserLoginNameAsUserName;
                provider.AllowMultipleBugsPerTestCase = request.AllowMultipleBugsPerTestCase;
                provider.UseTitleFromTestCase = request.UseTitleFromTestCase;
                provider.UseDescriptionFromTestCase = request.UseDescriptionFromTestCase;
                provider.BugTrackerUseFormToEnterBug = request.BugTrackerUseFormToEnterBug;
                provider.BugTrackerUploadAttachmentsWithoutBugEnterForm = request.BugTrackerUploadAttachmentsWithoutBugEnterForm;
                provider.EnableImportTestRunCommentsFromBugTracker = request.EnableImportTestRunCommentsFromBugTracker;
                provider.EnableTestCaseImportFromBugTracker = request.EnableTestCaseImportFromBugTracker;
                provider.BugTrackerRootUrl = NormalizeString(request.BugTrackerRootUrl);
                provider.BugTrackerWebServiceUrl = NormalizeString(request.BugTrackerWebServiceUrl);
                provider.BugTrackerRawTicketUrl = NormalizeString(request.BugTrackerRawTicketUrl);
                provider.BugTrackerRawProjectUrl = NormalizeString(request.BugTrackerRawProjectUrl);
                // Negative project ids are stored as 0, meaning none.
                provider.BugTrackerProjectID = new ProjectIDInformation { ProjectID = Math.Max(0, request.BugTrackerProjectId) };
                provider.BugTrackerUserName = NormalizeString(request.BugTrackerUserName);
                // Secrets are replaced on an explicit change flag. A null value with the flag
                // set clears the secret to an empty string. Without the flag, a stored password is
                // cleared when the tracker type or service address changes.
                if (request.ChangeBugTrackerPassword)
                {
                    provider.BugTrackerPassword = request.BugTrackerPassword ?? string.Empty;
                }
                else if (endpointChanged)
                {
                    provider.BugTrackerPassword = string.Empty;
                }
                // The token is not cleared when the endpoint changes. For the token-based types,
                // ValidateTokenTrackerConfiguration has already refused keeping a stored token
                // across endpoints.
                if (request.ChangeBugTrackerSecurityToken)
                {
                    provider.BugTrackerSecurityToken = request.BugTrackerSecurityToken ?? string.Empty;
                }
                // The whole advanced-settings map is replaced by the request's normalized one, so
                // entries missing from the request are removed.
                ApplyAdvancedSettings(provider, request.AdvancedSettings);
                // Rebuilds the field collection from the validated request fields.
                ApplyBugEnteringFields(provider, request.BugEnteringFields);
                // Custom settings are written straight onto the tracker's custom-settings object.
                ApplyCustomSettings(provider, request.CustomSettings);
                // Stored before the settings below are written, and persisted together with them
                // by Store.
                if (request.DescriptionTemplate != null)
                    ResultIssueTemplate.Set(project, request.DescriptionTemplate);
                // Any scope change, deactivation or non-GitHub tracker clears the stored GitHub
                // target. The branch below can set it again only for GitHub.
                if (scopeChanged || !provider.BugTrackerIsActive ||
                    !gitHubSelected)
                {
                    // Discard the replaced tracker's repository owner/name.
                    project.Settings.GitHubRetestNotesTarget = string.Empty;
                }
                // For GitHub the generic notes flag is always false, and the target string alone
                // carries the enabled state. If the request leaves the flag null, the target
                // cleared above stays empty.
                if (gitHubSelected)
                {
                    project.Settings.TestResultTrackerNotesEnabled = false;
                    if (request.TestResultTrackerNotesEnabled.HasValue)
                        project.Settings.GitHubRetestNotesTarget =
                            request.TestResultTrackerNotesEnabled.Value
                                ? RetestTrackerNoteDestination.GitHubTarget(
                                    project, provider)
                                : string.Empty;
                }
                else if (previousGitHub && scopeChanged)
                {
                    // Leaving GitHub always changes the type and so always counts as a scope
                    // change; the generic flag is then forced off whatever the request says.
                    project.Settings.TestResultTrackerNotesEnabled = false;
                }
                else if (request.TestResultTrackerNotesEnabled.HasValue)
                {
                    // For other trackers, a null flag keeps the stored value and only an explicit
                    // true or false is written.
                    project.Settings.TestResultTrackerNotesEnabled =
                        request.TestResultTrackerNotesEnabled.Value;
                }
                // This runs after scopeChanged has been decided on the old provider values.
                // Reordering it after the provider assignments would compare the new values with
                // themselves and never detect a change.
                if (scopeChanged)
                {
                    // The old lifecycle names are meaningless for a different
                    // provider, Azure project, or GitLab project.
                    project.Settings.TrackerResolvedStatuses = Array.Empty<
                        string>();
                }
                else if (request.TrackerResolvedStatuses != null)
                    project.Settings.TrackerResolvedStatuses =
                        request.TrackerResolvedStatuses;
                // Everything above changes settings only in memory, and the project is stored once
                // here. Any early return before this point leaves the stored settings untouched.
                project.Settings.Store();

                // The reply's model is rebuilt through CreateModel, so the page gets the stored
                // state, including HasBugTrackerPassword after a clear.
                return Json(new
                {
                    IsSuccess = true,
                    Message = WebUiRes.UiBugTrackerSettingsSaved_50138422,
                    Settings = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// The info object is read from the provider, its dictionary replaced, and the object
        /// assigned back through the provider's setter.
        /// </summary>
        private static void ApplyAdvancedSettings(
            ProjectPropertyGridProvider provider,
            IEnumerable<ProjectBugTrackerAdvancedSettingViewModel>? advancedSettings)
        {
            var info = provider.BugTrackerAdvancedSettings;
            info.AdvancedSettings = NormalizeAdvancedSettings(advancedSettings);
            provider.BugTrackerAdvancedSettings = info;
        }

        private static void ApplyBugEnteringFields(
            ProjectPropertyGridProvider provider,
            IEnumerable<ProjectBugEnteringFieldSaveViewModel>? fields)
        {
            // The collection is rebuilt in request order. Fields with blank names are skipped, and
            // no position gap is left for them.
            var collection = provider.BugEnteringFieldInfos;
            // The provider's existing collection is emptied and refilled, then assigned back
            // below.
            collection.Clear();
            int orderPosition = 0;
            foreach (var field in fields ?? Array.Empty<ProjectBugEnteringFieldSaveViewModel>())
            {
                string name = NormalizeString(field.Name);
                if (name.Length == 0) continue;
                // Symbolic name and default value are trimmed and the list text is split into
                // lines. The type cast is safe because validation checked it with Enum.IsDefined.
                var info = new ConfigureBugEnteringFieldInfo(false)
                {
                    Name = name,
                    SymbolicName = NormalizeString(field.SymbolicName),
                    FieldType = (FieldType)field.FieldType,
                    HeightInLines = Math.Max(1, field.HeightInLines),
                    IsVisible = field.IsVisible,
                    IsReadOnly = field.IsReadOnly,
                    InputRequired = field.InputRequired,
                    DefaultValue = NormalizeString(field.DefaultValue),
                    ListValues = SplitListValues(field.ListValuesText)
                };
                ((IOrderPosition)info).OrderPosition = orderPosition++;
                // Positions are set through IOrderPosition and count up from 0 over the fields
                // actually added.
                collection.Add(info);
            }
            provider.BugEnteringFieldInfos = collection;
        }

        private static void ApplyCustomSettings(
            ProjectPropertyGridProvider provider,
            IEnumerable<ProjectBugTrackerCustomSettingSaveViewModel>? customSettings)
        {
            // Names are trimmed and matched without regard to case. Two entries that differ only
            // in case make ToDictionary throw.
            var values = (customSettings ?? Array.Empty<ProjectBugTrackerCustomSettingSaveViewModel>())
                .Where(x => !string.IsNullOrWhiteSpace(x.Name))
                .ToDictionary(
                    x => x.Name.Trim(),
                    x => x.Value ?? string.Empty,
                    StringComparer.OrdinalIgnoreCase);
            // With no values sent, the tracker is not asked for capabilities at all.
            if (values.Count == 0) return;
            // Without a custom-settings object from the capabilities, the sent values are ignored
            // without an error.
            var capabilities = provider.BugTrackerApi.GetCapabilities(new CapabilitiesInformation());
            var customProvider = capabilities.CustomSettingsPropertyGridProvider;
            if (customProvider == null) return;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(customProvider))
            {
                // Read-only or hidden properties are never written, even if the request names
                // them.
                if (!property.IsBrowsable || property.IsReadOnly) continue;
                // The lookup ignores case, so a request name "timeout" updates a property named
                // "Timeout".
                if (!values.TryGetValue(property.Name, out var value)) continue;
                // Example: a bool property with "True" becomes true, because bool.TryParse ignores
                // case, while "yes" becomes false.
                property.SetValue(customProvider, ConvertCustomSettingValue(value, property.PropertyType));
            }
        }
    }
}
