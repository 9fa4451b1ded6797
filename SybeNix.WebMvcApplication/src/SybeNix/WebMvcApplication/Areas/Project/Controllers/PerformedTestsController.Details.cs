/*
 * Serves the JSON endpoints behind the item dialogs of the performed-tests page. Every action runs
 * inside DoCallExceptionWrapped and first resolves the current project and then the user within
 * it, returning a not-found result before any item is loaded. Read actions load a test container,
 * test plan, planned unit or planned case, check view rights and fill a view model. Write actions
 * pass the title and permission check to PlanningStructureService or PlannedContent and continue
 * only when that call returns an item. The later writes then run one after another, each stored
 * separately. The two static services below are shared by all requests.
 */
#nullable enable
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// The item dialogs of the performed-tests page: a folder's or plan's basics (read, create, save), the attachment
    /// list of an item, and the planned unit and planned case detail dialogs.
    /// </summary>
    public sealed partial class PerformedTestsController
    {
        /// <summary>
        /// Being static, one instance of each service serves every request on every controller
        /// instance.
        /// </summary>
        private static readonly AllowedTestEnvironmentSettingsService EnvironmentSettings = new();
        private static readonly PlannedTestVariantContentService PlannedVariantContent = new();

        /// <summary>
        /// Builds the basics dialog for a container or a plan. An itemKind that matches neither
        /// kind constant gets a JSON error. Only the container branch sets the active, archive,
        /// package and web-view column flags; for plans those fields keep their defaults.
        /// </summary>
        [HttpGet("item/{itemKind}/{id:int}/detail-info")]
        [Produces("application/json")]
        public IActionResult ItemDetailInfo([FromRoute] string itemKind, [FromRoute] int id) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            // Id and ItemKind are sent back so the client can address the later update-basics call
            // to the same item.
            var model = new PerformedTestsItemDetailViewModel { Id = id, ItemKind = itemKind };
            IAttributeAware attributeAware;
            // String == is an ordinal, case-sensitive comparison, so the route value must match
            // the kind constant exactly.
            if (itemKind == PerformedTestsTreeItemViewModel.ContainerKind)
            {
                var container = project.TestContainerManager.GetTestContainerByID(id);
                // Existence is checked before view rights, so an unknown id gives a not-found
                // error rather than a forbidden result.
                if (DBObjectBase.IsNullOrEmpty(container)) return JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
                if (!CanViewTestContainer(project, user, container)) return JsonForbidden();
                // CanEdit is set first because it is also passed to the bug tracker helper below.
                model.CanEdit = PlanningStructureService.CanUpdate(project, user, container);
                model.Title = container.Title ?? string.Empty;
                model.DescriptionHtml = container.DescriptionRaw ?? string.Empty;
                model.ShowActiveFlag = true;
                model.IsActive = container.IsActive;
                model.IsArchive = container.IsArchive;
                model.ShowPackageFlag = true;
                model.IsPackage = container.IsPackage;
                model.Bold = container.Bold;
                model.DoParticipateInResultCumulation = container.DoParticipateInResultCumulation;
                model.EnableBatchFinishTestCases = container.EnableBatchFinishTestCases;
                model.EnableInlineFinishTestCases = container.EnableInlineFinishTestCases;
                model.DisplayOptionalWebViewColumns = container.DisplayOptionalWebViewColumns;
                model.OptionalWebViewColumns = CreateOptionalWebViewColumnNames(project);
                // The stored column selection goes through the same normalization that
                // UpdateBasics applies on save, against the same list of offered column names.
                model.WebViewColumnsToDisplay = NormalizeWebViewColumnNames(model.OptionalWebViewColumns, container.WebViewColumnsToDisplay);
                attributeAware = container;
                WithPerformedTestsBugTrackerConfiguration(model, project, container, model.CanEdit);
            }
            else if (itemKind == PerformedTestsTreeItemViewModel.PlanKind)
            {
                var plan = project.TestPlanManager.GetTestPlanByID(id);
                if (DBObjectBase.IsNullOrEmpty(plan)) return JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
                if (!CanViewTestPlan(project, user, plan)) return JsonForbidden();
                model.CanEdit = PlanningStructureService.CanUpdate(project, user, plan);
                model.Title = plan.Title ?? string.Empty;
                model.DescriptionHtml = plan.DescriptionRaw ?? string.Empty;
                attributeAware = plan;
                WithPerformedTestsBugTrackerConfiguration(model, project, plan, model.CanEdit);
            }
            else
            {
                return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
            }

            // attributeAware is definitely assigned here because the only branch that does not
            // assign it has already returned.
            model.ShowAttributeStyleDefaults = CanShowAttributeStyleDefaults(project);
            if (model.ShowAttributeStyleDefaults)
            {
                model.AttributeStyleOptions = CreateAttributeStyleOptions(project);
                // 0 stands for no default style when the item has none set for its children.
                model.DefaultAttributeStyleId = attributeAware.DefaultAttributeStyleForChildElements?.ID ?? 0;
            }
            model.DynamicAttributes = AttributeViewModelHelper.CreatePromotedAttributes(project, attributeAware);
            // Casting to DBObjectBase and, below, to IPermittableObject throws
            // InvalidCastException if the item is not of that type; DoCallExceptionWrapped
            // receives that exception.
            model.InformationItems = PerformedTestsInformationViewModelHelper.CreateInformationItems((DBObjectBase)attributeAware, user.ProjectSettings.ShowInformationTabPages);
            var permittable = (IPermittableObject)attributeAware;
            // The permissions section is always shown. Whether it can be edited is decided
            // separately by the permission actions controller.
            model.ShowPermissions = true;
            model.CanEditPermissions = new PermissionUserActionsController(project, user).CanEditPermissions(permittable);
            model.AllowPermissionEntail = permittable.AllowEntail;
            model.Permissions = CreatePerformedTestsPermissionModels(project, user, permittable);
            // Groups are sorted by category, then by name. The label is "Category / Name", or the
            // name alone when the category is blank. For example, category "QA" with name
            // "Testers" gives "QA / Testers", and a blank category gives "Testers". If a category
            // is set but the name is null, concatenation treats null as empty and gives "QA / ".
            model.PermissionUserGroupOptions = project.UserManager.GetAllUserGroups()
                .OrderBy(x => x.UICategoryName)
                .ThenBy(x => x.Name)
                .Select(x => new PerformedTestsSelectItemViewModel
                {
                    Id = x.ID,
                    Text = string.IsNullOrWhiteSpace(x.UICategoryName) ? x.Name ?? string.Empty : x.UICategoryName + " / " + x.Name
                })
                .ToList();
            // The environment section is built only when the feature is available for the project.
            // Otherwise AllowedEnvironmentSettings keeps its default and no environment data is
            // sent.
            var environments = EnvironmentSettings.IsAvailable(project) ? EnvironmentSettings.CreateContext(project, user, (DBObjectBase)attributeAware) : null;
            if (environments != null)
            {
                // The mode becomes two flags: All sets AllowAll and Inherit sets
                // InheritsFromParent. Any other mode, such as Selected, leaves both false, so the
                // allowed names apply. CanConfigure is true whenever this section is sent.
                model.AllowedEnvironmentSettings = new PerformedTestsAllowedEnvironmentSettingsViewModel
                {
                    EnvironmentNames = environments.EnvironmentNames.ToArray(),
                    AllowedEnvironmentNames = environments.AllowedEnvironmentNames.ToArray(),
                    AllowAll = environments.Mode == AllowedTestEnvironmentMode.All,
                    InheritsFromParent = environments.Mode == AllowedTestEnvironmentMode.Inherit,
                    CanConfigure = true,
                    CanRevertToParent = environments.CanInherit,
                    CanResetChildren = environments.CanResetDescendants
                };
            }
            return Json(model);
        });

        /// <summary>
        /// Creates a container or a plan under an optional parent container. A null body is
        /// answered with the invalid item type error.
        /// </summary>
        [HttpPost("create")]
        [Produces("application/json")]
        public IActionResult Create([FromBody] PerformedTestsCreateRequest request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (request == null) return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);

            TestContainer? parent = null;
            // A parent is looked up only when the parent kind is not root and ParentId is
            // positive. Otherwise parent stays null and is passed on as null; the ! below only
            // silences the nullable warning.
            if (request.ParentItemKind != PerformedTestsCreateRequest.RootKind && request.ParentId > 0)
            {
                // The parent id is always resolved as a test container, whatever non-root
                // ParentItemKind was sent.
                parent = project.TestContainerManager.GetTestContainerByID(request.ParentId);
                if (DBObjectBase.IsNullOrEmpty(parent)) return JsonError(WebUiRes.UiTheItemWasNotFound_F120834D);
            }

            if (request.ItemKind == PerformedTestsTreeItemViewModel.ContainerKind)
            {
                // New containers start with an empty description. A null Item means the service
                // refused, and PlanningStructureFailure turns its code into the response.
                var created = PlanningStructureService.CreateContainer(project, user, parent!, request.Title, string.Empty, request.IsActive, request.IsPackage);
                return created.Item == null ? PlanningStructureFailure(created.Code)
                    : Json(new { IsSuccess = true, ItemKind = request.ItemKind, ItemId = created.Item.ID, Title = created.Item.Title });
            }

            if (request.ItemKind == PerformedTestsTreeItemViewModel.PlanKind)
            {
                var created = PlanningStructureService.CreatePlan(project, user, parent!, request.Title, string.Empty);
                return created.Item == null ? PlanningStructureFailure(created.Code)
                    : Json(new { IsSuccess = true, ItemKind = request.ItemKind, ItemId = created.Item.ID, Title = created.Item.Title });
            }

            // An unknown ItemKind is rejected only after the parent lookup, so a bad parent id is
            // reported first.
            return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
        });

        /// <summary>
        /// Saves a container's or plan's basics. The order is: title and description through the
        /// service, then container flags and Store, then the bug tracker configuration, the
        /// environment settings, the default child style and the promoted attributes. Any failure
        /// returns at once, and steps already stored stay stored.
        /// </summary>
        [HttpPost("update-basics")]
        [Produces("application/json")]
        public IActionResult UpdateBasics([FromBody] PerformedTestsUpdateRequest request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            if (request == null) return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);

            IAttributeAware attributeAware;
            IActionResult? bugTrackerError;
            if (request.ItemKind == PerformedTestsTreeItemViewModel.ContainerKind)
            {
                var container = project.TestContainerManager.GetTestContainerByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(container)) return JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
                // A missing DescriptionHtml is passed on as an empty string, not left unchanged.
                var applied = PlanningStructureService.ApplyContainerBasics(project, user, container, request.Title, request.DescriptionHtml ?? string.Empty);
                // When the service returns no item, nothing below runs, so none of the flags are
                // applied or stored.
                if (applied.Item == null) return PlanningStructureFailure(applied.Code);
                // Each nullable flag is assigned only when sent. For example, IsActive=false marks
                // the folder inactive, while a null IsActive leaves it as it is.
                if (request.IsActive.HasValue) container.IsActive = request.IsActive.Value;
                if (request.IsArchive.HasValue) container.IsArchive = request.IsArchive.Value;
                if (request.IsPackage.HasValue) container.IsPackage = request.IsPackage.Value;
                if (request.Bold.HasValue) container.Bold = request.Bold.Value;
                if (request.DoParticipateInResultCumulation.HasValue) container.DoParticipateInResultCumulation = request.DoParticipateInResultCumulation.Value;
                if (request.EnableBatchFinishTestCases.HasValue) container.EnableBatchFinishTestCases = request.EnableBatchFinishTestCases.Value;
                if (request.EnableInlineFinishTestCases.HasValue) container.EnableInlineFinishTestCases = request.EnableInlineFinishTestCases.Value;
                // Column choices are rewritten only together with DisplayOptionalWebViewColumns.
                // WebViewColumnsToDisplay sent without that flag is ignored.
                if (request.DisplayOptionalWebViewColumns.HasValue)
                {
                    container.DisplayOptionalWebViewColumns = request.DisplayOptionalWebViewColumns.Value;
                    container.WebViewColumnsToDisplay = NormalizeWebViewColumnNames(CreateOptionalWebViewColumnNames(project), request.WebViewColumnsToDisplay);
                }
                // A single Store writes the basics and all flag changes. Because this runs before
                // the bug tracker step, a bug tracker error returned below leaves them saved.
                container.Store();
                attributeAware = container;
                // The bug tracker result is kept, not returned here, so both branches reach the
                // shared check below.
                bugTrackerError = TrySavePerformedTestsBugTrackerConfiguration(project, container, request.BugTrackerProjectId, request.BugTrackerAdvancedSettings);
            }
            else if (request.ItemKind == PerformedTestsTreeItemViewModel.PlanKind)
            {
                var plan = project.TestPlanManager.GetTestPlanByID(request.Id);
                if (DBObjectBase.IsNullOrEmpty(plan)) return JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
                var applied = PlanningStructureService.ApplyPlanBasics(project, user, plan, request.Title, request.DescriptionHtml ?? string.Empty);
                if (applied.Item == null) return PlanningStructureFailure(applied.Code);
                plan.Store();
                attributeAware = plan;
                bugTrackerError = TrySavePerformedTestsBugTrackerConfiguration(project, plan, request.BugTrackerProjectId, request.BugTrackerAdvancedSettings);
            }
            else
            {
                return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
            }

            // Returning here skips the environment, style and attribute steps.
            if (bugTrackerError != null) return bugTrackerError;
            var environmentRequest = request.AllowedEnvironmentSettings;
            if (environmentRequest != null)
            {
                // RevertToParent takes precedence over AllowAll. RevertToParent=true with
                // AllowAll=true gives Inherit. false/true gives All. false/false gives Selected,
                // using the sent names, or an empty list when none are sent.
                var mode = environmentRequest.RevertToParent ? AllowedTestEnvironmentMode.Inherit
                    : environmentRequest.AllowAll ? AllowedTestEnvironmentMode.All : AllowedTestEnvironmentMode.Selected;
                var applied = EnvironmentSettings.Apply(project, user, (DBObjectBase)attributeAware, mode,
                    environmentRequest.AllowedEnvironmentNames ?? new List<string>(), environmentRequest.ResetChildren, true);
                // Any code other than Succeeded is reported with the code appended in parentheses
                // after the generic message.
                if (applied.Code != AllowedTestEnvironmentSettingsCode.Succeeded) return JsonError(WebUiRes.UiTheActionCouldNotBeCompleted_51910132 + " (" + applied.Code + ")");
            }
            // This call is unconditional: the request's DefaultAttributeStyleId is saved whether
            // or not the client meant to change it.
            SaveDefaultAttributeStyleForChildElements(project, attributeAware, request.DefaultAttributeStyleId);
            // Promoted attributes are saved only when the client sends a list.
            if (request.DynamicAttributes != null) SavePromotedDynamicAttributes(attributeAware, request.DynamicAttributes);
            return Json(new { IsSuccess = true, Message = WebUiRes.UiSaved_B3F1BC21 });
        });

        [HttpGet("attachments/{itemKind}/{id:int}")]
        [Produces("application/json")]
        public IActionResult Attachments([FromRoute] string itemKind, [FromRoute] int id) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            // The raw itemKind is passed on unchecked; CreateAttachmentsResponse resolves the item
            // and its rights.
            return CreateAttachmentsResponse(project, user, itemKind, id);
        });

        /// <summary>
        /// Builds the planned unit dialog. Library items can be added only while the unit belongs
        /// to no test run; in that case TestRunId is null.
        /// </summary>
        [HttpGet("planned-unit/{id:int}/detail-info")]
        [Produces("application/json")]
        public IActionResult PlannedUnitDetailInfo([FromRoute] int id) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            var unit = PlannedContent.ResolveUnit(project, id);
            if (DBObjectBase.IsNullOrEmpty(unit)) return JsonError(WebUiRes.UiThePlannedTestUnitWasNotFound_A81698BD);
            // The ! operators are justified by the IsNullOrEmpty guard above.
            if (!PlannedContent.CanView(project, user, unit!)) return JsonForbidden();

            var run = unit!.TestRun;
            return Json(new PerformedTestsPlannedUnitDetailViewModel
            {
                Id = unit.ID,
                CanEdit = PlannedContent.CanUpdate(project, user, unit),
                Title = unit.Title ?? string.Empty,
                Path = unit.NumberedFullVisualPath ?? string.Empty,
                CanOpenAttachments = true,
                CanAddLibraryItems = DBObjectBase.IsNullOrEmpty(run),
                TestRunId = DBObjectBase.IsNullOrEmpty(run) ? null : run.ID,
                ShowDescriptionEditor = true,
                DescriptionHtml = unit.DescriptionRaw ?? string.Empty,
                InformationItems = PerformedTestsInformationViewModelHelper.CreateInformationItems(unit, user.ProjectSettings.ShowInformationTabPages)
            });
        });

        /// <summary>
        /// Saves a planned unit's title and description. The view-rights check of the read action
        /// is not repeated here; PlannedContent.Update receives the user and reports through its
        /// code.
        /// </summary>
        [HttpPost("planned-unit/{id:int}/detail")]
        [Produces("application/json")]
        public IActionResult PlannedUnitDetailUpdate([FromRoute] int id, [FromBody] PerformedTestsPlannedUnitDetailUpdateRequest request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            var unit = PlannedContent.ResolveUnit(project, id);
            if (DBObjectBase.IsNullOrEmpty(unit)) return JsonError(WebUiRes.UiThePlannedTestUnitWasNotFound_A81698BD);

            // request?.Title gives null when the body or its Title is missing. A null Item ends
            // the action with the response mapped from the code.
            var updated = PlannedContent.Update(project, user, unit!, request?.Title);
            if (updated.Item == null) return PlannedContentResponse(updated.Code);
            // The description is written and stored only when it is sent and differs from the
            // stored raw text. Image URLs are mapped to placeholders before storing.
            if (request!.DescriptionHtml != null && request.DescriptionHtml != unit!.DescriptionRaw)
            {
                unit.DescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(unit, request.DescriptionHtml);
                unit.Store();
            }
            return Json(new { IsSuccess = true, Message = WebUiRes.UiSaved_B3F1BC21 });
        });

        /// <summary>
        /// Builds the planned case dialog: case fields, one option per variant, and the selected
        /// variant's content copied to the top level.
        /// </summary>
        [HttpGet("planned-case/{id:int}/detail-info")]
        [Produces("application/json")]
        public IActionResult PlannedCaseDetailInfo([FromRoute] int id) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            var plannedCase = PlannedContent.ResolveCase(project, id);
            if (DBObjectBase.IsNullOrEmpty(plannedCase)) return JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E);
            if (!PlannedContent.CanView(project, user, plannedCase!)) return JsonForbidden();

            var run = plannedCase!.TestRun;
            // A case without a run is shown as a template (IsTemplateContext). The &&
            // short-circuit skips the continue check entirely outside a run.
            bool inRun = !DBObjectBase.IsNullOrEmpty(run);
            bool canContinue = inRun && new PlannedTestCaseUserActionsController(project, user).CanContinueTestRun(plannedCase);
            // The selection starts at the primary variant's id, or 0 when there is no primary. The
            // fallback after the loop resolves it.
            var primary = plannedCase.PrimaryVariant;
            var model = new PerformedTestsPlannedCaseDetailViewModel
            {
                Id = plannedCase.ID,
                IsQuick = plannedCase.IsQuick,
                IsTemplateContext = !inRun,
                CanEdit = PlannedContent.CanUpdate(project, user, plannedCase),
                Title = plannedCase.Title ?? string.Empty,
                Path = plannedCase.NumberedFullVisualPath ?? string.Empty,
                CanOpenAttachments = true,
                CanShowLinkedItems = new PlannedTestCaseUserActionsController(project, user).CanShowLinkedItems(plannedCase),
                TestRunId = inRun ? run.ID : null,
                PlannedTestCaseVariantId = primary?.ID,
                CanContinueTestRun = canContinue,
                ShowDescriptionEditor = true,
                DescriptionHtml = plannedCase.DescriptionRaw ?? string.Empty,
                SelectedVariantId = primary?.ID ?? 0,
                ShowPrerequisitesEditor = true,
                ShowTestStepsEditor = true,
                ShowExpectedResultsEditor = true,
                InformationItems = PerformedTestsInformationViewModelHelper.CreateInformationItems(plannedCase, user.ProjectSettings.ShowInformationTabPages)
            };
            // Each option carries its own HTML, attributes and quick rows, so the client can
            // switch variants without another request.
            foreach (PlannedTestCaseVariant variant in plannedCase.Variants)
            {
                model.Variants.Add(new PerformedTestsPlannedCaseVariantOptionViewModel
                {
                    Id = variant.ID,
                    Title = variant.TitleIntelligent ?? variant.Title ?? string.Empty,
                    IsPrimary = primary != null && variant.ID == primary.ID,
                    TestRunId = model.TestRunId,
                    PlannedTestCaseVariantId = variant.ID,
                    CanContinueTestRun = canContinue,
                    PrerequisitesHtml = variant.TestCasePrerequisitesDescriptionRaw ?? string.Empty,
                    TestStepsHtml = variant.TestCaseTestStepsDescriptionRaw ?? string.Empty,
                    ExpectedResultsHtml = variant.TestCaseExpectedResultsDescriptionRaw ?? string.Empty,
                    VariantDynamicAttributes = AttributeViewModelHelper.CreatePromotedAttributes(project, variant),
                    QuickRowsDataAsDictionary = TestLibraryQuickRowsViewModelHelper.CreateRows(plannedCase, variant)
                });
            }
            // The primary variant is chosen when it is among the options; otherwise the first
            // option is. With no primary, id 0 matches nothing and the first variant is picked.
            // With no variants, selected is null and the top-level content fields keep their
            // defaults.
            var selected = model.Variants.FirstOrDefault(x => x.Id == model.SelectedVariantId) ?? model.Variants.FirstOrDefault();
            if (selected != null)
            {
                model.SelectedVariantId = selected.Id;
                model.PrerequisitesHtml = selected.PrerequisitesHtml;
                model.TestStepsHtml = selected.TestStepsHtml;
                model.ExpectedResultsHtml = selected.ExpectedResultsHtml;
                model.VariantDynamicAttributes = selected.VariantDynamicAttributes;
                model.QuickRowsDataAsDictionary = selected.QuickRowsDataAsDictionary;
            }
            // The quick style and quick-row editing are set only for quick cases that have a
            // style; otherwise CanEditQuickRows keeps its default.
            if (plannedCase.IsQuick && plannedCase.QuickStyle != null)
            {
                model.QuickStyle = QuickStyleViewModelHelper.ToViewModel(plannedCase.QuickStyle);
                model.CanEditQuickRows = PlannedVariantContent.CanReplaceQuickRows(project, user, plannedCase);
            }
            model.DynamicAttributes = AttributeViewModelHelper.CreatePromotedAttributes(project, plannedCase);
            return Json(model);
        });

        /// <summary>
        /// Saves a planned case. The order is: title, description, then the selected variant's
        /// three text fields, its quick rows, the case attributes and the variant attributes. A
        /// quick-row failure returns after the earlier stores have already run.
        /// </summary>
        [HttpPost("planned-case/{id:int}/detail")]
        [Produces("application/json")]
        public IActionResult PlannedCaseDetailUpdate([FromRoute] int id, [FromBody] PerformedTestsPlannedCaseDetailUpdateRequest request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            var plannedCase = PlannedContent.ResolveCase(project, id);
            if (DBObjectBase.IsNullOrEmpty(plannedCase)) return JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E);

            var updated = PlannedContent.Update(project, user, plannedCase!, request?.Title);
            if (updated.Item == null) return PlannedContentResponse(updated.Code);
            if (request!.DescriptionHtml != null && request.DescriptionHtml != plannedCase!.DescriptionRaw)
            {
                plannedCase.DescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(plannedCase, request.DescriptionHtml);
                plannedCase.Store();
            }

            // The variant is looked up only among this case's own variants. An unmatched
            // SelectedVariantId, such as 0 or another case's variant, gives null and quietly skips
            // every variant-specific write below.
            PlannedTestCaseVariant? variant = plannedCase!.Variants.Cast<PlannedTestCaseVariant>().FirstOrDefault(x => x.ID == request.SelectedVariantId);
            // Store runs only when at least one of the three fields is sent. Each field left null
            // keeps its stored value.
            if (variant != null && (request.PrerequisitesHtml != null || request.TestStepsHtml != null || request.ExpectedResultsHtml != null))
            {
                if (request.PrerequisitesHtml != null) variant.TestCasePrerequisitesDescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(variant, request.PrerequisitesHtml);
                if (request.TestStepsHtml != null) variant.TestCaseTestStepsDescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(variant, request.TestStepsHtml);
                if (request.ExpectedResultsHtml != null) variant.TestCaseExpectedResultsDescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(variant, request.ExpectedResultsHtml);
                variant.Store();
            }
            if (variant != null && request.QuickRows != null)
            {
                // Request rows become TestLibraryQuickRowInput values, and a row with null Cells
                // becomes a row with no cells.
                var quickRows = PlannedVariantContent.ReplaceQuickRows(project, user, plannedCase.ID, variant.ID, request.QuickRows
                    .Select(row => new TestLibraryQuickRowInput(row.Id, (row.Cells ?? []).Select(cell => new TestLibraryQuickCellInput(cell.QuickStyleFieldId, cell.Value)).ToList()))
                    .ToList());
                // On failure the result's Code, converted to a string, is the whole error message.
                if (!quickRows.IsSuccess) return JsonError(quickRows.Code.ToString());
            }
            if (request.DynamicAttributes != null) SavePromotedDynamicAttributes(plannedCase, request.DynamicAttributes);
            // Variant attributes require both a matched variant and a sent list.
            if (variant != null && request.VariantDynamicAttributes != null) SavePromotedDynamicAttributes(variant, request.VariantDynamicAttributes);
            return Json(new { IsSuccess = true, Message = WebUiRes.UiSaved_B3F1BC21 });
        });
    }
}
