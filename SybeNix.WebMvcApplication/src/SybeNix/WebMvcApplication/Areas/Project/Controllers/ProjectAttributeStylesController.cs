/*
 * Serves the project area's page and JSON endpoints for managing attribute styles and the ordered
 * fields inside them: listing, detail, create/update, delete and reordering. Every action first
 * resolves the current project and user, then checks view rights and, for changes, edit rights,
 * and only then touches the project's AttributeManager. Field changes flow from a save request
 * through ApplyFieldSettings into the field's DynamicSettings, and on the way back
 * ApplySpecificFieldModel reads the typed FieldInfo into the same view model properties. After a
 * field is saved, deleted or moved, the style's OrderPosition values are rewritten to 0..n-1 and
 * the response carries both a refreshed detail model and a refreshed list row, so the client can
 * update both views at once. Usage counts come from direct COUNT queries against the project
 * database, skipping tables that are not present.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using SybeNix.WebMvcApplication.Localization;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Requires the "project" authorization policy for every action; all routes below hang off the
    /// "project/attribute-styles" prefix.
    /// </summary>
    [Authorize(Policy = "project")]
    [Route("project/attribute-styles")]
    [Area("Project")]
    public sealed class ProjectAttributeStylesController : ProjectMvcBaseController
    {
        /// <summary>
        /// Joins list items (drop-down or menu entries) into one DynamicSettings string; the client
        /// edits the same items one per line.
        /// </summary>
        private const string DynamicSettingListSeparator = "##--##";

        /// <summary>
        /// Takes no dependencies of its own; every service is handed on to
        /// ProjectMvcBaseController.
        /// </summary>
        public ProjectAttributeStylesController(
            IHttpContextAccessor httpContextAccessor,
            RuntimeWebMain.Services.IAppEnvironment environment,
            RuntimeWebMain.Services.IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectAttributeStylesController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            RuntimeWebMain.Services.IMemoryCaching memoryCaching,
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
        /// Renders the full page; a caller without view rights gets the HTML forbidden result here,
        /// unlike the JSON actions, which answer with JsonForbidden.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            // The project, user and permission checks below repeat in every action, in this order,
            // because each later step needs the object found by the one before.
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                if (!CanViewProjectAttributeStyles(project, user))
                    return HttpForbiddenResult();

                return View(
                    "~/Areas/Project/Views/ProjectAttributeStyles/Index.cshtml",
                    CreateIndexModel(project, user));
            });
        }

        /// <summary>
        /// Feeds the style grid; it accepts both GET and POST so the DevExtreme data source can
        /// send its load options either way.
        /// </summary>
        [HttpGet("load")]
        [HttpPost("load")]
        [Produces("application/json")]
        public IActionResult LoadAttributeStyles(DataSourceLoadOptions loadOption)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                if (!CanViewProjectAttributeStyles(project, user))
                    return JsonForbidden();

                // Sorts in memory by category, then name, both case-insensitive in the current
                // culture, with ID last so styles sharing a category and name keep a stable order.
                var styles = project.AttributeManager.GetAllAttributeStyles()
                    .OrderBy(x => x.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
                    .ThenBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
                    .ThenBy(x => x.ID)
                    .Select(style => CreateStyleInListModel(project, style))
                    .ToList();

                // DataSourceLoader applies the client's filter, sort and paging options to the
                // already-built list of row models.
                return Json(DataSourceLoader.Load(styles, loadOption));
            });
        }

        /// <summary>
        /// Returns one style with its fields for the detail panel, wrapped as { success, data }.
        /// </summary>
        [HttpGet("detail")]
        [Produces("application/json")]
        public IActionResult GetDetail(int id)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                if (!CanViewProjectAttributeStyles(project, user))
                    return JsonForbidden();

                // An id of zero or less means the client is opening a new style, so an empty
                // detail model is returned with success rather than a not-found error.
                if (id <= 0)
                {
                    return Json(new
                    {
                        success = true,
                        data = new ProjectAttributeStyleDetailViewModel()
                    });
                }

                var style = project.AttributeManager.GetAttributeStyleByID(id);
                if (style == null)
                    return JsonError(WebUiRes.UiTheAttributeStyleWasNotFound_Manual);

                var detail = CreateStyleDetailModel(project, style, user.ProjectSettings.ShowInformationTabPages);
                // Users who cannot edit styles do not receive stored connection passwords.
                if (!CanManageProjectAttributeStyles(project, user))
                {
                    foreach (var fieldModel in detail.Fields)
                        fieldModel.ConnectionStringPassword = string.Empty;
                }

                return Json(new
                {
                    success = true,
                    data = detail
                });
            });
        }

        /// <summary>
        /// Creates a field (request.Id of 0 or less) or updates an existing one, then returns the
        /// refreshed style detail and list row.
        /// </summary>
        [HttpPost("save-field")]
        [Produces("application/json")]
        public IActionResult SaveField([FromBody] ProjectAttributeStyleFieldSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                // Changing data needs both rights; the view check is kept even though edit rights
                // come from a separate source.
                if (!CanViewProjectAttributeStyles(project, user) || !CanManageProjectAttributeStyles(project, user))
                    return JsonForbidden();

                // A missing body or a non-positive StyleId is reported as a missing style, before
                // any lookup is tried.
                if (request == null || request.StyleId <= 0)
                    return JsonError(WebUiRes.UiTheAttributeStyleWasNotFound_Manual);

                var style = project.AttributeManager.GetAttributeStyleByID(request.StyleId);
                if (style == null)
                    return JsonError(WebUiRes.UiTheAttributeStyleWasNotFound_Manual);

                var normalizedName = NormalizeName(request.Name);
                if (string.IsNullOrWhiteSpace(normalizedName))
                    return JsonError(WebUiRes.UiTheAttributeStyleFieldNameIsRequired_Manual);

                // The field type arrives as the enum member's name and is parsed ignoring case, so
                // "checkbox" and "CheckBox" both match; an unknown name stops the save before
                // anything is stored.
                if (!Enum.TryParse<AttributeStyleFieldType>(request.FieldType, true, out var fieldType))
                    return JsonError(WebUiRes.UiSelectAnAttributeStyleFieldType_Manual);

                // Runs on the style before any field is fetched or created and linked to it.
                style.StoreIfEmpty();

                // A positive Id loads the existing field; otherwise a new, not yet stored field is
                // created.
                var field = request.Id > 0
                    ? project.AttributeManager.GetAttributeStyleFieldByID(request.Id)
                    : project.AttributeManager.CreateNewAttributeStyleField();

                if (request.Id > 0 && field == null)
                    return JsonError(WebUiRes.UiTheAttributeStyleFieldWasNotFound_Manual);

                // A field that belongs to a different style is answered as not found, so a request
                // cannot move a field into another style by naming a different StyleId.
                if (request.Id > 0 && field.AttributeStyle?.ID != style.ID)
                    return JsonError(WebUiRes.UiTheAttributeStyleFieldWasNotFound_Manual);

                // Read before Store so that only a field that has never been stored gets an
                // end-of-list position; existing fields keep their place.
                var isNew = field.ID <= 0;
                field.AttributeStyle = style;
                field.Name = normalizedName;
                field.FieldType = fieldType;
                if (isNew)
                    field.OrderPosition = GetNextFieldOrderPosition(style);

                // FieldType was assigned just above, so the type-specific branches in
                // ApplyFieldSettings follow the new type, not the one stored before.
                ApplyFieldSettings(field, request);
                field.Store();

                // Compacts the positions after the save, for example 0, 1, 5 become 0, 1, 2.
                ReindexFields(style);

                // Reloads the style so the response reflects the stored fields; if the lookup
                // returns null, the in-memory style is used instead.
                var savedStyle = project.AttributeManager.GetAttributeStyleByID(style.ID) ?? style;

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiAttributeStyleFieldSaved_Manual,
                    detail = CreateStyleDetailModel(project, savedStyle, user.ProjectSettings.ShowInformationTabPages),
                    styleRow = CreateStyleInListModel(project, savedStyle)
                });
            });
        }

        /// <summary>
        /// Deletes one field (FieldId) and/or several (FieldIds) from a single style.
        /// </summary>
        [HttpPost("delete-field")]
        [Produces("application/json")]
        public IActionResult DeleteField([FromBody] ProjectAttributeStyleFieldIdRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                if (!CanViewProjectAttributeStyles(project, user) || !CanManageProjectAttributeStyles(project, user))
                    return JsonForbidden();

                if (request == null || request.StyleId <= 0)
                    return JsonError(WebUiRes.UiTheAttributeStyleFieldWasNotFound_Manual);

                var style = project.AttributeManager.GetAttributeStyleByID(request.StyleId);
                if (style == null)
                    return JsonError(WebUiRes.UiTheAttributeStyleFieldWasNotFound_Manual);

                // Merges the single id and the array, dropping non-positive ids and duplicates;
                // for example FieldId 4 with FieldIds [4, 7, 0] gives [4, 7].
                var requestedFieldIds = new System.Collections.Generic.List<int>();
                if (request.FieldId > 0)
                    requestedFieldIds.Add(request.FieldId);
                requestedFieldIds.AddRange((request.FieldIds ?? Array.Empty<int>()).Where(id => id > 0));
                requestedFieldIds = requestedFieldIds.Distinct().ToList();

                if (requestedFieldIds.Count <= 0)
                    return JsonError(WebUiRes.UiTheAttributeStyleFieldWasNotFound_Manual);

                // Only fields of the named style are matched, so an id from another style leaves
                // the counts unequal below.
                var fieldsToDelete = style.Fields
                    .Where(field => requestedFieldIds.Contains(field.ID))
                    .ToList();

                // If any requested id is not a field of this style, the request fails before a
                // single field is deleted.
                if (fieldsToDelete.Count != requestedFieldIds.Count)
                    return JsonError(WebUiRes.UiTheAttributeStyleFieldWasNotFound_Manual);

                foreach (var field in fieldsToDelete)
                    field.Delete();

                // Closes the gaps left by the deleted fields so positions run 0..n-1 again.
                ReindexFields(style);

                var savedStyle = project.AttributeManager.GetAttributeStyleByID(style.ID) ?? style;

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiAttributeStyleFieldDeleted_Manual,
                    detail = CreateStyleDetailModel(project, savedStyle, user.ProjectSettings.ShowInformationTabPages),
                    styleRow = CreateStyleInListModel(project, savedStyle)
                });
            });
        }

        /// <summary>
        /// Moves one field first, last, up or down within its style; an impossible move (already at
        /// the edge, unknown direction) changes nothing and still returns success with the current
        /// detail.
        /// </summary>
        [HttpPost("move-field")]
        [Produces("application/json")]
        public IActionResult MoveField([FromBody] ProjectAttributeStyleFieldMoveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                if (!CanViewProjectAttributeStyles(project, user) || !CanManageProjectAttributeStyles(project, user))
                    return JsonForbidden();

                if (request == null || request.StyleId <= 0 || request.FieldId <= 0)
                    return JsonError(WebUiRes.UiTheAttributeStyleFieldWasNotFound_Manual);

                var style = project.AttributeManager.GetAttributeStyleByID(request.StyleId);
                var field = project.AttributeManager.GetAttributeStyleFieldByID(request.FieldId);
                // Fails when the style is missing, the field is missing or the field belongs to
                // another style, all reported as a missing field.
                if (style == null || field?.AttributeStyle?.ID != style.ID)
                    return JsonError(WebUiRes.UiTheAttributeStyleFieldWasNotFound_Manual);

                // The direction text takes precedence over the MoveUp flag; see
                // GetProjectAttributeStyleFieldMoveDirection.
                MoveFieldWithinStyle(style, field.ID, GetProjectAttributeStyleFieldMoveDirection(request));

                var savedStyle = project.AttributeManager.GetAttributeStyleByID(style.ID) ?? style;

                return Json(new
                {
                    success = true,
                    detail = CreateStyleDetailModel(project, savedStyle, user.ProjectSettings.ShowInformationTabPages),
                    styleRow = CreateStyleInListModel(project, savedStyle)
                });
            });
        }

        /// <summary>
        /// Writes the request into the field's DynamicSettings as strings or numbers; common keys
        /// are always written, type-specific keys only for the matching FieldType, and entries for
        /// other types are not removed here.
        /// </summary>
        private static void ApplyFieldSettings(AttributeStyleField field, ProjectAttributeStyleFieldSaveRequest request)
        {
            var dynamicSettings = field.DynamicSettings;

            // Flags are stored as "1" or "0" via ToDynamicBool.
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.IsRequired)] = ToDynamicBool(request.IsRequired);
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.AllowMultipleInstances)] = ToDynamicBool(request.AllowMultipleInstances);
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.IsPromoted)] = ToDynamicBool(request.IsPromoted);
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.ShowEverywhere)] = ToDynamicBool(request.ShowEverywhere);
            // The request's ShowInLists value is written under the literal key
            // "IsDisplayedInLists"; CreateFieldModel reads it back through fieldInfo.ShowInLists.
            dynamicSettings["IsDisplayedInLists"] = ToDynamicBool(request.ShowInLists);
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.ShowPromotionTextLabel)] = ToDynamicBool(request.ShowPromotionTextLabel);
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.UsePromotionTextLabelSpace)] = ToDynamicBool(request.UsePromotionTextLabelSpace);
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.PromotionTextLabel)] = NormalizeValue(request.PromotionTextLabel);
            // DefaultValue is kept as sent, without trimming, unlike the label texts.
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.DefaultValue)] = request.DefaultValue ?? string.Empty;
            // Non-positive values fall back to a grid width of 75 and a height of 1 line; for
            // example 0 and -3 are stored as 75 and 1.
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.DefaultWidthInGrids)] = request.DefaultWidthInGrids <= 0 ? 75 : request.DefaultWidthInGrids;
            dynamicSettings[nameof(AttributeStyleFieldTypeInfoBase.HeightInLines)] = request.HeightInLines <= 0 ? 1 : request.HeightInLines;

            // Both drop-down kinds store their items as one string joined by
            // DynamicSettingListSeparator.
            if (field.FieldType is AttributeStyleFieldType.DropDownList or AttributeStyleFieldType.MultiSelectDropDown)
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoDropDownList.DropDownItems)] = NormalizeSeparatedListItems(request.DropDownItemsText);

            if (field.FieldType == AttributeStyleFieldType.DropDownList)
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoDropDownList.TextEnterable)] = ToDynamicBool(request.TextEnterable);

            // Check boxes and both hyperlink kinds share the LabelText key.
            if (field.FieldType is
                AttributeStyleFieldType.CheckBox or
                AttributeStyleFieldType.HyperLink or
                AttributeStyleFieldType.EditableHyperLink)
            {
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoCheckBox.LabelText)] = NormalizeValue(request.LabelText);
            }

            if (field.FieldType is AttributeStyleFieldType.HyperLink or AttributeStyleFieldType.EditableHyperLink)
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoHyperLink.Url)] = NormalizeValue(request.Url);

            if (field.FieldType == AttributeStyleFieldType.NumericIntegerUpDown)
            {
                // If the maximum is below the minimum, it is raised to the minimum: Min 10, Max 5
                // is stored as 10 and 10.
                var minValue = request.MinValue;
                var maxValue = request.MaxValue;
                if (maxValue < minValue)
                    maxValue = minValue;

                dynamicSettings[nameof(AttributeStyleFieldTypeInfoNumericIntegerUpDown.MinValue)] = minValue;
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoNumericIntegerUpDown.MaxValue)] = maxValue;
            }

            if (field.FieldType == AttributeStyleFieldType.TextBoxSingleLine)
            {
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoTextBoxSingleLine.HistoryOfDistinctValues)] = ToDynamicBool(request.HistoryOfDistinctValues);
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoTextBoxSingleLine.AllowMarkdownInterpretation)] = ToDynamicBool(request.AllowMarkdownInterpretation);
            }

            if (field.FieldType == AttributeStyleFieldType.Button)
            {
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoButton.ButtonText)] = NormalizeValue(request.ButtonText);
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoButton.ActionUrl)] = NormalizeValue(request.ActionUrl);
                // A negative button width is stored as 0; positive values pass through.
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoButton.ButtonWidth)] = request.ButtonWidth < 0 ? 0 : request.ButtonWidth;
            }

            if (field.FieldType == AttributeStyleFieldType.Menu)
            {
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoMenu.MenuItems)] = NormalizeSeparatedListItems(request.MenuItemsText);
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoMenu.ButtonText)] = NormalizeValue(request.ButtonText);
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoMenu.ButtonWidth)] = request.ButtonWidth < 0 ? 0 : request.ButtonWidth;
            }

            // The SQL text, connection string and password are stored as sent, with null turned
            // into an empty string and no trimming.
            if (field.FieldType == AttributeStyleFieldType.ReadOnlyTextBoxSingleLineSqlSource)
            {
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource.SqlQuery)] = request.SqlQuery ?? string.Empty;
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource.ConnectionString)] = request.ConnectionString ?? string.Empty;
                dynamicSettings[nameof(AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource.ConnectionStringPassword)] = request.ConnectionStringPassword ?? string.Empty;
            }
        }

        /// <summary>
        /// Splits on CRLF, LF or CR, trims each line and drops blank ones, then joins with the
        /// separator; "a\r\n b \n\n c" becomes "a##--##b##--##c", and null or empty input gives an
        /// empty string.
        /// </summary>
        private static string NormalizeSeparatedListItems(string? value)
        {
            var separator = DynamicSettingListSeparator;
            return string.Join(
                separator,
                (value ?? string.Empty)
                    .Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                    .Select(x => x.Trim())
                    .Where(x => !string.IsNullOrWhiteSpace(x)));
        }

        /// <summary>
        /// Encodes a flag the way DynamicSettings stores it: "1" for true, "0" for false.
        /// </summary>
        private static string ToDynamicBool(bool value)
        {
            return value ? "1" : "0";
        }

        /// <summary>
        /// Null becomes empty and surrounding whitespace is removed; used for style names,
        /// categories and field names, including the duplicate-name check.
        /// </summary>
        private static string NormalizeName(string? name)
        {
            return (name ?? string.Empty).Trim();
        }

        /// <summary>
        /// Same trimming as NormalizeName, used for the free-text settings values.
        /// </summary>
        private static string NormalizeValue(string? value)
        {
            return (value ?? string.Empty).Trim();
        }

        /// <summary>
        /// Answers with HTTP 200 and success = false, so clients must check the success flag rather
        /// than the status code.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new
            {
                success = false,
                message = message
            });
        }

        /// <summary>
        /// Unlike JsonError, this sets status 403 while still sending the { success, message }
        /// shape.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(
                StatusCodes.Status403Forbidden,
                new
                {
                    success = false,
                    message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
                });
        }

        /// <summary>
        /// View rights for styles are the same as view rights for the project settings.
        /// </summary>
        internal static bool CanViewProjectAttributeStyles(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return ProjectSettingsController.CanViewProjectSettings(user);
        }

        /// <summary>
        /// Edit rights come from ProjectUserActionsController for this project and user.
        /// </summary>
        internal static bool CanManageProjectAttributeStyles(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectUserActionsController(project, user).CanEditAttributeStyles();
        }

        /// <summary>
        /// Builds the page model: the edit flag, the project setting for whether attributes are
        /// enabled, and the field type choices.
        /// </summary>
        private static ProjectAttributeStylesIndexViewModel CreateIndexModel(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectAttributeStylesIndexViewModel
            {
                CanManageAttributeStyles = CanManageProjectAttributeStyles(project, user),
                AttributesEnabled = project.Settings.SettingsAttributeStyles.AttributesEnabled,
                FieldTypeOptions = CreateFieldTypeOptions()
            };
        }

        private static System.Collections.Generic.List<ProjectAttributeStyleFieldTypeOptionViewModel> CreateFieldTypeOptions()
        {
            // Offers every defined enum value once. The value's own name is what SaveField parses
            // back, without regard to case.
            return Enum.GetValues<AttributeStyleFieldType>().Distinct()
                .Select(x => new ProjectAttributeStyleFieldTypeOptionViewModel
                {
                    FieldType = x.DeclaredName(),
                    Text = x.GetEnumDescription(true)
                })
                .ToList();
        }

        /// <summary>
        /// Builds one grid row; DisplayName is "Category / Name", or just the name when the
        /// category is blank, and UsageCount runs database counts for every field of the style.
        /// </summary>
        private static ProjectAttributeStyleInListViewModel CreateStyleInListModel(Runtime.Code.BusinessLogic.Projects.Project project, AttributeStyle style)
        {
            var fields = style.Fields.ToList();
            var categoryName = style.UICategoryName ?? string.Empty;
            var name = style.Name ?? string.Empty;

            return new ProjectAttributeStyleInListViewModel
            {
                Id = style.ID,
                Name = name,
                CategoryName = categoryName,
                DisplayName = string.IsNullOrWhiteSpace(categoryName)
                    ? name
                    : categoryName + " / " + name,
                FieldCount = fields.Count,
                UsageCount = CountAttributeStyleUsage(project, style.ID, fields)
            };
        }

        /// <summary>
        /// Builds the detail model with fields in display order; the first field gets no move-up
        /// flags and the last no move-down flags, so with three fields only the middle one can move
        /// both ways.
        /// </summary>
        private static ProjectAttributeStyleDetailViewModel CreateStyleDetailModel(Runtime.Code.BusinessLogic.Projects.Project project, AttributeStyle style, bool showInformation)
        {
            // OrderPosition with ID as tie-breaker is the same ordering that ReindexFields and
            // MoveFieldWithinStyle use, so indexes here match the positions those methods write.
            var fields = style.Fields.OrderBy(x => x.OrderPosition).ThenBy(x => x.ID).ToList();
            var descriptionRaw = style.DescriptionRaw ?? string.Empty;

            return new ProjectAttributeStyleDetailViewModel
            {
                Id = style.ID,
                Name = style.Name ?? string.Empty,
                CategoryName = style.UICategoryName ?? string.Empty,
                DescriptionRaw = descriptionRaw,
                DescriptionHtml = project.CheckPreventXss(descriptionRaw),
                PromotionDisplayColumnCount = style.AdvancedSettings.PromotionDisplayColumnCount,
                UsageCount = CountAttributeStyleUsage(project, style.ID, fields),
                InformationItems = CreateInformationItems(style, showInformation),
                Fields = fields.Select((field, index) => CreateFieldModel(project, field, index > 0, index < fields.Count - 1, showInformation)).ToList()
            };
        }

        /// <summary>
        /// Produces the information tab rows for a style or a field; when the user has that tab
        /// turned off, no property grid is built and the list is empty.
        /// </summary>
        private static System.Collections.Generic.List<ProjectAttributeStyleInformationItemViewModel> CreateInformationItems(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase infoProvider, bool showInformation)
        {
            if (!showInformation)
                return new System.Collections.Generic.List<ProjectAttributeStyleInformationItemViewModel>();

            // The object fills the property table itself; names and values are then read back from
            // its Properties and PropValues.
            var propertyTable = new ExtendedPropertyTable();

            infoProvider.AddToPropertyGrid(propertyTable);

            return propertyTable.Properties
                .Cast<PropertySpec>()
                .Where(property => !string.IsNullOrWhiteSpace(property.Name))
                .Select(property =>
                {
                    var propertyName = property.Name ?? string.Empty;

                    // A property without a stored value leaves value null, which
                    // FormatInformationValue turns into an empty string.
                    propertyTable.PropValues.TryGetValue(propertyName, out var value);

                    return new ProjectAttributeStyleInformationItemViewModel
                    {
                        Group = string.IsNullOrWhiteSpace(property.Category)
                            ? WebUiRes.UiStandard_9B297F1A
                            : property.Category ?? string.Empty,
                        Key = propertyName,
                        Value = FormatInformationValue(value),
                        ToolTip = property.Description ?? string.Empty
                    };
                })
                .Where(item => !string.IsNullOrWhiteSpace(item.Key))
                .ToList();
        }

        /// <summary>
        /// Turns an information value into display text in the current UI culture.
        /// </summary>
        private static string FormatInformationValue(object? value)
        {
            if (value == null)
                return string.Empty;

            // Dates at DateTime.MinValue or MaxValue count as unset and are shown empty.
            if (value is DateTime dateTime && dateTime > DateTime.MinValue && dateTime < DateTime.MaxValue)
                return dateTime.ToString("g", System.Globalization.CultureInfo.CurrentUICulture);

            if (value is DateTime)
                return string.Empty;

            // Numbers and other formattable values use the UI culture; anything else falls back to
            // ToString.
            if (value is IFormattable formattable)
                return formattable.ToString(null, System.Globalization.CultureInfo.CurrentUICulture) ?? string.Empty;

            return value.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Maps a field to its view model: common settings from FieldInfo first, then the
        /// type-specific ones in ApplySpecificFieldModel.
        /// </summary>
        private static ProjectAttributeStyleFieldViewModel CreateFieldModel(
            Runtime.Code.BusinessLogic.Projects.Project project,
            AttributeStyleField field,
            bool canMoveUp,
            bool canMoveDown,
            bool showInformation)
        {
            var fieldInfo = field.FieldInfo;
            // CanMoveFirst follows canMoveUp and CanMoveLast follows canMoveDown, since a field
            // that can step up can also jump to the top.
            var model = new ProjectAttributeStyleFieldViewModel
            {
                Id = field.ID,
                StyleId = field.AttributeStyle?.ID ?? 0,
                Name = field.Name ?? string.Empty,
                OrderPosition = field.OrderPosition,
                FieldType = field.FieldType.DeclaredName(),
                TypeText = field.UserReadableFieldType,
                InformationItems = CreateInformationItems(field, showInformation),
                CanMoveFirst = canMoveUp,
                CanMoveUp = canMoveUp,
                CanMoveDown = canMoveDown,
                CanMoveLast = canMoveDown,
                UsageCount = CountAttributeStyleFieldUsage(project, field.ID),
                IsRequired = fieldInfo.IsRequired,
                AllowMultipleInstances = fieldInfo.AllowMultipleInstances,
                IsPromoted = fieldInfo.IsPromoted,
                ShowEverywhere = fieldInfo.ShowEverywhere,
                ShowInLists = fieldInfo.ShowInLists,
                ShowPromotionTextLabel = fieldInfo.ShowPromotionTextLabel,
                UsePromotionTextLabelSpace = fieldInfo.UsePromotionTextLabelSpace,
                PromotionTextLabel = fieldInfo.PromotionTextLabel ?? string.Empty,
                DefaultValue = fieldInfo.DefaultValue ?? string.Empty,
                DefaultWidthInGrids = fieldInfo.DefaultWidthInGrids,
                HeightInLines = fieldInfo.HeightInLines,
            };

            // Runs after the common properties so the type-specific values are added to the same
            // model.
            ApplySpecificFieldModel(model, field);
            return model;
        }

        /// <summary>
        /// Copies the settings of each field type from its typed FieldInfo; the cast for each case
        /// assumes FieldInfo matches FieldType.
        /// </summary>
        private static void ApplySpecificFieldModel(ProjectAttributeStyleFieldViewModel model, AttributeStyleField field)
        {
            switch (field.FieldType)
            {
                case AttributeStyleFieldType.TextBoxSingleLine:
                    {
                        var info = (AttributeStyleFieldTypeInfoTextBoxSingleLine)field.FieldInfo;
                        model.HistoryOfDistinctValues = info.HistoryOfDistinctValues;
                        model.AllowMarkdownInterpretation = info.AllowMarkdownInterpretation;
                        break;
                    }

                case AttributeStyleFieldType.NumericIntegerUpDown:
                    {
                        var info = (AttributeStyleFieldTypeInfoNumericIntegerUpDown)field.FieldInfo;
                        model.MinValue = info.MinValue;
                        model.MaxValue = info.MaxValue;
                        break;
                    }

                case AttributeStyleFieldType.CheckBox:
                    {
                        var info = (AttributeStyleFieldTypeInfoCheckBox)field.FieldInfo;
                        model.LabelText = info.LabelText ?? string.Empty;
                        break;
                    }

                case AttributeStyleFieldType.DropDownList:
                    {
                        var info = (AttributeStyleFieldTypeInfoDropDownList)field.FieldInfo;
                        // Items are joined one per line, blank ones skipped, which is the text
                        // form NormalizeSeparatedListItems reads back on save.
                        model.DropDownItemsText = string.Join(Environment.NewLine, info.DropDownItems.Where(x => !string.IsNullOrWhiteSpace(x)));
                        model.TextEnterable = info.TextEnterable;
                        break;
                    }

                case AttributeStyleFieldType.MultiSelectDropDown:
                    {
                        var info = (AttributeStyleFieldTypeInfoMultiSelectDropDownList)field.FieldInfo;
                        model.DropDownItemsText = string.Join(Environment.NewLine, info.DropDownItems.Where(x => !string.IsNullOrWhiteSpace(x)));
                        break;
                    }

                case AttributeStyleFieldType.HyperLink:
                    {
                        var info = (AttributeStyleFieldTypeInfoHyperLink)field.FieldInfo;
                        model.LabelText = info.LabelText ?? string.Empty;
                        model.Url = info.Url ?? string.Empty;
                        break;
                    }

                case AttributeStyleFieldType.EditableHyperLink:
                    {
                        var info = (AttributeStyleFieldTypeInfoEditableHyperLink)field.FieldInfo;
                        model.LabelText = info.LabelText ?? string.Empty;
                        model.Url = info.Url ?? string.Empty;
                        break;
                    }

                case AttributeStyleFieldType.Menu:
                    {
                        var info = (AttributeStyleFieldTypeInfoMenu)field.FieldInfo;
                        model.MenuItemsText = string.Join(Environment.NewLine, info.MenuItems.Where(x => !string.IsNullOrWhiteSpace(x)));
                        model.ButtonText = info.ButtonText ?? string.Empty;
                        model.ButtonWidth = info.ButtonWidth;
                        break;
                    }

                case AttributeStyleFieldType.Button:
                    {
                        var info = (AttributeStyleFieldTypeInfoButton)field.FieldInfo;
                        model.ButtonText = info.ButtonText ?? string.Empty;
                        model.ActionUrl = info.ActionUrl ?? string.Empty;
                        model.ButtonWidth = info.ButtonWidth;
                        break;
                    }

                case AttributeStyleFieldType.ReadOnlyTextBoxSingleLineSqlSource:
                    {
                        var info = (AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource)field.FieldInfo;
                        model.SqlQuery = info.SqlQuery ?? string.Empty;
                        model.ConnectionString = info.ConnectionString ?? string.Empty;
                        model.ConnectionStringPassword = info.ConnectionStringPassword ?? string.Empty;
                        break;
                    }

                // Defined types without extra settings leave the model as it is; only a value
                // outside the enum throws.
                default:
                    if (!Enum.IsDefined(field.FieldType))
                        throw new ArgumentOutOfRangeException();
                    break;
            }
        }

        /// <summary>
        /// Returns one past the highest position, or 0 for a style without fields; positions 0, 1,
        /// 4 give 5.
        /// </summary>
        private static int GetNextFieldOrderPosition(AttributeStyle style)
        {
            var fields = style.Fields.ToList();
            return fields.Count == 0 ? 0 : fields.Max(x => x.OrderPosition) + 1;
        }

        /// <summary>
        /// Rewrites every field's position to its index in display order and stores each field,
        /// including ones whose position did not change.
        /// </summary>
        private static void ReindexFields(AttributeStyle style)
        {
            var fields = style.Fields.OrderBy(x => x.OrderPosition).ThenBy(x => x.ID).ToList();
            for (var index = 0; index < fields.Count; index++)
            {
                fields[index].OrderPosition = index;
                fields[index].Store();
            }
        }

        /// <summary>
        /// Prefers the explicit Direction text; with none given, the MoveUp flag picks "up" or
        /// otherwise "down".
        /// </summary>
        private static string GetProjectAttributeStyleFieldMoveDirection(ProjectAttributeStyleFieldMoveRequest request)
        {
            if (!string.IsNullOrWhiteSpace(request.Direction))
                return request.Direction!;

            return request.MoveUp ? "up" : "down";
        }

        /// <summary>
        /// Moves a field by removing it and inserting it at the target index, then renumbers all
        /// positions 0..n-1 and stores them.
        /// </summary>
        private static void MoveFieldWithinStyle(AttributeStyle style, int fieldId, string direction)
        {
            var fields = style.Fields.OrderBy(x => x.OrderPosition).ThenBy(x => x.ID).ToList();
            var currentIndex = fields.FindIndex(x => x.ID == fieldId);
            // A field id not found in this style leaves everything unchanged.
            if (currentIndex < 0)
                return;

            if (!TryGetAttributeStyleFieldMoveTargetIndex(currentIndex, fields.Count, direction, out var targetIndex))
                return;

            // Target indexes are computed on the full list; inserting at the old last index after
            // the removal is still valid because Insert accepts an index equal to the count.
            // Moving C "first" in A, B, C, D gives C, A, B, D with positions 0..3.
            var field = fields[currentIndex];
            fields.RemoveAt(currentIndex);
            fields.Insert(targetIndex, field);

            for (var index = 0; index < fields.Count; index++)
            {
                fields[index].OrderPosition = index;
                fields[index].Store();
            }
        }

        /// <summary>
        /// Maps a direction to a target index and reports whether a real move results; out-of-range
        /// input returns false with targetIndex 0.
        /// </summary>
        private static bool TryGetAttributeStyleFieldMoveTargetIndex(int currentIndex, int fieldCount, string? direction, out int targetIndex)
        {
            targetIndex = 0;
            if (currentIndex < 0 || fieldCount <= 0 || currentIndex >= fieldCount)
                return false;

            // Direction is matched after trimming and lower-casing, so " Up " is treated as "up".
            var normalizedDirection = (direction ?? string.Empty).Trim().ToLowerInvariant();

            // An unknown direction maps to the current index, which the final check turns into
            // false.
            targetIndex = normalizedDirection switch
            {
                "first" => 0,
                "last" => fieldCount - 1,
                "up" => currentIndex - 1,
                "down" => currentIndex + 1,
                _ => currentIndex
            };

            // Stepping past either end is refused: "up" at index 0 gives -1, and "down" on the
            // last of 4 fields gives 4.
            if (targetIndex < 0 || targetIndex >= fieldCount)
                return false;

            // A move onto the same index, such as "first" on the first field, is reported as no
            // move, so nothing is stored.
            return targetIndex != currentIndex;
        }

        /// <summary>
        /// Creates a style (Id of 0 or less) or updates one, refusing names already used by another
        /// style.
        /// </summary>
        [HttpPost("save-style")]
        [Produces("application/json")]
        public IActionResult SaveStyle([FromBody] ProjectAttributeStyleSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                if (!CanViewProjectAttributeStyles(project, user) || !CanManageProjectAttributeStyles(project, user))
                    return JsonForbidden();

                if (request == null)
                    return JsonError(WebUiRes.UiTheAttributeStyleWasNotFound_Manual);

                var name = NormalizeName(request.Name);
                if (string.IsNullOrWhiteSpace(name))
                    return JsonError(WebUiRes.UiTheAttributeStyleNameIsRequired_Manual);

                // Names are compared trimmed and ignoring case, and the style being edited is
                // excluded by its id; for a new style the id is 0, so every stored style is
                // compared.
                var hasDuplicateName = project.AttributeManager
                    .GetAllAttributeStyles()
                    .Any(x => x.ID != request.Id
                        && string.Equals(
                            NormalizeName(x.Name),
                            name,
                            StringComparison.OrdinalIgnoreCase));

                if (hasDuplicateName)
                    return JsonError(WebUiRes.UiAnAttributeStyleWithThisNameAlreadyExists_Manual);

                // A positive Id loads the style; otherwise a new one is created and only stored at
                // the end.
                var style = request.Id > 0
                    ? project.AttributeManager.GetAttributeStyleByID(request.Id)
                    : project.AttributeManager.CreateNewAttributeStyle();

                if (request.Id > 0 && style == null)
                    return JsonError(WebUiRes.UiTheAttributeStyleWasNotFound_Manual);

                style.Name = name;
                // The category goes through the same trimming as the name; an empty category is
                // allowed.
                style.UICategoryName = NormalizeName(request.CategoryName);
                style.DescriptionRaw = request.DescriptionRaw ?? string.Empty;
                // A column count of zero or less is stored as 1.
                style.AdvancedSettings.PromotionDisplayColumnCount = request.PromotionDisplayColumnCount <= 0 ? 1 : request.PromotionDisplayColumnCount;
                style.Store();

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiAttributeStyleSaved_Manual,
                    detail = CreateStyleDetailModel(project, style, user.ProjectSettings.ShowInformationTabPages),
                    styleRow = CreateStyleInListModel(project, style)
                });
            });
        }

        /// <summary>
        /// Deletes one or more styles, together with their fields and any project default-style
        /// settings that point at them.
        /// </summary>
        [HttpPost("delete-style")]
        [Produces("application/json")]
        public IActionResult DeleteStyle([FromBody] ProjectAttributeStyleIdRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                if (!CanViewProjectAttributeStyles(project, user) || !CanManageProjectAttributeStyles(project, user))
                    return JsonForbidden();

                // Collects the single Id and the Ids array, keeping positive ids only; a null body
                // leaves the list empty and ends in the not-found error.
                var requestedIds = new System.Collections.Generic.List<int>();

                if (request != null)
                {
                    if (request.Id > 0)
                        requestedIds.Add(request.Id);

                    requestedIds.AddRange((request.Ids ?? Array.Empty<int>())
                        .Where(id => id > 0));
                }

                requestedIds = requestedIds.Distinct().ToList();

                if (requestedIds.Count <= 0)
                    return JsonError(WebUiRes.UiTheAttributeStyleWasNotFound_Manual);

                var stylesToDelete = project.AttributeManager
                    .GetAllAttributeStyles()
                    .Where(style => requestedIds.Contains(style.ID))
                    .ToList();

                // Nothing is deleted unless every requested id names an existing style.
                if (stylesToDelete.Count != requestedIds.Count)
                    return JsonError(WebUiRes.UiTheAttributeStyleWasNotFound_Manual);

                foreach (var style in stylesToDelete)
                {
                    // Default-style settings are cleared first, then the style's fields, then the
                    // style itself.
                    ClearProjectDefaultStyleReferences(project, style.ID);

                    // Iterates over a copy of the field list, so deleting fields does not change
                    // the collection being looped over.
                    foreach (var field in style.Fields.ToList())
                        field.Delete();

                    style.Delete();
                }

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiAttributeStyleDeleted_Manual
                });
            });
        }

        /// <summary>
        /// Rewrites the whole set of default-style entries, setting StyleValue to null where it is
        /// this style, keeps every other entry unchanged, and stores the project settings.
        /// </summary>
        private static void ClearProjectDefaultStyleReferences(Runtime.Code.BusinessLogic.Projects.Project project, int styleId)
        {
            // Each entry is rebuilt as a new ProjectSettingsAttributeStyle; a StyleValue that is
            // not an AttributeStyle is carried over as it is.
            var settings = project.Settings.SettingsAttributeStyles
                .All
                .Select(x => new ProjectSettingsAttributeStyle
                {
                    StyleFor = x.StyleFor,
                    StyleValue = (x.StyleValue as AttributeStyle)?.ID == styleId ? null : x.StyleValue
                })
                .ToArray();

            project.Settings.SettingsAttributeStyles.All = settings;
            project.Settings.Store();
        }

        /// <summary>
        /// Usage is the number of default-style settings naming the style plus the attribute rows
        /// of each of its fields; 1 setting and fields used 3 and 2 times give 6.
        /// </summary>
        private static int CountAttributeStyleUsage(Runtime.Code.BusinessLogic.Projects.Project project, int styleId, System.Collections.Generic.IEnumerable<AttributeStyleField> fields)
        {
            return CountDefaultStyleReferences(project, styleId)
                + fields.Sum(field => CountAttributeStyleFieldUsage(project, field.ID));
        }

        /// <summary>
        /// Counts rows in the Settings table whose name starts with "DefaultAttributeStyleFor" and
        /// whose value, as text, equals the style id; without a Settings table the count is 0.
        /// </summary>
        private static int CountDefaultStyleReferences(Runtime.Code.BusinessLogic.Projects.Project project, int styleId)
        {
            if (!TableExists(project, "Settings"))
                return 0;

            // The id is passed as a string parameter because the stored value is compared after
            // conversion to NVARCHAR(100).
            return ConvertHelper.ToInt32(project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
                FROM [Settings]
                WHERE [Name] LIKE 'DefaultAttributeStyleFor%'
                AND CONVERT(NVARCHAR(100), [Value])=@StyleID",
                project.DataQuerier.CreateParameterCollection(project.DataQuerier.CreateParameter("@StyleID", styleId.ToString())),
                new DataCacheInformation("Settings")));
        }

        /// <summary>
        /// Counts the Attributes rows whose AttributeStyleFieldID equals the field id.
        /// </summary>
        private static int CountAttributeStyleFieldUsage(Runtime.Code.BusinessLogic.Projects.Project project, int fieldId)
        {
            return CountRows(project, "AttributeStyleFieldID", fieldId, "Attributes");
        }

        /// <summary>
        /// Adds up a COUNT(*) over each listed table that exists; tables that are not present add
        /// nothing.
        /// </summary>
        private static int CountRows(Runtime.Code.BusinessLogic.Projects.Project project, string columnName, int id, params string[] tables)
        {
            var result = 0;

            foreach (var table in tables.Where(table => TableExists(project, table)))
            {
                // Table and column names are put into the text in square brackets, while the id
                // goes in as the @ID parameter; each query passes a cache entry named after its
                // table.
                result += ConvertHelper.ToInt32(project.DataQuerier.ExecuteValue($@"SELECT COUNT(*) FROM [{table}] WHERE [{columnName}]=@ID",
                    project.DataQuerier.CreateParameterCollection(project.DataQuerier.CreateParameter("@ID", id)),
                    new DataCacheInformation(table)));
            }

            return result;
        }

        /// <summary>
        /// Looks the name up case-insensitively in the database's table list; a null list counts as
        /// no tables.
        /// </summary>
        private static bool TableExists(Runtime.Code.BusinessLogic.Projects.Project project, string tableName)
        {
            return (project.DataQuerier.GetTableNames() ?? Array.Empty<string>()).Contains(tableName, StringComparer.OrdinalIgnoreCase);
        }
    }
}
