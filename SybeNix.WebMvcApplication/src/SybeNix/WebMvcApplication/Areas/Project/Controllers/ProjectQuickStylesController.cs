/*
 * Serves a project's quick-style management screen: an HTML page, plus JSON endpoints to list,
 * show, save and delete styles, to save, delete and reorder a style's fields, and to pick the
 * project's default style for new test cases. Every action follows the same path: resolve the
 * current project, resolve the current user within it, check permissions, validate the request,
 * change data through project.QuickManager, and return freshly built view models. Fields form two
 * groups, input fields (CreateInputField) and all other main types, and each group keeps its own
 * OrderPosition sequence, renumbered from zero after saves, deletes and moves. Styles and fields
 * cannot be deleted while COUNT(*) queries over related tables still find rows that refer to them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys.Properties;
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
    /// Every route below sits under "project/quick-styles" and requires the "project" authorization
    /// policy. Each action then adds its own view or manage checks through the static Can… helpers
    /// further down.
    /// </summary>
    [Authorize(Policy = "project")]
    [Route("project/quick-styles")]
    [Area("Project")]
    public sealed class ProjectQuickStylesController : ProjectMvcBaseController
    {
        /// <summary>
        /// Joins drop-down items into the single stored string in NormalizeDropDownItems. For
        /// example, the lines "Red", "Green" are stored as "Red##--##Green". When the field is
        /// loaded again, ApplyGenericSpecificFieldModel reads the provider's DropDownItems and
        /// joins them with Environment.NewLine for editing.
        /// </summary>
        private const string DropDownItemsSeparator = "##--##";

        /// <summary>
        /// The constructor holds no state of its own. All dependencies go straight to
        /// ProjectMvcBaseController, which supplies GetCurrentProject, GetCurrentUserId,
        /// DoCallExceptionWrapped and the not-found results used by every action.
        /// </summary>
        public ProjectQuickStylesController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectQuickStylesController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// Renders the page with the index model: permission flags, the default-style option list,
        /// field-type options and test-result options. The style rows are not part of this model;
        /// LoadQuickStyles serves them as JSON.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            // Each action body runs as a lambda passed to the base class's DoCallExceptionWrapped,
            // and the IActionResult it returns becomes the response.
            return DoCallExceptionWrapped(() =>
                                          {
                                              // A null project means no current project could be
                                              // resolved for this request. The action stops before
                                              // any user or permission lookup.
                                              SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                                              if (project == null)
                                              {
                                                  return ProjectNotFound(null);
                                              }

                                              // The user is looked up in the current project's
                                              // user manager, so a null result means the signed-in
                                              // user id has no user in this project.
                                              User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                                              if (user == null)
                                              {
                                                  return UserNotFound(null);
                                              }

                                              // Index is the only action that answers a failed
                                              // view check with HttpForbiddenResult. The JSON
                                              // endpoints use JsonForbidden, which returns a 403
                                              // with a success/message body.
                                              if (!CanViewProjectQuickStyles(user))
                                              {
                                                  return HttpForbiddenResult();
                                              }

                                              return View("~/Areas/Project/Views/ProjectQuickStyles/Index.cshtml", CreateIndexModel(project, user));
                                          });
        }

        /// <summary>
        /// Accepts both GET and POST so the DevExtreme data source can send its load options either
        /// way. Paging, sorting and filtering are then applied by DataSourceLoader to the complete
        /// in-memory list.
        /// </summary>
        [HttpGet("load")]
        [HttpPost("load")]
        [Produces("application/json")]
        public IActionResult LoadQuickStyles(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOption)
        {
            return DoCallExceptionWrapped(() =>
                                          {
                                              SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                                              if (project == null)
                                              {
                                                  return ProjectNotFound(null);
                                              }

                                              User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                                              if (user == null)
                                              {
                                                  return UserNotFound(null);
                                              }

                                              if (!CanViewProjectQuickStyles(user))
                                              {
                                                  return this.JsonForbidden();
                                              }

                                              // Sorts by category, then by name, both
                                              // culture-aware and case-insensitive, with ID as the
                                              // last tie breaker so that two styles with equal
                                              // names keep a fixed order.
                                              // CreateDefaultQuickStyleOptions uses the same
                                              // ordering. Each row runs CountQuickStyleUsage, so
                                              // building the list issues usage queries for every
                                              // style.
                                              List<ProjectQuickStyleInListViewModel> list = project.QuickManager.GetAllQuickStyles()
                                                                                                  .OrderBy(x => x.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
                                                                                                  .ThenBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
                                                                                                  .ThenBy(x => x.ID)
                                                                                                                             .Select(style => CreateStyleInListModel(project, style))
                                                                                                                             .ToList();
                                              // DataSourceLoader.Load works on the already
                                              // materialized list. The grid's options therefore
                                              // act on the view models, such as DisplayName or
                                              // UsageCount, and not on database columns.
                                              return Json(DevExtreme.AspNet.Data.DataSourceLoader.Load(list, loadOption));
                                          });
        }

        /// <summary>
        /// Sets or clears the style that new test cases get by default. Clearing is done by sending
        /// DefaultQuickStyleId 0, which matches the "no default" option built with Id 0 in
        /// CreateDefaultQuickStyleOptions.
        /// </summary>
        [HttpPost("default-style")]
        [Produces("application/json")]
        public IActionResult SaveDefaultStyle([FromBody] ProjectQuickStyleDefaultSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
                                          {
                                              SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                                              if (project == null)
                                              {
                                                  return ProjectNotFound(null);
                                              }

                                              User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                                              if (user == null)
                                              {
                                                  return UserNotFound(null);
                                              }

                                              // Changing the default needs quick-test management
                                              // rights (CanManageProjectQuickStyleDefaults).
                                              // Quick-style edit rights
                                              // (CanManageProjectQuickStyles) are not required for
                                              // this action.
                                              if (!CanViewProjectQuickStyles(user) || !CanManageProjectQuickStyleDefaults(project, user))
                                              {
                                                  return this.JsonForbidden();
                                              }

                                              // The permission check comes before the null check,
                                              // so a user without rights gets a 403 even when the
                                              // body is missing or could not be bound.
                                              if (request == null)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickTestSettingsCouldNotBeSaved_Manual);
                                              }

                                              // Only a positive id is looked up. For zero or a
                                              // negative id, defaultQuickStyle stays null, and
                                              // that null is what gets stored as "no default".
                                              QuickStyle defaultQuickStyle = request.DefaultQuickStyleId > 0 ? project.QuickManager.GetQuickStyleByID(request.DefaultQuickStyleId) : null;

                                              // A positive id that matches no style is rejected,
                                              // rather than being treated as a request to clear
                                              // the default.
                                              if (request.DefaultQuickStyleId > 0 && defaultQuickStyle == null)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheSelectedQuickStyleWasNotFound_Manual);
                                              }

                                              // The quick-style settings object is stored first
                                              // and then the project settings as a whole. The new
                                              // default is written to both stores.
                                              project.Settings.SettingsQuickStyles.QuickStyleForNewTestCases = defaultQuickStyle;
                                              project.Settings.SettingsQuickStyles.Store();
                                              project.Settings.Store();

                                              // The reply carries a rebuilt index model so the
                                              // client can refresh DefaultQuickStyleId and the
                                              // option lists in one step.
                                              return Json(new
                                                          {
                                                              success = true,
                                                              message = WebUiRes.UiQuickTestSettingsSaved_Manual,
                                                              model = CreateIndexModel(project, user)
                                                          });
                                          });
        }

        /// <summary>
        /// Creates a field when request.Id is 0 or less; otherwise updates an existing field of the
        /// given style. Afterwards it renumbers the field's group and returns the refreshed detail
        /// model together with the refreshed list row.
        /// </summary>
        [HttpPost("save-field")]
        [Produces("application/json")]
        public IActionResult SaveField([FromBody] ProjectQuickStyleFieldSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
                                          {
                                              SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                                              if (project == null)
                                              {
                                                  return ProjectNotFound(null);
                                              }

                                              User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                                              if (user == null)
                                              {
                                                  return UserNotFound(null);
                                              }

                                              if (!CanViewProjectQuickStyles(user) || !CanManageProjectQuickStyles(project, user))
                                              {
                                                  return this.JsonForbidden();
                                              }

                                              // A field always needs a positive StyleId, so fields
                                              // can only be added to a style that has already been
                                              // saved and has an ID.
                                              if (request == null || request.StyleId <= 0)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleWasNotFound_Manual);
                                              }

                                              QuickStyle style = project.QuickManager.GetQuickStyleByID(request.StyleId);

                                              if (style == null)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleWasNotFound_Manual);
                                              }

                                              // The name is trimmed, with null treated as empty,
                                              // so a name of only spaces counts as missing and
                                              // fails the check below.
                                              string name = NormalizeName(request.Name);

                                              if (string.IsNullOrWhiteSpace(name))
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleFieldNameIsRequired_Manual);
                                              }

                                              // TryGetFieldCombination parses both enum strings
                                              // and also confirms that the pair is one the factory
                                              // offers for the requested side (input or result).
                                              if (!TryGetFieldCombination(request, out QuickStyleFieldMainType fieldMainType, out QuickStyleFieldType fieldType))
                                              {
                                                  return this.JsonError(WebUiRes.UiSelectAQuickStyleFieldType_Manual);
                                              }

                                              style.StoreIfEmpty();

                                              // A positive request.Id loads the existing field,
                                              // while anything else creates a fresh field object
                                              // through QuickManager. No lookup happens for new
                                              // fields.
                                              QuickStyleField field = request.Id > 0 ? project.QuickManager.GetQuickStyleFieldByID(request.Id) : project.QuickManager.CreateNewQuickStyleField();

                                              // An existing field must belong to the style named
                                              // in the request. A field id taken from another
                                              // style is reported as not found instead of being
                                              // moved over.
                                              if (request.Id > 0 && (field == null || field.QuickStyle?.ID != style.ID))
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleFieldWasNotFound_Manual);
                                              }

                                              // Newness is taken from the field's own ID rather
                                              // than from request.Id. A field made by
                                              // CreateNewQuickStyleField is expected to have no
                                              // positive ID until it is stored.
                                              bool isNewField = field.ID <= 0;
                                              field.QuickStyle = style;
                                              field.Name = name;
                                              // The main type and field type are overwritten even
                                              // for an existing field, so an edit can change the
                                              // field's type. The reindex below then works on the
                                              // group the field now belongs to.
                                              field.FieldMainType = fieldMainType;
                                              field.FieldType = fieldType;

                                              if (isNewField)
                                              {
                                                  // New fields go to the end of their group. For
                                                  // example, input positions 0, 1 and 4 give 5, and
                                                  // the reindex after storing then compacts the group
                                                  // to 0, 1, 2, 3.
                                                  field.OrderPosition = GetNextFieldOrderPosition(style, fieldMainType == QuickStyleFieldMainType.CreateInputField);
                                              }

                                              // The dynamic settings are applied after FieldType
                                              // is set, because ApplyFieldSettings picks the
                                              // type-specific keys from field.FieldType and
                                              // field.FieldMainType.
                                              ApplyFieldSettings(field, request);
                                              field.Store();
                                              // Renumbers the field's group to 0..n-1 after the
                                              // store, so the new field's position and any
                                              // existing gaps are folded into one contiguous
                                              // sequence.
                                              ReindexFields(style, fieldMainType == QuickStyleFieldMainType.CreateInputField);

                                              // The style is read again so the returned models
                                              // reflect the stored fields. If the lookup returns
                                              // null, the in-memory style object is used instead.
                                              QuickStyle updatedStyle = project.QuickManager.GetQuickStyleByID(style.ID) ?? style;

                                              return Json(new
                                                          {
                                                              success = true,
                                                              message = WebUiRes.UiQuickStyleFieldSaved_Manual,
                                                              model = CreateStyleDetailModel(project, updatedStyle, user.ProjectSettings.ShowInformationTabPages),
                                                              styleInList = CreateStyleInListModel(project, updatedStyle)
                                                          });
                                          });
        }

        /// <summary>
        /// Deletes one or more fields of one style. Either all requested fields are deleted or none
        /// are, since every check runs before the first Delete call.
        /// </summary>
        [HttpPost("delete-field")]
        [Produces("application/json")]
        public IActionResult DeleteField([FromBody] ProjectQuickStyleFieldIdRequest request)
        {
            return DoCallExceptionWrapped(() =>
                                          {
                                              SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                                              if (project == null)
                                              {
                                                  return ProjectNotFound(null);
                                              }

                                              User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                                              if (user == null)
                                              {
                                                  return UserNotFound(null);
                                              }

                                              if (!CanViewProjectQuickStyles(user) || !CanManageProjectQuickStyles(project, user))
                                              {
                                                  return this.JsonForbidden();
                                              }

                                              if (request == null || request.StyleId <= 0)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleFieldWasNotFound_Manual);
                                              }

                                              QuickStyle style = project.QuickManager.GetQuickStyleByID(request.StyleId);

                                              if (style == null)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleFieldWasNotFound_Manual);
                                              }

                                              // Ids come from FieldId and from the FieldIds array.
                                              // Only positive values are kept and duplicates are
                                              // removed. For example, FieldId 5 with FieldIds [5,
                                              // 7, 0] gives [5, 7].
                                              List<int> requestedFieldIds = new List<int>();

                                              if (request.FieldId > 0)
                                              {
                                                  requestedFieldIds.Add(request.FieldId);
                                              }

                                              requestedFieldIds.AddRange((request.FieldIds ?? System.Array.Empty<int>()).Where(id => id > 0));
                                              requestedFieldIds = requestedFieldIds.Distinct().ToList();

                                              if (requestedFieldIds.Count <= 0)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleFieldWasNotFound_Manual);
                                              }

                                              // Only fields of the given style are matched. If the
                                              // count differs from the requested count, some id is
                                              // unknown or belongs to another style, and the whole
                                              // request fails.
                                              List<QuickStyleField> fields = style.Fields.Where(field => requestedFieldIds.Contains(field.ID)).ToList();

                                              if (fields.Count != requestedFieldIds.Count)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleFieldWasNotFound_Manual);
                                              }

                                              // If any selected field still has cells in the
                                              // test-case tables checked by
                                              // CountQuickStyleFieldUsage, nothing is deleted.
                                              if (fields.Any(field => CountQuickStyleFieldUsage(project, field.ID) > 0))
                                              {
                                                  return this.JsonError(WebUiRes.UiThisQuickStyleFieldIsStillUsed_Manual);
                                              }

                                              // Records which groups the deleted fields came from,
                                              // collapsed to at most the two values true and
                                              // false, so each affected group is renumbered once.
                                              // Deleting one input field and two result fields
                                              // gives [true, false].
                                              List<bool> forInputGroups = fields.Select(field => field.FieldMainType == QuickStyleFieldMainType.CreateInputField).Distinct().ToList();

                                              foreach (QuickStyleField field in fields)
                                              {
                                                  field.Delete();
                                              }

                                              // Renumbering runs after all deletes, so the
                                              // remaining fields in each affected group close up
                                              // to 0..n-1 without gaps.
                                              foreach (bool forInput in forInputGroups)
                                              {
                                                  ReindexFields(style, forInput);
                                              }

                                              QuickStyle updatedStyle = project.QuickManager.GetQuickStyleByID(style.ID) ?? style;

                                              return Json(new
                                                          {
                                                              success = true,
                                                              message = WebUiRes.UiQuickStyleFieldDeleted_Manual,
                                                              model = CreateStyleDetailModel(project, updatedStyle, user.ProjectSettings.ShowInformationTabPages),
                                                              styleInList = CreateStyleInListModel(project, updatedStyle)
                                                          });
                                          });
        }

        /// <summary>
        /// Moves one field within its own group. The direction comes from
        /// GetProjectQuickStyleFieldMoveDirection, and a move that cannot be made leaves the order
        /// unchanged but still answers with success.
        /// </summary>
        [HttpPost("move-field")]
        [Produces("application/json")]
        public IActionResult MoveField([FromBody] ProjectQuickStyleFieldMoveRequest request)
        {
            return DoCallExceptionWrapped(() =>
                                          {
                                              SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                                              if (project == null)
                                              {
                                                  return ProjectNotFound(null);
                                              }

                                              User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                                              if (user == null)
                                              {
                                                  return UserNotFound(null);
                                              }

                                              if (!CanViewProjectQuickStyles(user) || !CanManageProjectQuickStyles(project, user))
                                              {
                                                  return this.JsonForbidden();
                                              }

                                              // Both a style id and a field id must be positive
                                              // before either object is looked up.
                                              if (request == null || request.StyleId <= 0 || request.FieldId <= 0)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleFieldWasNotFound_Manual);
                                              }

                                              QuickStyle style = project.QuickManager.GetQuickStyleByID(request.StyleId);
                                              QuickStyleField field = project.QuickManager.GetQuickStyleFieldByID(request.FieldId);

                                              // The null-conditional chain makes a missing field,
                                              // or a field without a style, fail the ownership
                                              // test in the same way as a field that belongs to a
                                              // different style.
                                              if (style == null || field?.QuickStyle?.ID != style.ID)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleFieldWasNotFound_Manual);
                                              }

                                              // The group comes from the stored field's main type,
                                              // so a field is only ever reordered among fields of
                                              // its own group.
                                              MoveFieldWithinGroup(style, field.ID, field.FieldMainType == QuickStyleFieldMainType.CreateInputField, GetProjectQuickStyleFieldMoveDirection(request));
                                              QuickStyle updatedStyle = project.QuickManager.GetQuickStyleByID(style.ID) ?? style;

                                              return Json(new
                                                          {
                                                              success = true,
                                                              model = CreateStyleDetailModel(project, updatedStyle, user.ProjectSettings.ShowInformationTabPages),
                                                              styleInList = CreateStyleInListModel(project, updatedStyle)
                                                          });
                                          });
        }

        /// <summary>
        /// Turns the request's two enum strings into a field combination and accepts only a pair
        /// that StyleFieldPropertyGridProviderFactory offers for the requested side. It returns
        /// false on any parse failure or mismatch.
        /// </summary>
        private static bool TryGetFieldCombination(ProjectQuickStyleFieldSaveRequest request, out QuickStyleFieldMainType fieldMainType, out QuickStyleFieldType fieldType)
        {
            // Out parameters must be assigned on every path, including the early false returns
            // below.
            fieldMainType = QuickStyleFieldMainType.CreateInputField;
            fieldType = default;

            // Parsing is case-insensitive. Enum.TryParse also accepts numeric strings, even values
            // that are not defined in the enum; the combination check at the end is what rejects
            // those.
            if (!Enum.TryParse(request.FieldMainType, true, out fieldMainType) || !Enum.TryParse(request.FieldType, true, out fieldType))
            {
                return false;
            }

            // The IsForInput flag must agree with the parsed main type. For example, IsForInput
            // true with a main type other than CreateInputField is rejected.
            if (request.IsForInput != (fieldMainType == QuickStyleFieldMainType.CreateInputField))
            {
                return false;
            }

            // Out parameters cannot be captured inside a lambda in C#, so the parsed values are
            // copied into locals before being used in the Any predicate.
            QuickStyleFieldMainType parsedFieldMainType = fieldMainType;
            QuickStyleFieldType parsedFieldType = fieldType;

            // Builds from the same selectable-combinations source as CreateFieldTypeOptions, so
            // only the types offered in the page's type lists pass this check.
            return StyleFieldPropertyGridProviderFactory.GetSelectableCombinations(request.IsForInput)
                                                        .Any(x => x.FieldMainType == parsedFieldMainType && x.FieldType == parsedFieldType);
        }

        /// <summary>
        /// Writes the request's values into the field's DynamicSettings by key. The common keys are
        /// written for every field; type-specific keys are written only for matching types, and
        /// keys for other types are left untouched.
        /// </summary>
        private static void ApplyFieldSettings(QuickStyleField field, ProjectQuickStyleFieldSaveRequest request)
        {
            ISettingsArrayAccess settings = field.DynamicSettings;

            settings["IsRequired"] = request.IsRequired;
            settings["DefaultValue"] = NormalizeValue(request.DefaultValue);
            // Non-positive widths become 75 and non-positive heights become 1. For example,
            // DefaultWidthInGrids 0 is stored as 75, while a width of 120 is stored unchanged.
            settings["DefaultWidthInGrids"] = request.DefaultWidthInGrids <= 0 ? 75 : request.DefaultWidthInGrids;
            // The list-visibility setting is stored as the string "1" or "0", while the
            // neighbouring flags are stored as bool values.
            settings["IsDisplayedInLists"] = request.ShowInLists ? "1" : "0";
            settings["HasFixedWidthInGrids"] = request.HasFixedWidthInGrids;
            settings["HeightInLines"] = request.HeightInLines <= 0 ? 1 : request.HeightInLines;
            settings["AllowMarkdown"] = request.AllowMarkdown;

            // Drop-down items arrive as one block of text with one item per line and are stored
            // joined by DropDownItemsSeparator. TextEnterable is only written for drop-downs.
            if (field.FieldType == QuickStyleFieldType.Generic_DropDown)
            {
                settings["DropDownItems"] = NormalizeDropDownItems(request.DropDownItemsText);
                settings["TextEnterable"] = request.TextEnterable;
            }

            // Both check boxes and hyperlinks carry a label. Hyperlinks also receive a Url below.
            if (field.FieldType == QuickStyleFieldType.Generic_CheckBox || field.FieldType == QuickStyleFieldType.Generic_Hyperlink)
            {
                settings["LabelText"] = NormalizeValue(request.LabelText);
            }

            if (field.FieldType == QuickStyleFieldType.Generic_Hyperlink)
            {
                settings["Url"] = NormalizeValue(request.Url);
            }

            if (field.FieldType == QuickStyleFieldType.Generic_NumericUpDown)
            {
                int minValue = request.MinValue;
                int maxValue = request.MaxValue;

                // A maximum below the minimum is raised to the minimum. For example, MinValue 10
                // with MaxValue 5 stores 10 for both.
                if (maxValue < minValue)
                {
                    maxValue = minValue;
                }

                settings["MinValue"] = minValue;
                settings["MaxValue"] = maxValue;
            }

            if (field.FieldType == QuickStyleFieldType.Generic_TextBox)
            {
                settings["HistoryOfDistinctValues"] = request.HistoryOfDistinctValues;
            }

            // Only CreateOutputField fields get the three test-result strings.
            // CreateTestResultOptions offers ObjectId values for these, with an empty first entry.
            if (field.FieldMainType == QuickStyleFieldMainType.CreateOutputField)
            {
                settings["CheckedTestResult"] = NormalizeValue(request.CheckedTestResult);
                settings["UncheckedTestResult"] = NormalizeValue(request.UncheckedTestResult);
                settings["IndeterminateTestResult"] = NormalizeValue(request.IndeterminateTestResult);
            }
        }

        /// <summary>
        /// Splits the text on CRLF, LF and CR, trims each line and drops blank lines. " Red
        /// \r\n\r\nBlue" becomes "Red##--##Blue". Null or an all-blank text becomes an empty
        /// string.
        /// </summary>
        private static string NormalizeDropDownItems(string value)
        {
            return string.Join(DropDownItemsSeparator, (value ?? string.Empty).Split(["\r\n", "\n", "\r"], StringSplitOptions.None)
                                                                            .Select(x => x.Trim())
                                                                            .Where(x => !string.IsNullOrWhiteSpace(x)));
        }

        /// <summary>
        /// Viewing quick styles uses exactly the same rule as viewing quick tests in
        /// ProjectQuickTestsController.
        /// </summary>
        internal static bool CanViewProjectQuickStyles(User user)
        {
            return ProjectQuickTestsController.CanViewProjectQuickTests(user);
        }

        /// <summary>
        /// Editing styles and fields is decided by ProjectUserActionsController.CanEditQuickStyles
        /// for this project and user.
        /// </summary>
        internal static bool CanManageProjectQuickStyles(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectUserActionsController(project, user).CanEditQuickStyles();
        }

        /// <summary>
        /// Managing the default style reuses the quick-test management rule rather than the
        /// quick-style edit rule.
        /// </summary>
        internal static bool CanManageProjectQuickStyleDefaults(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return ProjectQuickTestsController.CanManageProjectQuickTests(project, user);
        }

        /// <summary>
        /// Null becomes empty and surrounding whitespace is removed. SaveStyle also applies this to
        /// stored names before its duplicate comparison.
        /// </summary>
        private static string NormalizeName(string name)
        {
            return (name ?? string.Empty).Trim();
        }

        private static string NormalizeValue(string value)
        {
            return (value ?? string.Empty).Trim();
        }

        /// <summary>
        /// Validation failures come back with HTTP 200 and success = false, so clients must read
        /// the success flag rather than the status code.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new
                        {
                            success = false,
                            message
                        });
        }

        /// <summary>
        /// Permission failures use status 403 with the same success/message shape as JsonError.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(StatusCodes.Status403Forbidden, new
                                                             {
                                                                 success = false,
                                                                 message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
                                                             });
        }

        /// <summary>
        /// Builds everything the page needs apart from the style rows: both permission flags,
        /// whether quick test cases are allowed, the current default (0 when none), and the option
        /// lists. SaveDefaultStyle, SaveStyle and DeleteStyle return it again so the client can
        /// refresh these lists.
        /// </summary>
        private static ProjectQuickStylesIndexViewModel CreateIndexModel(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectQuickStylesIndexViewModel
                   {
                       CanManageQuickStyles = CanManageProjectQuickStyles(project, user),
                       CanManageDefaultQuickStyle = CanManageProjectQuickStyleDefaults(project, user),
                       QuickTestCasesEnabled = project.Settings.SettingsQuickStyles.AllowQuickTestCases,
                       DefaultQuickStyleId = project.Settings.SettingsQuickStyles.QuickStyleForNewTestCases?.ID ?? 0,
                       DefaultQuickStyleOptions = CreateDefaultQuickStyleOptions(project),
                       InputFieldTypeOptions = CreateFieldTypeOptions(true),
                       ResultFieldTypeOptions = CreateFieldTypeOptions(false),
                       TestResultOptions = CreateTestResultOptions(project)
                   };
        }

        private static List<ProjectQuickStyleOptionViewModel> CreateDefaultQuickStyleOptions(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            // The first option, Id 0, means "no default". SaveDefaultStyle treats id 0 as clearing
            // the setting, and CreateIndexModel reports 0 when no default is set.
            List<ProjectQuickStyleOptionViewModel> options = new List<ProjectQuickStyleOptionViewModel>
                                                             {
                                                                 new ProjectQuickStyleOptionViewModel
                                                                 {
                                                                     Id = 0,
                                                                     Text = WebUiRes.UiNoDefaultQuickStyle_Manual
                                                                 }
                                                             };

            // The styles follow the same category, name, ID order as LoadQuickStyles, and each one
            // is placed after the "no default" entry.
            options.AddRange(project.QuickManager.GetAllQuickStyles()
                                             .OrderBy(x => x.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
                                             .ThenBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
                                                                      .ThenBy(x => x.ID)
                                                                      .Select(ToDefaultQuickStyleOption));

            return options;
        }

        /// <summary>
        /// The label is "Category / Name", or just the name when the category is blank. A style
        /// "Login" in category "Web" is shown as "Web / Login".
        /// </summary>
        private static ProjectQuickStyleOptionViewModel ToDefaultQuickStyleOption(QuickStyle style)
        {
            string categoryName = style.UICategoryName ?? string.Empty;
            string name = style.Name ?? string.Empty;

            return new ProjectQuickStyleOptionViewModel
                   {
                       Id = style.ID,
                       Text = string.IsNullOrWhiteSpace(categoryName) ? name : categoryName + " / " + name
                   };
        }

        /// <summary>
        /// Lists the field-type choices for one side (true for input, false for result) from the
        /// same factory list that TryGetFieldCombination validates against. Each option's text is
        /// the combination's ToString, with null turned into empty.
        /// </summary>
        private static List<ProjectQuickStyleFieldTypeOptionViewModel> CreateFieldTypeOptions(bool forInput)
        {
            return StyleFieldPropertyGridProviderFactory.GetSelectableCombinations(forInput)
                                                        .Select(x => new ProjectQuickStyleFieldTypeOptionViewModel
                                                                     {
                                                                         FieldMainType = x.FieldMainType.DeclaredName(),
                                                                         FieldType = x.FieldType.DeclaredName(),
                                                                         Text = x.ToString() ?? string.Empty
                                                                     })
                                                        .ToList();
        }

        /// <summary>
        /// Builds the choices for the three result mappings of output fields. A blank first entry
        /// with an empty ObjectId comes before the project's test results, which are ordered by
        /// OrderPosition and then by Name.
        /// </summary>
        private static List<ProjectQuickStyleTestResultOptionViewModel> CreateTestResultOptions(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            List<ProjectQuickStyleTestResultOptionViewModel> options = new List<ProjectQuickStyleTestResultOptionViewModel>
                                                                       {
                                                                           new ProjectQuickStyleTestResultOptionViewModel
                                                                           {
                                                                               ObjectId = string.Empty,
                                                                               Text = string.Empty
                                                                           }
                                                                       };

            options.AddRange(project.TestResultManager.GetAllTestResults()
                                                      .OrderBy(x => x.OrderPosition)
                                                      .ThenBy(x => x.Name)
                                                      .Select(x => new ProjectQuickStyleTestResultOptionViewModel
                                                                   {
                                                                       ObjectId = x.ObjectID ?? string.Empty,
                                                                       Text = x.Name ?? string.Empty
                                                                   }));

            return options;
        }

        /// <summary>
        /// Builds one grid row. Every field that is not CreateInputField counts as a result field.
        /// For example, 3 fields of which 2 are input give InputFieldCount 2, ResultFieldCount 1
        /// and IsComplete true. A style with only input fields is not complete.
        /// </summary>
        private static ProjectQuickStyleInListViewModel CreateStyleInListModel(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, QuickStyle style)
        {
            List<QuickStyleField> fields = style.Fields.ToList();
            int inputFieldCount = fields.Count(x => x.FieldMainType == QuickStyleFieldMainType.CreateInputField);
            int resultFieldCount = fields.Count - inputFieldCount;
            string categoryName = style.UICategoryName ?? string.Empty;
            string name = style.Name ?? string.Empty;

            return new ProjectQuickStyleInListViewModel
                   {
                       Id = style.ID,
                       Name = name,
                       CategoryName = categoryName,
                       DisplayName = string.IsNullOrWhiteSpace(categoryName) ? name : categoryName + " / " + name,
                       InputFieldCount = inputFieldCount,
                       ResultFieldCount = resultFieldCount,
                       IsComplete = inputFieldCount > 0 && resultFieldCount > 0,
                       UsageCount = CountQuickStyleUsage(project, style.ID)
                   };
        }

        /// <summary>
        /// Builds the editing model for one style: its basic values, its advanced settings, the
        /// usage count, the information items and both field lists, each list sorted and given move
        /// flags by CreateFieldModels.
        /// </summary>
        private static ProjectQuickStyleDetailViewModel CreateStyleDetailModel(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, QuickStyle style, bool showInformation)
        {
            List<ProjectQuickStyleFieldViewModel> inputFields = CreateFieldModels(style, true, showInformation);
            List<ProjectQuickStyleFieldViewModel> resultFields = CreateFieldModels(style, false, showInformation);
            string descriptionRaw = style.DescriptionRaw ?? string.Empty;

            return new ProjectQuickStyleDetailViewModel
                   {
                       Id = style.ID,
                       Name = style.Name ?? string.Empty,
                       CategoryName = style.UICategoryName ?? string.Empty,
                       DescriptionRaw = descriptionRaw,
                       DescriptionHtml = project.CheckPreventXss(descriptionRaw),
                       ResultColumnsComeFirst = style.AdvancedSettings.ResultColumnsComeFirst,
                       ShowHtmlPreviewDuringTesting = style.AdvancedSettings.ShowHtmlPreviewDuringTesting,
                       UsageCount = CountQuickStyleUsage(project, style.ID),
                       InformationItems = CreateInformationItems(style, showInformation),
                       InputFields = inputFields,
                       ResultFields = resultFields
                   };
        }

        /// <summary>
        /// Returns an empty list when the user's ShowInformationTabPages setting is off. Otherwise
        /// the object fills an ExtendedPropertyTable through AddToPropertyGrid, and each named
        /// property spec becomes one item holding its category, name, formatted value and
        /// description.
        /// </summary>
        private static List<ProjectQuickStyleInformationItemViewModel> CreateInformationItems(DBObjectBase infoProvider, bool showInformation)
        {
            if (!showInformation)
            {
                return new List<ProjectQuickStyleInformationItemViewModel>();
            }

            ExtendedPropertyTable propertyTable = new ExtendedPropertyTable();
            infoProvider.AddToPropertyGrid(propertyTable);

            return propertyTable.Properties.Cast<PropertySpec>()
                                .Where(property => !string.IsNullOrWhiteSpace(property.Name))
                                .Select(property =>
                                        {
                                            string key = property.Name ?? string.Empty;
                                            // A property with no entry in PropValues leaves value
                                            // null, which FormatInformationValue turns into an
                                            // empty string.
                                            propertyTable.PropValues.TryGetValue(key, out object value);

                                            return new ProjectQuickStyleInformationItemViewModel
                                                   {
                                                       Group = string.IsNullOrWhiteSpace(property.Category) ? WebUiRes.UiStandard_9B297F1A : property.Category ?? string.Empty,
                                                       Key = key,
                                                       Value = FormatInformationValue(value),
                                                       ToolTip = property.Description ?? string.Empty
                                                   };
                                        })
                                .Where(item => !string.IsNullOrWhiteSpace(item.Key))
                                .ToList();
        }

        /// <summary>
        /// Dates at the MinValue or MaxValue bounds are unset and shown as empty. Formatting uses the
        /// UI culture.
        /// </summary>
        private static string FormatInformationValue(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Only dates strictly between MinValue and MaxValue get the "g" pattern, which gives a
            // short date and short time in the UI culture.
            if (value is DateTime dateTime && dateTime > DateTime.MinValue && dateTime < DateTime.MaxValue)
            {
                return dateTime.ToString("g", CultureInfo.CurrentUICulture);
            }

            if (value is DateTime)
            {
                return string.Empty;
            }

            // Numbers and other IFormattable values use the UI culture, so the double 3.5 shows as
            // "3,5" under a German UI culture.
            if (value is IFormattable formattable)
            {
                return formattable.ToString(null, CultureInfo.CurrentUICulture) ?? string.Empty;
            }

            return value.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Selects one group of a style's fields, orders it by OrderPosition and then ID (the same
        /// order that ReindexFields and MoveFieldWithinGroup use), and builds a field model for
        /// each.
        /// </summary>
        private static List<ProjectQuickStyleFieldViewModel> CreateFieldModels(QuickStyle style, bool forInput, bool showInformation)
        {
            List<QuickStyleField> fields = style.Fields
                                                .Where(x => (x.FieldMainType == QuickStyleFieldMainType.CreateInputField) == forInput)
                                                .OrderBy(x => x.OrderPosition)
                                                .ThenBy(x => x.ID)
                                                .ToList();

            // The move flags depend only on position. With three fields the first gets (up false,
            // down true), the middle gets (true, true) and the last gets (true, false). A single
            // field can move neither way.
            return fields.Select((field, index) => CreateFieldModel(field, index > 0, index < fields.Count - 1, showInformation))
                         .ToList();
        }

        /// <summary>
        /// Fills the common settings from the field's FieldInfo provider and then adds
        /// type-specific values through ApplySpecificFieldModel.
        /// </summary>
        private static ProjectQuickStyleFieldViewModel CreateFieldModel(QuickStyleField field, bool canMoveUp, bool canMoveDown, bool showInformation)
        {
            QuickStyleFieldPropertyGridProviderBase providerInstance = field.FieldInfo;
            ProjectQuickStyleFieldViewModel model = new ProjectQuickStyleFieldViewModel
                                                     {
                                                         Id = field.ID,
                                                         StyleId = field.QuickStyle?.ID ?? 0,
                                                         Name = field.Name ?? string.Empty,
                                                         OrderPosition = field.OrderPosition,
                                                         FieldMainType = field.FieldMainType.DeclaredName(),
                                                         FieldType = field.FieldType.DeclaredName(),
                                                         TypeText = field.UserReadableFieldType,
                                                         InformationItems = CreateInformationItems(field, showInformation),
                                                         IsForInput = field.FieldMainType == QuickStyleFieldMainType.CreateInputField,
                                                         CanMoveFirst = canMoveUp,
                                                         CanMoveUp = canMoveUp,
                                                         CanMoveDown = canMoveDown,
                                                         CanMoveLast = canMoveDown,
                                                         IsRequired = providerInstance.IsRequired,
                                                         DefaultValue = providerInstance.DefaultValue ?? string.Empty,
                                                         DefaultWidthInGrids = providerInstance.DefaultWidthInGrids,
                                                         ShowInLists = providerInstance.ShowInLists,
                                                         HasFixedWidthInGrids = providerInstance.HasFixedWidthInGrids,
                                                         HeightInLines = providerInstance.HeightInLines,
                                                         AllowMarkdown = providerInstance.AllowMarkdown
                                                     };

            ApplySpecificFieldModel(model, field);

            return model;
        }

        /// <summary>
        /// Chooses by main type: output fields get the three test-result mappings, the two input
        /// main types get the generic per-type values, ProvideOutputData adds nothing, and any
        /// other value throws.
        /// </summary>
        private static void ApplySpecificFieldModel(ProjectQuickStyleFieldViewModel model, QuickStyleField field)
        {
            switch (field.FieldMainType)
            {
                case QuickStyleFieldMainType.CreateOutputField:
                    // The cast assumes every CreateOutputField field's FieldInfo is the
                    // result-as-checkbox provider. Any other provider type makes the cast throw
                    // InvalidCastException.
                    QuickStyleFieldPropertyGridProviderResultAsCheckBox resultProvider = (QuickStyleFieldPropertyGridProviderResultAsCheckBox)(object)field.FieldInfo;
                    model.CheckedTestResult = resultProvider.CheckedTestResult ?? string.Empty;
                    model.UncheckedTestResult = resultProvider.UncheckedTestResult ?? string.Empty;
                    model.IndeterminateTestResult = resultProvider.IndeterminateTestResult ?? string.Empty;
                    break;
                case QuickStyleFieldMainType.CreateInputField:
                case QuickStyleFieldMainType.ProvideInputData:
                    ApplyGenericSpecificFieldModel(model, field);
                    break;
                case QuickStyleFieldMainType.ProvideOutputData:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Copies the per-type settings from the field's provider into the model. Each case casts
        /// FieldInfo to the provider class that matches the FieldType, and an unlisted FieldType
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static void ApplyGenericSpecificFieldModel(ProjectQuickStyleFieldViewModel model, QuickStyleField field)
        {
            switch (field.FieldType)
            {
                case QuickStyleFieldType.Generic_TextBox:
                    QuickStyleFieldPropertyGridProviderGenericTextBoxSingleLine textProvider = (QuickStyleFieldPropertyGridProviderGenericTextBoxSingleLine)(object)field.FieldInfo;
                    model.HistoryOfDistinctValues = textProvider.HistoryOfDistinctValues;
                    break;
                case QuickStyleFieldType.Generic_NumericUpDown:
                    QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown numericProvider = (QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown)(object)field.FieldInfo;
                    model.MinValue = numericProvider.MinValue;
                    model.MaxValue = numericProvider.MaxValue;
                    break;
                case QuickStyleFieldType.Generic_CheckBox:
                    QuickStyleFieldPropertyGridProviderGenericCheckBox checkBoxProvider = (QuickStyleFieldPropertyGridProviderGenericCheckBox)(object)field.FieldInfo;
                    model.LabelText = checkBoxProvider.LabelText ?? string.Empty;
                    break;
                case QuickStyleFieldType.Generic_DropDown:
                    QuickStyleFieldPropertyGridProviderGenericDropDownList dropDownProviderInstance = (QuickStyleFieldPropertyGridProviderGenericDropDownList)(object)field.FieldInfo;
                    // Items are joined with newlines for a multi-line editor, with blank items
                    // skipped. On save, NormalizeDropDownItems splits them again and stores them
                    // joined by DropDownItemsSeparator.
                    model.DropDownItemsText = string.Join(Environment.NewLine, dropDownProviderInstance.DropDownItems.Where(x => !string.IsNullOrWhiteSpace(x)));
                    model.TextEnterable = dropDownProviderInstance.TextEnterable;
                    break;
                case QuickStyleFieldType.Generic_Hyperlink:
                    QuickStyleFieldPropertyGridProviderGenericEditableHyperLink hyperLinkProviderInstance = (QuickStyleFieldPropertyGridProviderGenericEditableHyperLink)(object)field.FieldInfo;
                    model.LabelText = hyperLinkProviderInstance.LabelText ?? string.Empty;
                    model.Url = hyperLinkProviderInstance.Url ?? string.Empty;
                    break;
                // These types have no extra settings in the model, so nothing beyond the common
                // values is filled.
                case QuickStyleFieldType.Generic_Label:
                case QuickStyleFieldType.Generic_AttachmentList:
                case QuickStyleFieldType.Result_OK:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns one past the highest position in the group, or 0 for an empty group. Using the
        /// maximum instead of the count avoids a clash when positions have gaps: positions 0 and 2
        /// give 3, whereas the count would give 2.
        /// </summary>
        private static int GetNextFieldOrderPosition(QuickStyle style, bool forInput)
        {
            List<QuickStyleField> fields = style.Fields
                                                .Where(x => (x.FieldMainType == QuickStyleFieldMainType.CreateInputField) == forInput)
                                                .ToList();

            return fields.Count == 0 ? 0 : fields.Max(x => x.OrderPosition) + 1;
        }

        /// <summary>
        /// Renumbers one group to 0..n-1 in its current order, with ties broken by ID, and stores
        /// every field even when its number is unchanged. For example, positions 2 (ID 4), 5 (ID 1)
        /// and 5 (ID 3) become 0, 1 and 2.
        /// </summary>
        private static void ReindexFields(QuickStyle style, bool forInput)
        {
            List<QuickStyleField> fields = style.Fields
                                                .Where(x => (x.FieldMainType == QuickStyleFieldMainType.CreateInputField) == forInput)
                                                .OrderBy(x => x.OrderPosition)
                                                .ThenBy(x => x.ID)
                                                .ToList();

            for (int i = 0; i < fields.Count; i++)
            {
                fields[i].OrderPosition = i;
                fields[i].Store();
            }
        }

        /// <summary>
        /// A non-blank Direction string wins. Otherwise the boolean MoveUp chooses "up", and false
        /// means "down".
        /// </summary>
        private static string GetProjectQuickStyleFieldMoveDirection(ProjectQuickStyleFieldMoveRequest request)
        {
            if (!string.IsNullOrWhiteSpace(request.Direction))
            {
                return request.Direction;
            }

            return request.MoveUp ? "up" : "down";
        }

        /// <summary>
        /// Orders the group the same way as CreateFieldModels, removes the field from its index,
        /// inserts it at the target index and then renumbers and stores the whole group. For
        /// example, moving C "first" in A, B, C, D gives C, A, B, D with positions 0 to 3.
        /// </summary>
        private static void MoveFieldWithinGroup(QuickStyle style, int fieldId, bool forInput, string direction)
        {
            List<QuickStyleField> fields = style.Fields
                                                                                        .Where(x => (x.FieldMainType == QuickStyleFieldMainType.CreateInputField) == forInput)
                                                                                        .OrderBy(x => x.OrderPosition)
                                                                                        .ThenBy(x => x.ID)
                                                                                        .ToList();

            int currentIndex = fields.FindIndex(x => x.ID == fieldId);

            // A field that is not in the group, or a move that is not possible, returns without
            // storing anything. The caller reports success either way.
            if (currentIndex < 0)
            {
                return;
            }

            if (!TryGetQuickStyleFieldMoveTargetIndex(currentIndex, fields.Count, direction, out int targetIndex))
            {
                return;
            }

            QuickStyleField field = fields[currentIndex];
            fields.RemoveAt(currentIndex);
            fields.Insert(targetIndex, field);

            for (int i = 0; i < fields.Count; i++)
            {
                fields[i].OrderPosition = i;
                fields[i].Store();
            }
        }

        /// <summary>
        /// Maps a direction word to a target index and returns true only when that index is in
        /// range and differs from the current one. "up" at index 0 gives -1 and returns false;
        /// "last" on the last field returns false; an unknown word keeps the current index and
        /// returns false.
        /// </summary>
        private static bool TryGetQuickStyleFieldMoveTargetIndex(int currentIndex, int fieldCount, string direction, out int targetIndex)
        {
            targetIndex = 0;

            if (currentIndex < 0 || fieldCount <= 0 || currentIndex >= fieldCount)
            {
                return false;
            }

            // Matching ignores case and surrounding spaces, so " First " counts as "first". A null
            // direction becomes an empty string, which falls through to the default case.
            switch ((direction ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "first":
                    targetIndex = 0;
                    break;
                case "last":
                    targetIndex = fieldCount - 1;
                    break;
                case "up":
                    targetIndex = currentIndex - 1;
                    break;
                case "down":
                    targetIndex = currentIndex + 1;
                    break;
                default:
                    targetIndex = currentIndex;
                    break;
            }

            if (targetIndex < 0 || targetIndex >= fieldCount)
            {
                return false;
            }

            return targetIndex != currentIndex;
        }

        /// <summary>
        /// Returns the detail model of one style. An id of 0 or less is not an error: it returns a
        /// blank model whose only non-default value is ResultColumnsComeFirst = true, which serves
        /// as the form for a new style.
        /// </summary>
        [HttpGet("detail")]
        [Produces("application/json")]
        public IActionResult GetDetail(int id)
        {
            return DoCallExceptionWrapped(() =>
                                          {
                                              SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                                              if (project == null)
                                              {
                                                  return ProjectNotFound(null);
                                              }

                                              User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                                              if (user == null)
                                              {
                                                  return UserNotFound(null);
                                              }

                                              if (!CanViewProjectQuickStyles(user))
                                              {
                                                  return this.JsonForbidden();
                                              }

                                              if (id <= 0)
                                              {
                                                  return Json(new
                                                              {
                                                                  success = true,
                                                                  model = new ProjectQuickStyleDetailViewModel
                                                                          {
                                                                              ResultColumnsComeFirst = true
                                                                          }
                                                              });
                                              }

                                              // A positive id that matches no style gives a JSON
                                              // error with HTTP 200, not a 404.
                                              QuickStyle style = project.QuickManager.GetQuickStyleByID(id);

                                              if (style == null)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleWasNotFound_Manual);
                                              }

                                              return Json(new
                                                          {
                                                              success = true,
                                                              model = CreateStyleDetailModel(project, style, user.ProjectSettings.ShowInformationTabPages)
                                                          });
                                          });
        }

        /// <summary>
        /// Creates a style when request.Id is 0 or less, or updates an existing one, after
        /// requiring a non-blank name that no other style already uses.
        /// </summary>
        [HttpPost("save-style")]
        [Produces("application/json")]
        public IActionResult SaveStyle([FromBody] ProjectQuickStyleSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
                                          {
                                              SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                                              if (project == null)
                                              {
                                                  return ProjectNotFound(null);
                                              }

                                              User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                                              if (user == null)
                                              {
                                                  return UserNotFound(null);
                                              }

                                              if (!CanViewProjectQuickStyles(user) || !CanManageProjectQuickStyles(project, user))
                                              {
                                                  return this.JsonForbidden();
                                              }

                                              if (request == null)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleWasNotFound_Manual);
                                              }

                                              string name = NormalizeName(request.Name);

                                              if (string.IsNullOrWhiteSpace(name))
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleNameIsRequired_Manual);
                                              }

                                              // The duplicate test compares trimmed names with an
                                              // ordinal, case-insensitive comparison and ignores
                                              // the category, so "Login" clashes with " login "
                                              // even in a different category. The style being
                                              // edited is excluded by its ID, and for a new style
                                              // (Id 0) every stored style is compared.
                                              bool duplicatedName = project.QuickManager.GetAllQuickStyles()
                                                                                   .Any(x => x.ID != request.Id && string.Equals(NormalizeName(x.Name), name, StringComparison.OrdinalIgnoreCase));

                                              if (duplicatedName)
                                              {
                                                  return this.JsonError(WebUiRes.UiAQuickStyleWithThisNameAlreadyExists_Manual);
                                              }

                                              // A positive id that matches no style is rejected
                                              // below rather than creating a new style.
                                              QuickStyle style = request.Id > 0 ? project.QuickManager.GetQuickStyleByID(request.Id) : project.QuickManager.CreateNewQuickStyle();

                                              if (request.Id > 0 && style == null)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleWasNotFound_Manual);
                                              }

                                              style.Name = name;
                                              // The category is trimmed like the name, while the
                                              // description is stored as sent, with null becoming
                                              // empty.
                                              style.UICategoryName = NormalizeName(request.CategoryName);
                                              style.DescriptionRaw = request.DescriptionRaw ?? string.Empty;
                                              style.AdvancedSettings.ResultColumnsComeFirst = request.ResultColumnsComeFirst;
                                              style.AdvancedSettings.ShowHtmlPreviewDuringTesting = request.ShowHtmlPreviewDuringTesting;
                                              style.Store();

                                              // The reply includes indexModel as well, because the
                                              // default-style options show style names and
                                              // categories that this save may have changed.
                                              return Json(new
                                                          {
                                                              success = true,
                                                              message = WebUiRes.UiQuickStyleSaved_Manual,
                                                              model = CreateStyleDetailModel(project, style, user.ProjectSettings.ShowInformationTabPages),
                                                              indexModel = CreateIndexModel(project, user),
                                                              styleInList = CreateStyleInListModel(project, style)
                                                          });
                                          });
        }

        /// <summary>
        /// Deletes one or more styles together with their fields. Either all requested styles are
        /// deleted or none are, since every check runs before the first delete.
        /// </summary>
        [HttpPost("delete-style")]
        [Produces("application/json")]
        public IActionResult DeleteStyle([FromBody] ProjectQuickStyleIdRequest request)
        {
            return DoCallExceptionWrapped(() =>
                                          {
                                              SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                                              if (project == null)
                                              {
                                                  return ProjectNotFound(null);
                                              }

                                              User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                                              if (user == null)
                                              {
                                                  return UserNotFound(null);
                                              }

                                              if (!CanViewProjectQuickStyles(user) || !CanManageProjectQuickStyles(project, user))
                                              {
                                                  return this.JsonForbidden();
                                              }

                                              // A null request is accepted here and simply yields
                                              // no ids, which leads to the not-found error below.
                                              List<int> requestedIds = new List<int>();

                                              if (request != null)
                                              {
                                                  if (request.Id > 0)
                                                  {
                                                      requestedIds.Add(request.Id);
                                                  }

                                                  // Ids from Id and from the Ids array are merged,
                                                  // with only positive values kept. Duplicates are
                                                  // removed just below, so [3] plus [3, 4] gives [3,
                                                  // 4].
                                                  requestedIds.AddRange((request.Ids ?? System.Array.Empty<int>()).Where(id => id > 0));
                                              }

                                              requestedIds = requestedIds.Distinct().ToList();

                                              if (requestedIds.Count <= 0)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleWasNotFound_Manual);
                                              }

                                              // The requested ids are matched against all of the
                                              // project's styles. Any id without a style makes the
                                              // counts differ, and the request fails.
                                              List<QuickStyle> styles = project.QuickManager.GetAllQuickStyles()
                                                                         .Where(style => requestedIds.Contains(style.ID))
                                                                         .ToList();

                                              if (styles.Count != requestedIds.Count)
                                              {
                                                  return this.JsonError(WebUiRes.UiTheQuickStyleWasNotFound_Manual);
                                              }

                                              // Deletion is refused when any selected style is
                                              // used by test cases, or when any of its fields
                                              // still has cells in the tables checked by
                                              // CountQuickStyleFieldUsage.
                                              if (styles.Any(style => CountQuickStyleUsage(project, style.ID) > 0 ||
                                                                      style.Fields.Any(field => CountQuickStyleFieldUsage(project, field.ID) > 0)))
                                              {
                                                  return this.JsonError(WebUiRes.UiThisQuickStyleIsStillUsed_Manual);
                                              }

                                              foreach (QuickStyle style in styles)
                                              {
                                                  // Deleting the current default style clears the
                                                  // setting first, so the project is not left with a
                                                  // default that points to a deleted style.
                                                  if (project.Settings.SettingsQuickStyles.QuickStyleForNewTestCases?.ID == style.ID)
                                                  {
                                                      project.Settings.SettingsQuickStyles.QuickStyleForNewTestCases = null;
                                                      project.Settings.SettingsQuickStyles.Store();
                                                  }

                                                  // The field list is copied with ToList before the
                                                  // loop, so deleting fields does not happen while
                                                  // style.Fields is being enumerated. The fields are
                                                  // deleted before the style itself.
                                                  foreach (QuickStyleField field in style.Fields.ToList())
                                                  {
                                                      field.Delete();
                                                  }

                                                  style.Delete();
                                              }

                                              return Json(new
                                                          {
                                                              success = true,
                                                              message = WebUiRes.UiQuickStyleDeleted_Manual,
                                                              model = CreateIndexModel(project, user)
                                                          });
                                          });
        }

        /// <summary>
        /// Sums the rows in three test-case tables whose QuickStyleID matches the style. For
        /// example, 2 TestCases rows and 1 PlannedTestCases row give 3.
        /// </summary>
        private static int CountQuickStyleUsage(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, int styleId)
        {
            return CountRows(project, "QuickStyleID", styleId, "TestCases", "RunnableTestCases", "PlannedTestCases");
        }

        /// <summary>
        /// Sums the rows whose QuickStyleFieldID matches the field, across the three quick-cell
        /// tables and the two result-item detail-cell tables.
        /// </summary>
        private static int CountQuickStyleFieldUsage(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, int fieldId)
        {
            return CountRows(project, "QuickStyleFieldID", fieldId,
                             "TestCaseQuickCells",
                             "RunnableTestCaseQuickCells",
                             "PlannedTestCaseQuickCells",
                             "PlannedTestCaseResultItemDetailCells",
                             "RunnableTestCaseResultItemDetailCells");
        }

        /// <summary>
        /// Counts matching rows across the given tables and skips every table the database does not
        /// list, so a missing table counts as zero instead of failing the query.
        /// </summary>
        private static int CountRows(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string columnName, int id, params string[] tables)
        {
            // Table names are matched case-insensitively. A null name list from the querier is
            // treated as empty, which makes every count zero.
            HashSet<string> existingTables = new HashSet<string>(project.DataQuerier.GetTableNames() ?? System.Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            int count = 0;

            foreach (string table in tables.Where(existingTables.Contains))
            {
                // The column and table names come from the fixed lists in the two callers, and id
                // is an int. Each query passes its table name in the DataCacheInformation, and the
                // result is converted with ConvertHelper.ToInt32 before being added to the total.
                count += ConvertHelper.ToInt32(project.DataQuerier.ExecuteValue($"SELECT COUNT(*) FROM [{table}] WHERE [{columnName}]={id}", new DataCacheInformation(new[] { table })));
            }

            return count;
        }
    }
}
