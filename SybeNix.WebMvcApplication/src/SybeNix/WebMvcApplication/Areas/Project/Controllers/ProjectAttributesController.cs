/*
 * Serves a project's attribute maintenance page and the JSON endpoints behind its grid, which
 * load, save and delete attributes attached to the current project. Each action runs inside
 * DoCallExceptionWrapped and repeats the same guards in the same order: resolve the current
 * project, look up the current user in that project's user manager, then check permissions.
 * Viewing needs CanViewProjectAttributes, while saving and deleting also need
 * CanManageProjectAttributes. Style fields offered for new attributes come from the project's
 * effective default attribute style, minus single-instance fields the project already uses.
 * Validation failures come back as JSON with success false, and permission failures as status 403
 * with the same shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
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
    /// Provides project attribute maintenance services.
    /// </summary>
    [Area("Project")]
    [Route("project/attributes")]
    [Authorize(Policy = "project")]
    public sealed class ProjectAttributesController : ProjectMvcBaseController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectAttributesController"/> class.
        /// </summary>
        public ProjectAttributesController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectAttributesController> logger,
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
        /// Displays the attribute maintenance page.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                // The user is looked up in the project's own user manager, so a signed-in user
                // this project does not know gets UserNotFound instead of the page.
                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // The page answers with a plain forbidden result, while the JSON endpoints below
                // use JsonForbidden so the grid script still receives a body carrying success and
                // message.
                if (!CanViewProjectAttributes(project, user))
                {
                    return HttpForbiddenResult();
                }

                // The model also tells the view whether the user may manage attributes; Save and
                // Delete check that right again on the server.
                return View("~/Areas/Project/Views/ProjectAttributes/Index.cshtml", CreateModel(project, user));
            });
        }

        /// <summary>
        /// Loads attributes for the DevExtreme grid.
        /// </summary>
        [HttpGet("load")]
        [HttpPost("load")]
        [Produces("application/json")]
        public IActionResult LoadAttributes(DataSourceLoadOptions loadOption)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectAttributes(project, user))
                {
                    return JsonForbidden();
                }

                // Rows sort by category, then name, both case-insensitive in the current culture,
                // with ID as the last tiebreak. For example, "general/Alpha" with ID 7 and
                // "General/alpha" with ID 9 compare equal on the first two keys, so ID 7 comes
                // first.
                List<ProjectAttributeInListViewModel> rows = GetProjectAttributes(project)
                    .OrderBy(x => x.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
                    .ThenBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
                    .ThenBy(x => x.ID)
                    .Select(ToViewModel)
                    .ToList();

                // The full list is built in memory first, and DataSourceLoader then applies the
                // grid's paging, filtering and sorting options from loadOption on top of it.
                return Json(DataSourceLoader.Load(rows, loadOption));
            });
        }

        /// <summary>
        /// Saves an attribute.
        /// </summary>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectAttributeSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // Changing attributes needs both the view right and the edit right; either one
                // missing yields 403.
                if (!CanViewProjectAttributes(project, user) || !CanManageProjectAttributes(project, user))
                {
                    return JsonForbidden();
                }

                // The null check on the request runs after the permission checks, so a caller
                // without rights gets 403 before any validation message.
                if (request == null)
                {
                    return JsonError(WebUiRes.UiProjectAttributeCouldNotBeSaved_Manual);
                }

                // The name is trimmed, so a whitespace-only name becomes empty and is rejected
                // below.
                string name = NormalizeRequiredName(request.Name);
                if (string.IsNullOrWhiteSpace(name))
                {
                    return JsonError(WebUiRes.UiTheNameIsRequired_727D7228);
                }

                // A positive Id means updating an existing attribute; zero or a negative Id
                // creates a new one, which can be null when the requested style field is not
                // available.
                SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute = request.Id > 0
                    ? project.AttributeManager.GetAttributeByID(request.Id)
                    : CreateNewProjectAttribute(project, request);
                // A null from either branch is reported with the same style-field message, whether
                // the Id matched nothing or the style field was rejected.
                if (attribute == null)
                {
                    return JsonError(WebUiRes.UiObjectAttributeStyleFieldIsNotAvailable_Manual);
                }

                // An existing attribute must belong to this project, by ObjectID and ObjectType;
                // otherwise it is reported as not found and nothing is changed.
                if (request.Id > 0 && !IsOwnProjectAttribute(project, attribute))
                {
                    return JsonError(WebUiRes.UiProjectAttributeWasNotFound_Manual);
                }

                // Names cannot change on update. The stored name is trimmed and compared
                // ordinally, so a stored " Cost " matches a request "Cost", but "cost" does not.
                if (request.Id > 0 && !string.Equals(attribute.Name?.Trim(), name, StringComparison.Ordinal))
                {
                    return JsonError(WebUiRes.UiProjectAttributeNameCannotBeChanged_Manual);
                }

                // These assignments apply to new and existing attributes alike: Entail is always
                // set true, a blank category falls back to the default, and a null value becomes
                // empty.
                attribute.Parent = project;
                attribute.UICategoryName = NormalizeCategoryName(request.CategoryName);
                attribute.Name = name;
                attribute.Value = request.Value?.Trim() ?? string.Empty;
                attribute.Entail = true;
                // The attribute is stored before the response is built, and the returned row comes
                // from the stored object so the grid can refresh that row.
                attribute.Store();

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiProjectAttributeSaved_Manual,
                    data = ToViewModel(attribute)
                });
            });
        }

        /// <summary>
        /// Deletes one or more attributes.
        /// </summary>
        [HttpPost("delete")]
        [Produces("application/json")]
        public IActionResult Delete([FromBody] ProjectAttributeDeleteRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectAttributes(project, user) || !CanManageProjectAttributes(project, user))
                {
                    return JsonForbidden();
                }

                // A request may name attributes through the Ids list, the single Id, or both; a
                // null request yields an empty list and ends in the not-found error.
                List<int> ids = request?.Ids ?? new List<int>();
                // Non-positive ids are dropped and duplicates removed; for example, Ids [3, 0, 3]
                // with Id 5 become [3, 5].
                var effectiveIds = ids
                    .Concat(request != null && request.Id > 0 ? new[] { request.Id } : Array.Empty<int>())
                    .Where(id => id > 0)
                    .Distinct()
                    .ToList();

                if (effectiveIds.Count == 0)
                {
                    return JsonError(WebUiRes.UiProjectAttributeWasNotFound_Manual);
                }

                // Every id is checked before anything is deleted, so a single missing or foreign
                // id aborts the request with no attribute removed.
                foreach (int attributeId in effectiveIds)
                {
                    Runtime.Code.BusinessLogic.Attributes.Attribute attribute = project.AttributeManager.GetAttributeByID(attributeId);
                    if (!IsOwnProjectAttribute(project, attribute))
                    {
                        return JsonError(WebUiRes.UiProjectAttributeWasNotFound_Manual);
                    }
                }

                // The second pass looks each attribute up again by ID and deletes it, relying on
                // the first pass having confirmed that each one exists and belongs to the project.
                foreach (int attributeId in effectiveIds)
                {
                    project.AttributeManager.GetAttributeByID(attributeId).Delete();
                }

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiProjectAttributeDeleted_Manual
                });
            });
        }

        /// <summary>
        /// The view right is the project-settings view right of the user alone; the project
        /// argument does not enter the decision.
        /// </summary>
        internal static bool CanViewProjectAttributes(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return ProjectSettingsController.CanViewProjectSettings(user);
        }

        /// <summary>
        /// The edit right follows the same rule as editing project settings, evaluated by a
        /// ProjectUserActionsController built for this project and user.
        /// </summary>
        internal static bool CanManageProjectAttributes(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            ProjectUserActionsController action = new ProjectUserActionsController(project, user);
            return action.CanEditProjectSettings();
        }

        /// <summary>
        /// Builds the page model from the manage right, the project's attributes-enabled setting,
        /// the attribute count and the style fields still available for new attributes.
        /// </summary>
        private static ProjectAttributesIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectAttributesIndexViewModel
            {
                CanManageProjectAttributes = CanManageProjectAttributes(project, user),
                AttributesEnabled = project.Settings.SettingsAttributeStyles.AttributesEnabled,
                AttributeCount = GetProjectAttributes(project).Count,
                AvailableAttributeStyleFields = CreateAvailableAttributeStyleFieldModels(project)
            };
        }

        /// <summary>
        /// Reads the attributes through the IAttributeAware view of the project and copies them
        /// into a new list, so each caller enumerates them afresh.
        /// </summary>
        private static List<Runtime.Code.BusinessLogic.Attributes.Attribute> GetProjectAttributes(Runtime.Code.BusinessLogic.Projects.Project project)
        {
            return ((SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)project).Attributes.Cast<Runtime.Code.BusinessLogic.Attributes.Attribute>().ToList();
        }

        /// <summary>
        /// Entail is always reported as true, matching Save, which stores it as true; a null name
        /// or value is sent as empty, and AttributeStyleFieldID is cast to int for the grid.
        /// </summary>
        private static ProjectAttributeInListViewModel ToViewModel(SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute)
        {
            return new ProjectAttributeInListViewModel
            {
                Id = attribute.ID,
                AttributeStyleFieldId = (int)attribute.AttributeStyleFieldID,
                CategoryName = attribute.UICategoryName,
                Name = attribute.Name ?? string.Empty,
                Value = attribute.Value ?? string.Empty,
                ValueFormatted = attribute.ValueFormatted,
                Entail = true
            };
        }

        /// <summary>
        /// An attribute counts as the project's own only if it is neither null nor empty by
        /// DBObjectBase, its ObjectID equals the project ID, and its ObjectType equals the
        /// project's Type by ordinal comparison.
        /// </summary>
        private static bool IsOwnProjectAttribute(Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute)
        {
            return !DBObjectBase.IsNullOrEmpty(attribute) &&
                   attribute.ObjectID == project.ID &&
                   string.Equals(attribute.ObjectType, ((SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)project).Type, StringComparison.Ordinal);
        }

        private static string NormalizeRequiredName(string value)
        {
            return value?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// Trims the category and uses the default category name when nothing remains; for example,
        /// "  " becomes the default and " Finance " becomes "Finance".
        /// </summary>
        private static string NormalizeCategoryName(string value)
        {
            string normalized = value?.Trim() ?? string.Empty;
            return string.IsNullOrWhiteSpace(normalized)
                ? SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute.DefaultUICategoryName
                : normalized;
        }

        /// <summary>
        /// No status code is set, so the client must read the success flag to tell a failed save or
        /// delete from a successful one.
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
        /// Sends status 403 together with a body in the same success and message shape as
        /// JsonError, so the client can read both alike.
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
        /// Without a style field id the new attribute has no style field. Otherwise the field must
        /// be available, or null is returned, and the attribute starts with the field's expanded
        /// default value before Save applies the request's values.
        /// </summary>
        private static SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute CreateNewProjectAttribute(Runtime.Code.BusinessLogic.Projects.Project project, ProjectAttributeSaveRequest request)
        {
            SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute = project.AttributeManager.CreateNewAttribute();
            if (request.AttributeStyleFieldId <= 0)
            {
                return attribute;
            }

            SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleField field = FindAvailableProjectAttributeStyleField(project, request.AttributeStyleFieldId);
            if (field == null)
            {
                return null;
            }

            attribute.AttributeStyleField = field;
            attribute.Value = field.FieldInfo.DefaultValueExpanded;
            return attribute;
        }

        /// <summary>
        /// The field is searched only among the effective default style's fields and must pass the
        /// availability filter, so a field of another style, or a used single-instance field,
        /// yields null.
        /// </summary>
        private static SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleField FindAvailableProjectAttributeStyleField(Runtime.Code.BusinessLogic.Projects.Project project, int attributeStyleFieldId)
        {
            SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware = project;
            SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyle style = attributeAware.EffectiveDefaultAttributeStyleForThisElement;
            SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleFieldCollection fields = style?.Fields;
            if (fields == null || fields.Count <= 0)
            {
                return null;
            }

            return fields
                .Cast<SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleField>()
                .FirstOrDefault(field => field.ID == attributeStyleFieldId && IsProjectAttributeStyleFieldAvailable(attributeAware, field));
        }

        /// <summary>
        /// Uses the same style source and the same availability filter as
        /// FindAvailableProjectAttributeStyleField, so the options shown on the page match what
        /// Save will accept.
        /// </summary>
        private static List<ProjectAttributeStyleFieldOptionViewModel> CreateAvailableAttributeStyleFieldModels(Runtime.Code.BusinessLogic.Projects.Project project)
        {
            SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware = project;
            SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyle style = attributeAware.EffectiveDefaultAttributeStyleForThisElement;
            SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleFieldCollection fields = style?.Fields;
            if (fields == null || fields.Count <= 0)
            {
                return new List<ProjectAttributeStyleFieldOptionViewModel>();
            }

            return fields
                .Cast<SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleField>()
                .Where(field => IsProjectAttributeStyleFieldAvailable(attributeAware, field))
                .Select(field => new ProjectAttributeStyleFieldOptionViewModel
                {
                    Id = field.ID,
                    Caption = CreateProjectAttributeStyleFieldCaption(field),
                    Name = SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos.AttributeStyleFieldTypeInfoBase.CheckRemoveColon(field.FieldInfo.PromotionTextLabelIntelli),
                    DefaultValue = field.FieldInfo.DefaultValueExpanded ?? string.Empty,
                    AllowMultipleInstances = field.FieldInfo.AllowMultipleInstances
                })
                .ToList();
        }

        /// <summary>
        /// Multi-instance fields are always offered. A single-instance field is offered only while
        /// no cumulated effective attribute of the project uses it; for example, field 4 is hidden
        /// once any such attribute has AttributeStyleFieldID 4.
        /// </summary>
        private static bool IsProjectAttributeStyleFieldAvailable(SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware, SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleField field)
        {
            if (field.FieldInfo.AllowMultipleInstances)
            {
                return true;
            }

            return !attributeAware.CumulatedEffectiveAttributes
                .Cast<SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute>()
                .Any(attribute => attribute.AttributeStyleFieldID == field.ID);
        }

        /// <summary>
        /// Prefixes the style name unless it is blank or equals the field name, ignoring case.
        /// Style "Contract" with field "Budget" gives "Contract - Budget", while style "Budget"
        /// with field "budget" gives "budget". Only the style name is trimmed.
        /// </summary>
        private static string CreateProjectAttributeStyleFieldCaption(SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleField field)
        {
            string fieldName = field.Name ?? string.Empty;
            string styleName = field.AttributeStyle?.Name?.Trim() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(styleName) || string.Equals(fieldName, styleName, StringComparison.CurrentCultureIgnoreCase))
            {
                return fieldName;
            }

            return styleName + " - " + fieldName;
        }
    }
}
