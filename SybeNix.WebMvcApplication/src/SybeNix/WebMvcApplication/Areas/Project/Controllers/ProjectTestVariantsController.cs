/*
 * Serves the project's test-variant pages: an HTML index plus JSON endpoints that change variant
 * settings, variants, their values and order, the global default preset, and presets with their
 * value combinations. Every action runs through WithUser, which resolves the current project and
 * user, checks rights and wraps the call in DoCallExceptionWrapped, so failures there become that
 * wrapper's result. Reads pass false and need only the view role; writes pass true and also need
 * the project-settings edit right. OrderedVariants gives the shared variant order that the index,
 * variant save, move and preset detail all build on. Presets are rewritten group by group and
 * value by value.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using VelbeLio;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The project's test variants and their presets: the variant settings, the variants with their values and order,
/// and the presets with their value combinations, handed on to the runtime's TestVariantManager.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/test-variants")]
public sealed class ProjectTestVariantsController : ProjectMvcBaseController
{
    public ProjectTestVariantsController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment, IAppSettings settings, IProjectAppRepositories repositories, IAuthorizationService authorizationService, ILogger<ProjectTestVariantsController> logger, IToastNotification toastNotification, IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching, IAnonymousIdFeature anonymousIdFeature)
        : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
    }

    /// <summary>
    /// A null user gives false before HasRole is called; otherwise the result rests on HasRole with
    /// Administrator and TestManager.
    /// </summary>
    internal static bool CanViewProjectTestVariants(User user) =>
        user != null && user.HasRole(UserRole.Administrator, UserRole.TestManager);

    [HttpGet("")]
    public IActionResult Index() => WithUser(false, (project, user) =>
    {
        // Both lists built here are reused below, so the list rows, the variant names and the
        // preset options share one order.
        var variants = OrderedVariants(project);
        // Presets are sorted by category, then by name; PresetOptions keeps this order and shows
        // each as category › name.
        var presets = project.TestVariantManager.GetAllTestVariantPresets().OrderBy(preset => preset.UICategoryName).ThenBy(preset => preset.Name).ToList();
        // One rights check feeds three flags; the deactivate flag is also false while
        // RawUseTestVariants is off.
        var canManage = new ProjectUserActionsController(project, user).CanEditProjectSettings();
        // For each row, the first flag is false only for the first variant and the second only for
        // the last; with three variants the pairs are (false, true), (true, true), (true, false).
        ViewData["Variants"] = variants.Select((variant, index) => variant.ToInListViewModel(user, index > 0, index < variants.Count - 1)).ToList();
        // GlobalDefaultPresetId is 0 when no global default preset is set, the same value
        // SetDefaultPreset treats as no default.
        return View("~/Areas/Project/Views/ProjectTestVariants/Index.cshtml", new ProjectTestVariantsIndexViewModel
        {
            CanManageProjectSettings = canManage,
            CanChangeTestVariantSettings = canManage,
            CanDeactivateTestVariants = canManage && project.Settings.RawUseTestVariants,
            RawUseTestVariants = project.Settings.RawUseTestVariants,
            UseTestVariants = project.Settings.UseTestVariants,
            TestVariantTreeEntryDisplayName = project.Settings.RawTestVariantTreeEntryDisplayName,
            TestVariantTreeEntryToolTipName = project.Settings.RawTestVariantTreeEntryToolTipName,
            TestVariantListEntryDisplayName = project.Settings.RawTestVariantListEntryDisplayName,
            ApplyingPresetRemovesOtherVariants = project.Settings.ApplyingPresetRemovesOtherVariants,
            GlobalDefaultPresetId = project.TestVariantManager.GlobalDefaultTestVariantPreset?.ID ?? 0,
            PresetOptions = presets.Select(preset => new ProjectTestVariantPresetOptionViewModel { Id = preset.ID, Text = preset.UICategoryName + " › " + preset.Name }).ToList(),
            ExistingVariants = variants.Select(variant => new ProjectTestVariantNameViewModel { Id = variant.ID, Name = variant.Name }).ToList()
        });
    });

    [HttpPost("settings")]
    [Produces("application/json")]
    public IActionResult UpdateSettings([FromBody] ProjectTestVariantSettingsUpdateRequest request) => WithUser(true, (project, user) =>
    {
        // The property-grid provider stores the switches itself, as the desktop's settings grid does.
        var settings = new ProjectSettingsPropertyGridProvider(project);
        // UseTestVariants is always written from the request, while each following field is
        // written only when the request carries it, so a missing field keeps its stored value.
        settings.UseTestVariants = request.UseTestVariants;
        if (request.ApplyingPresetRemovesOtherVariants is bool removes) settings.ApplyingPresetRemovesOtherVariants = removes;
        if (request.TestVariantTreeEntryDisplayName != null) settings.TestVariantTreeEntryDisplayName = request.TestVariantTreeEntryDisplayName;
        if (request.TestVariantTreeEntryToolTipName != null) settings.TestVariantTreeEntryToolTipName = request.TestVariantTreeEntryToolTipName;
        if (request.TestVariantListEntryDisplayName != null) settings.TestVariantListEntryDisplayName = request.TestVariantListEntryDisplayName;
        // All changes made through the provider are then written with a single Store on the
        // project settings.
        project.Settings.Store();
        return Success(WebUiRes.UiSaved_B3F1BC21);
    });

    [HttpPost("deactivate")]
    [Produces("application/json")]
    public IActionResult DeactivateTestVariants() => WithUser(true, (project, user) =>
    {
        // Only the edit right is checked here; the RawUseTestVariants condition that hides the
        // button in Index is not checked again.
        new ProjectVariantsDeactivator(project).DeactivateVariants();
        return Success(WebUiRes.UiSaved_B3F1BC21);
    });

    [HttpPost("save")]
    [Produces("application/json")]
    public IActionResult SaveVariant([FromBody] ProjectTestVariantSaveRequest request) => WithUser(true, (project, user) =>
    {
        var variants = OrderedVariants(project);
        // The normalized lines are used both by the value checks below and by the value loop that
        // writes them.
        var lines = ProjectTestVariantBasicsHelper.NormalizeValueLines(request.ValuesText);
        // Checks run in order: name present, name not used by another variant (the request's own
        // Id is passed so a variant can keep its name), at least one value, no repeated value.
        // Each failure returns JSON with IsSuccess false, not an error status.
        if (!ProjectTestVariantBasicsHelper.HasName(request.Name)) return Error(WebUiRes.UiTheTestVariantNameIsRequired_83E8660B);
        if (!ProjectTestVariantBasicsHelper.IsNameAvailable(request.Name, variants.Select(item => (item.ID, item.Name ?? "")), request.Id))
            return Error(WebUiRes.UiThisCombinationAlreadyExists_BA18574A);
        if (!ProjectTestVariantBasicsHelper.HasValues(lines)) return Error(WebUiRes.UiAtLeastOneValueIsRequired_DF946BBA);
        if (ProjectTestVariantBasicsHelper.HasDuplicateValues(lines)) return Error(WebUiRes.UiTheVariantValuesMustBeUnique_FDA90608);
        // A persisted Id is looked up among the project's variants, and an unknown one returns
        // 404; otherwise a new variant is created.
        TestVariant? variant = ProjectTestVariantBasicsHelper.IsPersistedVariantId(request.Id) ? variants.FirstOrDefault(item => item.ID == request.Id) : project.TestVariantManager.CreateNewTestVariant();
        if (variant == null) return NotFound();
        variant.Name = ProjectTestVariantBasicsHelper.NormalizeName(request.Name);
        // The order position is set only when IsEmpty is true; it comes from the helper over all
        // current positions.
        if (variant.IsEmpty) variant.OrderPosition = ProjectTestVariantBasicsHelper.GetNextOrderPosition(variants.Select(item => item.OrderPosition));
        // The variant is stored before the value loop, which points each value at it.
        variant.Store();
        // As the desktop's variant editor: the values follow the lines by position, the surplus ones are deleted.
        var values = variant.Values.OrderBy(value => value.OrderPosition).ThenBy(value => value.ID).ToList();
        // Existing values are matched to lines by position: with four values and two lines, the
        // last two values in order are deleted and the first two renamed; with two values and
        // three lines, a third value is created.
        foreach (var surplus in values.Skip(lines.Count)) surplus.Delete();
        for (var index = 0; index < lines.Count; index++)
        {
            var value = index < values.Count ? values[index] : project.TestVariantManager.CreateNewTestVariantValue();
            value.TestVariant = variant;
            value.Name = lines[index];
            // Positions are rewritten as 0 to n-1, so any gaps from earlier edits disappear.
            value.OrderPosition = index;
            value.Store();
        }
        // The returned row uses the one-argument ToInListViewModel overload, unlike the rows Index
        // builds with their two flags.
        return Json(new { IsSuccess = true, Message = WebUiRes.UiSaved_B3F1BC21, Model = variant.ToInListViewModel(user) });
    });

    [HttpPost("move")]
    [Produces("application/json")]
    public IActionResult MoveVariant([FromBody] ProjectTestVariantMoveRequest request) => WithUser(true, (project, user) =>
    {
        var variants = OrderedVariants(project);
        var variant = variants.FirstOrDefault(item => item.ID == request.Id);
        if (variant == null) return NotFound();
        // A blank Direction falls back to the MoveUp flag, so clients may send either form.
        var direction = string.IsNullOrWhiteSpace(request.Direction) ? (request.MoveUp ? ProjectTestVariantMoveRequest.UpDirection : ProjectTestVariantMoveRequest.DownDirection) : request.Direction;
        // The helper gets the current order as ID and position pairs; if it finds no target, as
        // when moving past an end, the error is returned and nothing is stored.
        if (!ProjectTestVariantBasicsHelper.TryGetMoveTargetIndex(variant.ID, direction, variants.Select(item => (item.ID, item.OrderPosition)), out var targetIndex))
            return Error(WebUiRes.UiTheTestResultCannotBeMovedAnyFurther_AD17A7EF);
        // The variant is taken out and put back at the target index, then the whole list is
        // renumbered from 0.
        variants.Remove(variant);
        variants.Insert(targetIndex, variant);
        for (var index = 0; index < variants.Count; index++)
        {
            // Only variants whose position changes are stored: with positions 0, 1, 2 and the last
            // moved up, the last two are stored and the first is left untouched.
            if (variants[index].OrderPosition == index) continue;
            variants[index].OrderPosition = index;
            variants[index].Store();
        }
        return Success(WebUiRes.UiSaved_B3F1BC21);
    });

    [HttpPost("delete")]
    [Produces("application/json")]
    public IActionResult DeleteVariant([FromBody] ProjectTestVariantSaveRequest request) => WithUser(true, (project, user) =>
    {
        // The variant is fetched straight from the manager; an IsEmpty result is treated as not
        // found. The remaining variants are not renumbered.
        var variant = project.TestVariantManager.GetTestVariantByID(request.Id);
        if (variant == null || variant.IsEmpty) return NotFound();
        variant.Delete();
        return Success(WebUiRes.UiSaved_B3F1BC21);
    });

    [HttpPost("default-preset")]
    [Produces("application/json")]
    public IActionResult SetDefaultPreset([FromBody] ProjectTestVariantDefaultPresetUpdateRequest request) => WithUser(true, (project, user) =>
    {
        // A PresetId of 0 or less clears the global default; a positive one sets whatever the
        // lookup returns.
        project.TestVariantManager.GlobalDefaultTestVariantPreset = request.PresetId > 0 ? project.TestVariantManager.GetTestVariantPresetByID(request.PresetId) : null;
        project.Settings.Store();
        return Success(WebUiRes.UiDefaultPresetSaved_157E8B10);
    });

    /// <summary>
    /// Applies the preset to every test case of the library, as the desktop's variants window does: each of the
    /// preset's combinations that a test case does not have yet is added to it as a new variant.
    /// </summary>
    [HttpPost("apply-preset")]
    [Produces("application/json")]
    public IActionResult ApplyPreset([FromBody] ProjectTestVariantApplyPresetRequest request) => WithUser(true, (project, user) =>
    {
        var preset = project.TestVariantManager.GetTestVariantPresetByID(request.PresetId);
        // A missing or IsEmpty preset returns an error before any test case is touched.
        if (preset == null || preset.IsEmpty) return Error(WebUiRes.UiNoVariantPresetIsSelected_899958BA);
        var groups = preset.PresetValueGroups.ToList();
        var modified = 0;
        // A local recursive function walks each unit's test cases and then its child units,
        // depth-first.
        void Apply(TestUnit unit)
        {
            foreach (TestCase testCase in unit.ChildTestCases)
            {
                var existing = testCase.Variants.ToList();
                // A group counts as missing when no variant the test case had on entry has the
                // same values; existing is captured before any variant is added here.
                var missing = groups.Where(group => !existing.Any(variant => group.PresetValues.HasSameContent(variant.TestVariantValues))).ToList();
                foreach (var group in missing)
                {
                    // Each new test-case variant is stored before its values, which point at it.
                    var newVariant = project.TestCaseManager.CreateNewTestCaseVariant();
                    newVariant.TestCase = testCase;
                    newVariant.Store();
                    foreach (TestVariantPresetValue presetValue in group.PresetValues)
                    {
                        var newValue = project.TestCaseManager.CreateNewTestCaseVariantValue();
                        newValue.TestCaseVariant = newVariant;
                        newValue.TestVariantValue = presetValue.TestVariantValue;
                        newValue.Store();
                    }
                }
                // The counter counts test cases, not added variants: three cases of which two
                // received variants give 2.
                if (missing.Count > 0) modified++;
            }
            foreach (TestUnit child in unit.ChildTestUnits) Apply(child);
        }
        // The walk starts from every root unit, so each unit below a root is visited through the
        // recursion.
        foreach (TestUnit root in project.TestUnitManager.GetRootTestUnits()) Apply(root);
        return Json(new { IsSuccess = true, Message = WebUiRes.UiSaved_B3F1BC21 + " (" + modified + ")", ModifiedTestCaseCount = modified });
    });

    [HttpGet("preset")]
    [Produces("application/json")]
    public IActionResult GetPresetDetail(int id) => WithUser(false, (project, user) =>
    {
        // An id of 0 or less asks for a new preset, so the editor gets an object from
        // CreateNewTestVariantPreset; IsEmpty then makes Id, category and combinations blank.
        var preset = id > 0 ? project.TestVariantManager.GetTestVariantPresetByID(id) : project.TestVariantManager.CreateNewTestVariantPreset();
        if (preset == null) return NotFound();
        var variants = OrderedVariants(project);
        // Maps each value ID to its variant's ID; ToDictionary throws on a repeated value ID, and
        // WithUser's wrapper handles the exception.
        var variantIdByValueId = variants.SelectMany(variant => variant.Values.Select(value => (value.ID, variant.ID))).ToDictionary(pair => pair.Item1, pair => pair.Item2);
        // Groups are ordered by their IOrderPosition position, then by ID for ties.
        var groups = preset.IsEmpty ? [] : preset.PresetValueGroups.OrderBy(group => ((IOrderPosition)group).OrderPosition).ThenBy(group => group.ID).ToList();
        return Json(new ProjectTestVariantPresetDetailViewModel
        {
            Id = preset.IsEmpty ? 0 : preset.ID,
            Name = preset.Name ?? string.Empty,
            CategoryName = preset.IsEmpty ? string.Empty : preset.UICategoryName,
            CategoryOptions = project.TestVariantManager.GetAllDistinctTestVariantPresetCategoryNames().Where(name => !string.IsNullOrEmpty(name)).Order().ToList(),
            AvailableVariants = variants.Select(variant => new ProjectTestVariantOptionViewModel
            {
                Id = variant.ID,
                Name = variant.Name ?? string.Empty,
                Values = variant.Values.OrderBy(value => value.OrderPosition).Select(value => new ProjectTestVariantValueOptionViewModel { Id = value.ID, Text = value.Name ?? string.Empty }).ToList()
            }).ToList(),
            Combinations = groups.Select(group =>
            {
                // Preset values without a TestVariantValue are dropped from all of the
                // combination's fields.
                var values = group.PresetValues.Cast<TestVariantPresetValue>().Select(value => value.TestVariantValue).Where(value => value != null).ToList();
                // ValuesByVariantId keeps only values whose variant is known and keys them by the
                // variant ID as text; two values of one variant in a group would make ToDictionary
                // throw.
                return new ProjectTestVariantPresetCombinationViewModel
                {
                    Id = group.ID,
                    OrderPosition = ((IOrderPosition)group).OrderPosition,
                    IsPrimary = group.IsPrimary,
                    ValueIds = values.Select(value => value.ID).ToList(),
                    Summary = string.Join(", ", values.Select(value => value.Name)),
                    ValuesByVariantId = values.Where(value => variantIdByValueId.ContainsKey(value.ID))
                        .ToDictionary(value => variantIdByValueId[value.ID].ToString(), value => value.Name ?? string.Empty)
                };
            }).ToList(),
            MaxCombinationCount = project.Settings.TestVariantCombinationsAddMaximumAmount
        });
    });

    [HttpPost("preset/save")]
    [Produces("application/json")]
    public IActionResult SavePreset([FromBody] ProjectTestVariantPresetSaveRequest request) => WithUser(true, (project, user) =>
    {
        // The name and category must contain non-blank text, which makes the Trim calls below
        // safe.
        if (string.IsNullOrWhiteSpace(request.Name)) return Error(WebUiRes.UiThePresetNameIsRequired_7AFB4F07);
        if (string.IsNullOrWhiteSpace(request.CategoryName)) return Error(WebUiRes.UiThePresetCategoryIsRequired_Manual);
        // The same value-to-variant map as in GetPresetDetail checks that each posted value ID
        // belongs to a known variant.
        var variantIdByValueId = OrderedVariants(project).SelectMany(variant => variant.Values.Select(value => (value.ID, variant.ID))).ToDictionary(pair => pair.Item1, pair => pair.Item2);
        var combinations = request.Combinations ?? [];
        // A combination is rejected if it is empty, names an unknown value or, by the helper, has
        // more than one value of one variant; all three give the same message.
        if (combinations.Any(combination => combination.ValueIds.Count == 0 || combination.ValueIds.Any(id => !variantIdByValueId.ContainsKey(id))
                || ProjectTestVariantBasicsHelper.HasMoreThanOneValuePerVariant(combination.ValueIds, variantIdByValueId)))
            return Error(WebUiRes.UiAtLeastOneValueIsRequired_DF946BBA);
        // Each combination is reduced to a key built from its value IDs by the helper; two equal
        // keys reject the whole save.
        if (ProjectTestVariantBasicsHelper.HasDuplicateCombinationKeys(combinations.Select(combination => ProjectTestVariantBasicsHelper.CreateCombinationKey(combination.ValueIds, variantIdByValueId))))
            return Error(WebUiRes.UiThisCombinationAlreadyExists_BA18574A);
        // An Id above 0 must name an existing preset or the call returns 404; otherwise a new
        // preset is created.
        var preset = request.Id > 0 ? project.TestVariantManager.GetTestVariantPresetByID(request.Id) : project.TestVariantManager.CreateNewTestVariantPreset();
        if (preset == null) return NotFound();
        preset.Name = request.Name.Trim();
        preset.UICategoryName = request.CategoryName.Trim();
        // The preset is stored before its groups, which are pointed at it in the loop below.
        preset.Store();
        // As the desktop's preset editor: groups left out are deleted with their values, the others are stored in
        // the posted order with their values written anew; without a primary, the first one becomes primary.
        var groups = preset.PresetValueGroups.ToList();
        // A group whose ID matches no posted combination is deleted, its values first.
        foreach (var removed in groups.Where(group => combinations.All(combination => combination.Id != group.ID)))
        {
            foreach (TestVariantPresetValue value in removed.PresetValues) value.Delete();
            removed.Delete();
        }
        // FindIndex gives -1 when no combination is flagged, and Math.Max turns that into 0; with
        // flags false, true, true the primary is index 1, and only that group keeps the flag.
        var primaryIndex = Math.Max(0, combinations.FindIndex(combination => combination.IsPrimary));
        for (var index = 0; index < combinations.Count; index++)
        {
            // A posted ID above 0 reuses the matching group of this preset; ID 0 or an ID not
            // among its groups creates a new group.
            var group = groups.FirstOrDefault(item => item.ID == combinations[index].Id && combinations[index].Id > 0) ?? project.TestVariantManager.CreateNewTestVariantPresetValueGroup();
            group.Preset = preset;
            group.IsPrimary = index == primaryIndex;
            ((IOrderPosition)group).OrderPosition = index;
            // The group is stored before its old values are deleted and new ones are created from
            // the posted IDs, in posted order.
            group.Store();
            foreach (TestVariantPresetValue old in group.PresetValues) old.Delete();
            foreach (var valueId in combinations[index].ValueIds)
            {
                var value = project.TestVariantManager.CreateNewTestVariantPresetValue();
                value.TestVariantPresetValueGroup = group;
                // Each value ID was checked against the variant map above, so the lookup is for a
                // value of a known variant.
                value.TestVariantValue = project.TestVariantManager.GetTestVariantValueByID(valueId);
                value.Store();
            }
        }
        // The preset's ID is returned so the client can address a newly created preset.
        return Json(new { IsSuccess = true, Message = WebUiRes.UiSaved_B3F1BC21, Id = preset.ID });
    });

    [HttpPost("preset/clone")]
    [Produces("application/json")]
    public IActionResult ClonePreset([FromBody] ProjectTestVariantApplyPresetRequest request) => WithUser(true, (project, user) =>
    {
        var preset = project.TestVariantManager.GetTestVariantPresetByID(request.PresetId);
        if (preset == null || preset.IsEmpty) return Error(WebUiRes.UiNoVariantPresetIsSelected_899958BA);
        // The response carries the clone's ID, not the source preset's ID.
        return Json(new { IsSuccess = true, Message = WebUiRes.UiSaved_B3F1BC21, Id = preset.DeepClone().ID });
    });

    [HttpPost("preset/delete")]
    [Produces("application/json")]
    public IActionResult DeletePreset([FromBody] ProjectTestVariantApplyPresetRequest request) => WithUser(true, (project, user) =>
    {
        var preset = project.TestVariantManager.GetTestVariantPresetByID(request.PresetId);
        // A missing or IsEmpty preset gives an error instead of a delete.
        if (preset == null || preset.IsEmpty) return Error(WebUiRes.UiNoVariantPresetIsSelected_899958BA);
        preset.Delete();
        return Success(WebUiRes.UiSaved_B3F1BC21);
    });

    /// <summary>
    /// Ordering by position, then by ID, keeps ties in a stable order for the list, move targets
    /// and preset options.
    /// </summary>
    private static List<TestVariant> OrderedVariants(Runtime.Code.BusinessLogic.Projects.Project project) =>
        project.TestVariantManager.GetAllTestVariants().OrderBy(variant => variant.OrderPosition).ThenBy(variant => variant.ID).ToList();

    /// <summary>
    /// Success and Error both answer with HTTP 200; the client tells them apart by IsSuccess.
    /// </summary>
    private IActionResult Success(string message) => Json(new { IsSuccess = true, Message = message });

    private IActionResult Error(string message) => Json(new { IsSuccess = false, Message = message });

    /// <summary>
    /// Viewing needs the role of <see cref="CanViewProjectTestVariants"/>; a change also needs the right to edit the
    /// project settings.
    /// </summary>
    private IActionResult WithUser(bool change, Func<Runtime.Code.BusinessLogic.Projects.Project, User, IActionResult> action) => DoCallExceptionWrapped(() =>
    {
        // Checks run in order: project, then user, then rights; the first failure decides the
        // response and the action is not run.
        var project = this.GetCurrentProject();
        if (project == null) return this.ProjectNotFound();
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return this.UserNotFound();
        // A view-only call needs just the role; a change also builds ProjectUserActionsController
        // and asks for the project-settings edit right.
        if (!CanViewProjectTestVariants(user) || (change && !new ProjectUserActionsController(project, user).CanEditProjectSettings()))
            return this.HttpForbiddenResult();
        return action(project, user);
    });
}
