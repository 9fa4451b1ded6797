/*
 * Backs part of the performed-tests project area, covering attribute-style defaults, web-view
 * column selection, promoted attribute saving, and bug tracker settings on test folders and test
 * plans. The two JSON endpoints follow the same path: resolve the current project and user, then
 * call TryGetPerformedTestsBugTrackerConfigurationContext. That method dispatches on the item kind
 * to a folder or plan lookup with view and edit checks. It then confirms the bug tracker module is
 * enabled and configurable and resolves the project-level and item-level property grid providers.
 * The helpers return an IActionResult on failure and null on success, so each caller returns the
 * first non-null result it gets.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Common.Objects;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;


namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [ExperimentalWebArea("performed-tests")]
    [Authorize(Policy = "project")]
    [Route("project/performed-tests")]
    [Area("Project")]
    public sealed partial class PerformedTestsController : ProjectMvcBaseController
    {
        private const int PerformedTestsChildPermissionPreviewTargetLimit = 20;
        /// <summary>
        /// Office Open XML spreadsheet MIME type, used for .xlsx downloads.
        /// </summary>
        private const string ExcelExportContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

        /// <summary>
        /// Gate for attribute-style defaults; when attributes are disabled in the project settings,
        /// SaveDefaultAttributeStyleForChildElements stores nothing.
        /// </summary>
        private static bool CanShowAttributeStyleDefaults(Runtime.Code.BusinessLogic.Projects.Project project)
        {
            return project.Settings.SettingsAttributeStyles.AttributesEnabled;
        }

        private static List<PerformedTestsSelectItemViewModel> CreateAttributeStyleOptions(Runtime.Code.BusinessLogic.Projects.Project project)
        {
            // Id 0 is the "inherit default" entry; SaveDefaultAttributeStyleForChildElements maps
            // any id <= 0 to null, which clears an explicit child default.
            var result = new List<PerformedTestsSelectItemViewModel>
            {
                new PerformedTestsSelectItemViewModel
                {
                    Id = 0,
                    Text = WebUiRes.UiInheritDefault_B9677D94
                }
            };

            // Real styles follow the inherit entry, sorted by name, and a null name becomes an
            // empty label.
            result.AddRange(
                project.AttributeManager.GetAllAttributeStyles()
                    .OrderBy(x => x.Name)
                    .Select(x => new PerformedTestsSelectItemViewModel
                    {
                        Id = x.ID,
                        Text = x.Name ?? string.Empty
                    }));

            return result;
        }

        /// <summary>
        /// Builds the list of columns a caller may choose from, using the default style for the
        /// master test plan run web view. With no such style the result is an empty array. Names
        /// are trimmed, blanks dropped, and case-insensitive duplicates collapsed to their first
        /// spelling, so [" Status", "status", ""] gives ["Status"].
        /// </summary>
        private static string[] CreateOptionalWebViewColumnNames(Runtime.Code.BusinessLogic.Projects.Project project)
        {
            var defaultAttributeStyle = project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.MasterTestPlanRunWebView);
            return defaultAttributeStyle?.ListDisplayableFields
                .Select(x => (x.Name ?? string.Empty).Trim())
                .Where(x => x.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray()
                ?? Array.Empty<string>();
        }
        /// <summary>
        /// Keeps only requested names that appear in the allowed list, in request order, using the
        /// allowed list's spelling and dropping repeats. Example: allowed ["Status","Owner"] and
        /// requested ["owner"," STATUS ","x","Owner"] give ["Owner","Status"]. A null request gives
        /// an empty array.
        /// </summary>
        private static string[] NormalizeWebViewColumnNames(
            IReadOnlyCollection<string> optionalWebViewColumns,
            IEnumerable<string>? webViewColumnsToDisplay)
        {
            var normalized = new List<string>();
            if (webViewColumnsToDisplay == null)
            {
                return normalized.ToArray();
            }

            foreach (var requestedName in webViewColumnsToDisplay)
            {
                var name = (requestedName ?? string.Empty).Trim();
                if (name.Length <= 0)
                {
                    continue;
                }

                // The match is case-insensitive, so the stored spelling always comes from
                // optionalWebViewColumns rather than from the request.
                var normalizedName = optionalWebViewColumns.FirstOrDefault(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
                // FirstOrDefault returns null for an unknown name, so this test also rejects names
                // outside the allowed list.
                if (!string.IsNullOrWhiteSpace(normalizedName)
                    && !normalized.Any(x => string.Equals(x, normalizedName, StringComparison.OrdinalIgnoreCase)))
                {
                    normalized.Add(normalizedName);
                }
            }

            return normalized.ToArray();
        }
        /// <summary>
        /// A null id means "leave unchanged" and returns early, as does a project with attributes
        /// disabled. An id of 0 or below clears the child default. A positive id is looked up and
        /// assigned before the change is stored.
        /// </summary>
        private static void SaveDefaultAttributeStyleForChildElements(
            Runtime.Code.BusinessLogic.Projects.Project project,
            IAttributeAware attributeAware,
            int? defaultAttributeStyleId)
        {
            if (!CanShowAttributeStyleDefaults(project) || !defaultAttributeStyleId.HasValue)
            {
                return;
            }

            attributeAware.DefaultAttributeStyleForChildElements = defaultAttributeStyleId.Value <= 0
                ? null
                : project.AttributeManager.GetAttributeStyleByID(defaultAttributeStyleId.Value);
            // Assigning the property alone is not enough; this call is what persists the new child
            // default.
            attributeAware.StoreDefaultAttributeStyleForChildElements();
        }

        /// <summary>
        /// Writes submitted values only into promoted fields of the element's effective default
        /// style. Values are matched by field ID, the first match wins, and values with no matching
        /// promoted field are ignored. Each attribute is stored separately, so an earlier field
        /// stays saved if a later one fails.
        /// </summary>
        private static void SavePromotedDynamicAttributes(
            IAttributeAware attributeAware,
            IReadOnlyCollection<PerformedTestsDynamicAttributeSaveValue> values)
        {
            var attributeStyle = attributeAware.EffectiveDefaultAttributeStyleForThisElement;
            var promotedFields = attributeStyle?.PromotedFields;
            if (promotedFields == null || promotedFields.Count <= 0 || values == null || values.Count <= 0)
            {
                return;
            }

            foreach (var field in promotedFields)
            {
                // Field types outside the editable set are skipped even when a value was submitted
                // for them.
                if (!CanEditPerformedTestsDynamicAttribute(field.FieldType))
                {
                    continue;
                }

                var saveValue = values.FirstOrDefault(x => x.Id == field.ID);
                if (saveValue == null)
                {
                    continue;
                }

                var attribute = attributeAware.GetAttribute(field);
                if (attribute == null)
                {
                    continue;
                }

                // The raw submitted value passes through the helper that prepares it for storage
                // by field type before being assigned and stored.
                attribute.Value = AttributeViewModelHelper.PrepareEditableValueForStorage(field, saveValue.Value);
                attribute.Store();
            }
        }

        /// <summary>
        /// Text, multiline text, list, date, integer, the two double variants and boolean are the
        /// only types the performed-tests view may edit.
        /// </summary>
        private static bool CanEditPerformedTestsDynamicAttribute(AttributeStyleFieldType type)
        {
            return type == AttributeStyleFieldType.Text
                || type == AttributeStyleFieldType.TextMultiline
                || type == AttributeStyleFieldType.List
                || type == AttributeStyleFieldType.Date
                || type == AttributeStyleFieldType.Integer
                || type == AttributeStyleFieldType.Double
                || type == AttributeStyleFieldType.Double3Digits
                || type == AttributeStyleFieldType.Boolean;
        }

        /// <summary>
        /// Leaves the model unchanged when the host module is absent, is not an IBugTrackerModule,
        /// is disabled, or is not configurable for this settings provider. Otherwise it enables the
        /// section and fills it. It records the item's own direct project id and advanced settings
        /// next to the effective values resolved through the property grid provider. It returns the
        /// same model instance.
        /// </summary>
        private static PerformedTestsItemDetailViewModel WithPerformedTestsBugTrackerConfiguration(
            PerformedTestsItemDetailViewModel model,
            Runtime.Code.BusinessLogic.Projects.Project project,
            IDynamicSettingsProvider settingsProvider,
            bool canEdit)
        {
            var bugTrackerModule = project.Context.Host.BugTrackerModule;
            if (bugTrackerModule is not IBugTrackerModule iBugTrackerModule
                || !bugTrackerModule.IsEnabled
                || !iBugTrackerModule.IsConfigurable(settingsProvider))
            {
                return model;
            }

            var settings = iBugTrackerModule.GetPropertyGridProvider(settingsProvider);
            model.ShowBugTrackerConfiguration = true;
            model.CanEditBugTrackerConfiguration = canEdit;
            model.BugTrackerSummaryText = CreatePerformedTestsBugTrackerSummaryText(settings);
            model.BugTrackerProjectId = TestLibraryBugTrackerSettingsHelper.ReadDirectProjectId(settingsProvider);
            model.BugTrackerEffectiveProjectId = settings.LookupBugTrackerProjectID();
            model.BugTrackerSupportedAdvancedSettingNames = CreatePerformedTestsBugTrackerSupportedAdvancedSettingNames(settings);
            model.BugTrackerAdvancedSettings = TestLibraryBugTrackerSettingsHelper.ReadDirectAdvancedSettings(settingsProvider);
            model.BugTrackerEffectiveAdvancedSettings = TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(settings);
            return model;
        }

        /// <summary>
        /// A null result means either nothing was requested or the save succeeded; a non-null
        /// result is a JSON error for the caller to return. Enablement is checked before
        /// configurability, so a disabled tracker reports that first.
        /// </summary>
        private IActionResult? TrySavePerformedTestsBugTrackerConfiguration(
            Runtime.Code.BusinessLogic.Projects.Project project,
            IDynamicSettingsProvider settingsProvider,
            int? projectId,
            IEnumerable<TestLibraryBugTrackerAdvancedSettingViewModel>? advancedSettings)
        {
            if (!projectId.HasValue
                && advancedSettings == null)
            {
                return null;
            }

            var bugTrackerModule = project.Context.Host.BugTrackerModule;
            if (bugTrackerModule is not IBugTrackerModule iBugTrackerModule || !bugTrackerModule.IsEnabled)
            {
                return JsonError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F);
            }

            if (!iBugTrackerModule.IsConfigurable(settingsProvider))
            {
                return JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
            }

            // When only one part is supplied, the other is reloaded from the item's current direct
            // settings, so a partial request does not wipe the part it omitted.
            TestLibraryBugTrackerSettingsHelper.StoreConfiguration(
                settingsProvider,
                projectId ?? TestLibraryBugTrackerSettingsHelper.ReadDirectProjectId(settingsProvider),
                advancedSettings ?? TestLibraryBugTrackerSettingsHelper.ReadDirectAdvancedSettings(settingsProvider));

            return null;
        }

        /// <summary>
        /// Builds the summary from the hint line, adding a project id line only when the resolved
        /// id is positive. Example: id 42 gives two lines joined by Environment.NewLine, and id 0
        /// gives just the hint.
        /// </summary>
        private static string CreatePerformedTestsBugTrackerSummaryText(BugTrackerPropertyGridProviderBase provider)
        {
            var lines = new List<string>
            {
                WebUiRes.UiProjectBugTrackerIsActiveHint_Manual
            };

            var id = provider.LookupBugTrackerProjectID();
            if (id > 0)
            {
                lines.Add($"{WebUiRes.UiBugTrackerProjectId_57881746}: {id}");
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Returns the names cleaned up: a null list becomes empty, blank names are dropped,
        /// case-insensitive duplicates are removed, and the rest are sorted by current culture
        /// ignoring case. Any exception from the provider yields an empty list instead of an error.
        /// </summary>
        internal static List<string> CreatePerformedTestsBugTrackerSupportedAdvancedSettingNames(BugTrackerPropertyGridProviderBase provider)
        {
            try
            {
                return (provider.BugTrackerAdvancedSettings.SupportedAdvancedSettingNames ?? Array.Empty<string>())
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Lists bug tracker projects for a test folder or plan, using the advanced settings in the
        /// request body. Failures from the bug tracker API come back as a JSON error payload with
        /// the exception message, not through the exception wrapper.
        /// </summary>
        [HttpPost("bugtracker/configuration/projects")]
        [Produces("application/json")]
        public IActionResult LoadBugTrackerConfigurationProjects([FromBody] TestLibraryBugTrackerConfigurationSaveRequest? request)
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

                // A null request yields Id 0 here, which the context lookup rejects as "item not
                // found" before anything else runs.
                var configurationContext = TryGetPerformedTestsBugTrackerConfigurationContext(project, user, request?.ItemKind, request?.Id ?? 0, out var settingsProvider, out var originalSettingsProvider, out var projectProvider);
                if (configurationContext != null)
                {
                    return configurationContext;
                }

                // Narrows request to non-null for the request.AdvancedSettings access below.
                if (request == null)
                {
                    return Json(CreatePerformedTestsBugTrackerProjectsError(WebUiRes.UiTheItemWasNotFound_F120834D));
                }

                // Usability is judged on the project-level provider, but the error message names
                // the item's providing context.
                if (!projectProvider.IsUsable)
                {
                    return Json(CreatePerformedTestsBugTrackerProjectsError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, settingsProvider!.ProvidingContextInfo)));
                }

                try
                {
                    // The API settings are built from the project provider, the item provider and
                    // the advanced settings sent in the request.
                    var advancedSettings = CreatePerformedTestsBugTrackerApiAdvancedSettings(
                        projectProvider,
                        originalSettingsProvider,
                        request.AdvancedSettings);

                    var projects = projectProvider.BugTrackerApi.GetProjects(new ProjectsInformation
                    {
                        AdvancedSettings = advancedSettings
                    }).Infos;

                    // Entries with a non-positive integer value are dropped. The name falls back
                    // to Value and then to an empty string, and a null Infos yields an empty list.
                    var importProjects = projects?
                        .Where(x => x.ValueAsInt > 0)
                        .Select(x => new TestLibraryBugTrackerImportProjectViewModel
                        {
                            ProjectId = x.ValueAsInt,
                            ProjectName = x.Name ?? x.Value ?? string.Empty
                        })
                        .OrderBy(x => x.ProjectName, StringComparer.CurrentCultureIgnoreCase)
                        .ToList()
                        ?? new List<TestLibraryBugTrackerImportProjectViewModel>();

                    return Json(new TestLibraryBugTrackerImportProjectsResponseViewModel
                    {
                        IsSuccess = true,
                        Projects = importProjects
                    });
                }
                catch (Exception ex)
                {
                    return Json(CreatePerformedTestsBugTrackerProjectsError(ex.Message));
                }
            });
        }

        /// <summary>
        /// Resolves list values for one bug tracker setting field of a test folder or plan, using
        /// the same preamble and context checks as the projects endpoint.
        /// </summary>
        [HttpPost("bugtracker/configuration/list-values")]
        [Produces("application/json")]
        public IActionResult LoadBugTrackerConfigurationListValues([FromBody] TestLibraryBugTrackerConfigurationListValuesRequest? request)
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

                var configurationContext = TryGetPerformedTestsBugTrackerConfigurationContext(project, user, request?.ItemKind, request?.Id ?? 0, out var settingsProvider, out var originalSettingsProvider, out var projectProvider);
                if (configurationContext != null)
                {
                    return configurationContext;
                }

                if (request == null)
                {
                    return Json(CreatePerformedTestsBugTrackerListValuesError(WebUiRes.UiTheItemWasNotFound_F120834D));
                }

                if (!projectProvider.IsUsable)
                {
                    return Json(CreatePerformedTestsBugTrackerListValuesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, settingsProvider!.ProvidingContextInfo)));
                }

                try
                {
                    var advancedSettings = CreatePerformedTestsBugTrackerApiAdvancedSettings(
                        projectProvider,
                        originalSettingsProvider,
                        request.AdvancedSettings);

                    // The selection definition chooses which provider to query and which item
                    // type, field name and operation to resolve.
                    var selectionDefinition = PerformedTestsBugTrackerListValueHelper.CreateSelectionSettingsForRequest(project, settingsProvider, originalSettingsProvider, projectProvider, request);
                    var listValueProvider = selectionDefinition.Provider.BugTrackerApi;
                    // The empty string and the provider's own bug tracker project id are passed
                    // through with the advanced settings built above.
                    var values = BugTrackerConfigurationSelectionHelper.ResolveListValues(
                        listValueProvider,
                        selectionDefinition.ListValueItemType,
                        selectionDefinition.ListValueFieldName,
                        selectionDefinition.BugTrackerOperation,
                        string.Empty,
                        selectionDefinition.Provider.LookupBugTrackerProjectID(),
                        advancedSettings);

                    return Json(new TestLibraryBugTrackerListValuesResponseViewModel
                    {
                        IsSuccess = true,
                        Values = values
                            .Select(x => new TestLibraryBugTrackerListValueViewModel(x.Key, x.Value ?? string.Empty))
                            .ToList()
                    });
                }
                catch (BugTrackerApi.Common.Exceptions.BugTrackerException ex) when (ex.ErrorType == BugTrackerApi.Common.Exceptions.ErrorType.DataNotFound)
                {
                    return Json(CreatePerformedTestsBugTrackerListValuesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, settingsProvider!.ProvidingContextInfo)));
                }
                catch (BugTrackerApi.Common.Exceptions.BugTrackerException ex)
                {
                    return Json(CreatePerformedTestsBugTrackerListValuesError(ex.Message));
                }
                catch (Exception ex)
                {
                    return Json(CreatePerformedTestsBugTrackerListValuesError(ex.Message));
                }
            });
        }

        /// <summary>
        /// Every out value starts as null and stays null on any error, and an id of 0 or below is
        /// rejected before any lookup. Order matters: item access is checked before the module,
        /// then configurability for the item. The project itself is then treated as a settings
        /// provider, and its provider must be a ProjectPropertyGridProvider. On success
        /// settingsProvider and projectProvider are set, which callers rely on with the
        /// null-forgiving operator.
        /// </summary>
        private IActionResult? TryGetPerformedTestsBugTrackerConfigurationContext(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string? itemKind,
            int id,
            out IDynamicSettingsProvider? settingsProvider,
            out BugTrackerPropertyGridProviderBase? itemProvider,
            out ProjectPropertyGridProvider? projectProvider)
        {
            settingsProvider = null;
            itemProvider = null;
            projectProvider = null;

            if (id <= 0)
            {
                return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);
            }

            if (!TryGetPerformedTestsBugTrackerSettingsProvider(project, user, itemKind, id, out settingsProvider, out var accessError))
            {
                return accessError;
            }

            var bugTrackerModule = project.Context.Host.BugTrackerModule;
            if (bugTrackerModule is not IBugTrackerModule iBugTrackerModule || !bugTrackerModule.IsEnabled)
            {
                return JsonError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F);
            }

            if (!iBugTrackerModule.IsConfigurable(settingsProvider!))
            {
                return JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
            }

            // The project-level provider feeds IsUsable and the API calls, while the item-level
            // provider below is passed to the advanced-settings helper.
            if (iBugTrackerModule.GetPropertyGridProvider((IDynamicSettingsProvider)project) is not ProjectPropertyGridProvider resolvedProjectProvider)
            {
                return JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
            }

            projectProvider = resolvedProjectProvider;
            itemProvider = iBugTrackerModule.GetPropertyGridProvider(settingsProvider!);
            return null;
        }

        /// <summary>
        /// Dispatches on the item kind, ignoring case: "container" goes to the test folder lookup
        /// and "plan" to the test plan lookup. Any other value, including null, yields an
        /// invalid-item-type error.
        /// </summary>
        private bool TryGetPerformedTestsBugTrackerSettingsProvider(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string? itemKind,
            int id,
            out IDynamicSettingsProvider? settingsProvider,
            out IActionResult? error)
        {
            settingsProvider = null;
            error = null;

            if (string.Equals(itemKind, "container", StringComparison.OrdinalIgnoreCase))
            {
                return TryGetPerformedTestsContainerBugTrackerSettingsProvider(project, user, id, out settingsProvider, out error);
            }

            if (string.Equals(itemKind, "plan", StringComparison.OrdinalIgnoreCase))
            {
                return TryGetPerformedTestsPlanBugTrackerSettingsProvider(project, user, id, out settingsProvider, out error);
            }

            error = JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
            return false;
        }

        /// <summary>
        /// An empty or missing folder gives a not-found error. A folder the user cannot both view
        /// and edit gives a forbidden result. On success the folder itself becomes the settings
        /// provider.
        /// </summary>
        private bool TryGetPerformedTestsContainerBugTrackerSettingsProvider(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            int id,
            out IDynamicSettingsProvider? settingsProvider,
            out IActionResult? error)
        {
            settingsProvider = null;
            error = null;

            var container = project.TestContainerManager.GetTestContainerByID(id);
            if (DBObjectBase.IsNullOrEmpty(container))
            {
                error = JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
                return false;
            }

            if (!CanViewTestContainer(project, user, container) || !new TestContainerUserActionsController(project, user).CanEditTestContainer(container))
            {
                error = JsonForbidden();
                return false;
            }

            settingsProvider = container;
            return true;
        }

        /// <summary>
        /// Mirrors the folder lookup for test plans: not found, then view and edit checks, then the
        /// plan itself becomes the settings provider.
        /// </summary>
        private bool TryGetPerformedTestsPlanBugTrackerSettingsProvider(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            int id,
            out IDynamicSettingsProvider? settingsProvider,
            out IActionResult? error)
        {
            settingsProvider = null;
            error = null;

            var plan = project.TestPlanManager.GetTestPlanByID(id);
            if (DBObjectBase.IsNullOrEmpty(plan))
            {
                error = JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
                return false;
            }

            if (!CanViewTestPlan(project, user, plan) || !new TestPlanUserActionsController(project, user).CanEditTestPlan(plan))
            {
                error = JsonForbidden();
                return false;
            }

            settingsProvider = plan;
            return true;
        }
    }
}
