/*
 * Serves several project user-management endpoints: an LDAP role rule editor that acts on a posted
 * operation string, CSV and XLSX exports of the user permissions report, and an inline toggle that
 * activates or deactivates a user. It also holds static helpers that sync a user's group
 * memberships and save editable dynamic attribute values. Each entry point first resolves the
 * current project, then the acting user, then checks permissions before doing any work.
 * ProjectUserAccountError turns a failed account mutation result into a forbidden result or a JSON
 * error for the set-active endpoint.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Code.AI;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Controllers;
using SybeNix.WebMvcApplication.Localization;


#endregion

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectUsersController : Code.Http.ProjectMvcBaseController
    {
        /// <summary>
        /// Every branch that returns a view re-renders the same LdapRoleRules view from one model.
        /// The stored snapshot is fetched before any operation runs, so each branch can compare
        /// against or reload from the persisted state.
        /// </summary>
        async Task<IActionResult> RenderLdapRoleRules(LdapRoleRulesForm form, string operation, Guid? removeId)
        {
            // Shared demo visitors are refused before the project or user is looked up.
            if (await SybeNix.WebMvcApplication.Code.AI.Demo.PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
            {
                return HttpForbiddenResult();
            }

            // A post with no rule rows binds Rules as null, so it is replaced with an empty list
            // before RemoveAll, Count or Add use it.
            form.Rules ??= new List<LdapRoleRuleInput>();
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var actor = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (actor == null)
            {
                return UserNotFound();
            }

            // Editing rules needs both the view and the manage permission.
            if (!CanViewProjectUsers(actor) || !CanManageProjectUsers(project, actor))
            {
                return HttpForbiddenResult();
            }

            // With no configuration selected there is nothing to edit, so the user goes back to
            // the index page.
            if (form.ConfigurationId == Guid.Empty)
            {
                return RedirectToAction("Index");
            }

            var service = new UserLdapRoleRuleService(project, actor);
            var model = new LdapRoleRulesViewModel { Form = form };
            try
            {
                // If the snapshot cannot be read, the request ends here with a 400 carrying the
                // exception message, not an error shown in the view.
                model.Snapshot = service.Get(form.ConfigurationId);
                // A configuration that cannot be found leaves the name as an empty string rather
                // than failing.
                model.ConfigurationName = GetLdapImportConfiguration(project, form.ConfigurationId.ToString())?.Name ?? "";
            }
            catch (UserLdapRoleRuleException exception)
            {
                Logger.LogInformation(exception, "Cannot open LDAP role rules.");
                return BadRequest(exception.Message);
            }

            try
            {
                // Operation names are compared ordinally, so "Load" or "SAVE" match nothing and
                // end in the InvalidInput error.
                if (string.Equals(operation, "load", StringComparison.Ordinal))
                {
                    // Load throws away the posted rows and revision and replaces them with the
                    // stored ones.
                    LoadLdapRoleRulesForm(model);
                    return View("~/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml", model);
                }

                // A removeId wins over add, save and preview, whatever the operation is. The row
                // is only dropped from the posted list and nothing is persisted until a later
                // save.
                if (removeId.HasValue)
                {
                    form.Rules.RemoveAll(rule => rule.Id == removeId.Value);
                    return View("~/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml", model);
                }

                if (string.Equals(operation, "add", StringComparison.Ordinal))
                {
                    // Rows are capped at 50. With 50 rows present, add shows the Limit error and
                    // leaves the list unchanged.
                    if (form.Rules.Count >= 50)
                    {
                        model.Error = LdapRoleRuleLocalization.Get("Limit");
                        return View("~/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml", model);
                    }

                    // The new blank row gets a fresh Id so that a later remove can target it. It
                    // exists only in the form until saved.
                    form.Rules.Add(new LdapRoleRuleInput { Id = Guid.NewGuid() });
                    return View("~/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml", model);
                }

                // Remove and add run before validation, so rows can still be edited while the
                // input is invalid. Only save, preview and unknown operations are stopped here.
                if (!ModelState.IsValid)
                {
                    model.Error = LdapRoleRuleLocalization.Get("InvalidInput");
                    return View("~/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml", model);
                }

                if (string.Equals(operation, "save", StringComparison.Ordinal))
                {
                    // The posted revision goes to Save with the rules. The form is then reloaded
                    // from the returned snapshot so that the next post carries the new revision.
                    model.Snapshot = service.Save(form.ConfigurationId, form.Revision,
                        form.Rules.Select(rule => rule.ToRule()).ToArray());
                    LoadLdapRoleRulesForm(model);
                    model.Message = LdapRoleRuleLocalization.Get("Saved");
                    return View("~/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml", model);
                }

                if (string.Equals(operation, "preview", StringComparison.Ordinal))
                {
                    // Preview runs only against the revision the form was loaded from. A mismatch
                    // is thrown as RevisionConflict and shown as an error by the catch below.
                    if (!string.Equals(form.Revision, model.Snapshot.Revision, StringComparison.Ordinal))
                    {
                        throw new UserLdapRoleRuleException("RevisionConflict");
                    }

                    // SequenceEqual compares in order, so rules that differ in order or content
                    // from the stored ones count as unsaved, and preview is refused until they are
                    // saved.
                    if (!form.Rules.Select(rule => rule.ToRule())
                            .SequenceEqual(model.Snapshot.Rules.Select(view => view.Rule)))
                    {
                        model.Error = LdapRoleRuleLocalization.Get("Unsaved");
                        return View("~/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml", model);
                    }

                    // The Cancelable callback reports Cancel once the client has aborted the
                    // request, so a long preview can stop early.
                    model.Preview = service.Preview(form.ConfigurationId, form.Revision, new Cancelable(_ =>
                        HttpContext.RequestAborted.IsCancellationRequested ? CancelMode.Cancel : CancelMode.None));
                    return View("~/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml", model);
                }

                // Reached only by an unrecognised operation.
                model.Error = LdapRoleRuleLocalization.Get("InvalidInput");
            }
            catch (UserLdapRoleRuleException exception)
            {
                // Rule rejections are logged at information level and their message is shown in
                // the view, with the posted rows kept.
                Logger.LogInformation(exception, "LDAP role rule operation rejected: {Code}", exception.Code);
                model.Error = exception.Message;
            }
            catch (OperationCanceledException) when (HttpContext.RequestAborted.IsCancellationRequested)
            {
                // Cancellation is rethrown only when the client really aborted. Any other
                // OperationCanceledException falls into the generic handler below.
                throw;
            }
            catch (Exception exception)
            {
                // Unexpected failures are logged as errors and shown with a generic localized
                // message instead of the exception text.
                Logger.LogError(exception, "LDAP role rule operation failed.");
                model.Error = LdapRoleRuleLocalization.Get("OperationFailed");
            }

            return View("~/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml", model);
        }

        /// <summary>
        /// Needs model.Snapshot to be set. It overwrites both the form's revision and its rule rows
        /// with the stored ones.
        /// </summary>
        static void LoadLdapRoleRulesForm(LdapRoleRulesViewModel model)
        {
            model.Form.Revision = model.Snapshot.Revision;
            model.Form.Rules = model.Snapshot.Rules.Select(view => LdapRoleRuleInput.From(view.Rule)).ToList();
        }

        /// <summary>
        /// Export user permissions as CSV.
        /// </summary>
        [HttpGet("permissions-report/export")]
        [ReportExportPreview]
        public IActionResult ExportPermissionsReport()
        {
            // Only the view permission is needed to export, not the manage permission.
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var actor = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (actor == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectUsers(actor))
                {
                    return HttpForbiddenResult();
                }

                var controller = new UserManagementController(project);
                // The report data is built from the whole project by UserManagementController, and
                // the CSV helper is given localized column headings.
                var dataSet = controller.GenerateDataForUserPermissionsReport();
                var labels = new ProjectUserPermissionsReportCsvExportLabels(
                    AdminRes.UsersTitle,
                    WebUiRes.UiUserGroups_6D42F379,
                    AdminRes.Name,
                    AdminRes.IsActive,
                    AdminRes.LastLogin,
                    WebUiRes.UiGroups_5132E00C,
                    WebUiRes.UiRole_531BD6B9);

                var csv = ProjectUserPermissionsReportCsvExportHelper.CreateCsv(dataSet, labels);
                // The project title plus a fixed suffix is passed through MakeValidFileName before
                // it is used as the download name.
                var fileName = (project.TitleIntelligent + " - user-permissions.csv").MakeValidFileName();
                return File(csv, "text/csv; charset=utf-8", fileName);
            });
        }

        /// <summary>
        /// Export user permissions as XLSX.
        /// </summary>
        [HttpGet("permissions-report/export/xlsx")]
        [ReportExportPreview]
        public IActionResult ExportPermissionsReportExcel()
        {
            // Follows the CSV export step by step, reusing the same labels type, and differs only
            // in the helper and the content type.
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var actor = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (actor == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectUsers(actor))
                {
                    return HttpForbiddenResult();
                }

                var controller = new UserManagementController(project);
                var dataSet = controller.GenerateDataForUserPermissionsReport();
                var labels = new ProjectUserPermissionsReportCsvExportLabels(
                    AdminRes.UsersTitle,
                    WebUiRes.UiUserGroups_6D42F379,
                    AdminRes.Name,
                    AdminRes.IsActive,
                    AdminRes.LastLogin,
                    WebUiRes.UiGroups_5132E00C,
                    WebUiRes.UiRole_531BD6B9);

                var xlsx = ProjectUserPermissionsReportExcelExportHelper.CreateXlsx(dataSet, labels);
                var fileName = (project.TitleIntelligent + " - user-permissions.xlsx").MakeValidFileName();
                // The XLSX content type comes from a constant declared elsewhere in this partial
                // class.
                return File(xlsx, PermissionsReportExcelContentType, fileName);
            });
        }

        /// <summary>
        /// A non-blank result message takes precedence over the code. Denied becomes a forbidden
        /// result, and codes not listed fall back to the user-not-found message.
        /// </summary>
        IActionResult ProjectUserAccountError(ProjectUserAccountMutationResult result)
        {
            if (!string.IsNullOrWhiteSpace(result.Message))
            {
                return JsonError(result.Message);
            }

            return result.Code switch
            {
                ProjectUserAccountCode.Denied => HttpForbiddenResult(),
                ProjectUserAccountCode.UserNotFound => JsonError(WebResources.UserNotFound),
                ProjectUserAccountCode.ExternalUserReadOnly => JsonError(ProjectAiChatLocalization.ExternalProjectUserReadOnly),
                ProjectUserAccountCode.CurrentUserProtected => JsonError(WebResources.CannotDeleteOwnUser),
                ProjectUserAccountCode.DuplicateUserName => JsonError(WebUiRes.UiTheUserNameIsAlreadyInUse_Manual),
                ProjectUserAccountCode.PasswordInvalid => JsonError(Resources.AccountRes.PasswordTooShort),
                _ => JsonError(WebResources.UserNotFound),
            };
        }

        /// <summary>
        /// The selection is treated as the complete set of groups the user should belong to. Every
        /// project group that is not selected gets a removal call, so passing null removes the user
        /// from all groups. For example, with groups 1, 2 and 3 and a selection of [2, 2, 0], the
        /// set is {2}: the user is added to group 2 and removed from groups 1 and 3.
        /// </summary>
        internal static void UpdateUserGroupMemberships(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User targetUser,
            IEnumerable<int> selectedUserGroupIds)
        {
            var selectedIds = new HashSet<int>((selectedUserGroupIds ?? Array.Empty<int>()).Where(id => id > 0).Distinct());
            var userManager = project.UserManager;
            var allUserGroups = userManager.GetAllUserGroups();
            foreach (var userGroup in allUserGroups)
            {
                if (selectedIds.Contains(userGroup.ID))
                {
                    // The add and remove calls are made for every group whatever the current
                    // membership, so they are issued even when nothing changes.
                    UserManager.AddUserToGroup(targetUser, userGroup);
                }
                else
                {
                    UserManager.RemoveUserFromGroup(targetUser, userGroup);
                }
            }
        }


        /// <summary>
        /// Only the promoted fields of the element's effective default attribute style are
        /// considered. The method does nothing when there are no fields or no submitted values, and
        /// fields without a submitted value keep their stored value.
        /// </summary>
        internal static void SaveUserDynamicAttributes(IAttributeAware attributeAware, IReadOnlyCollection<ProjectUserDynamicAttributeSaveValue> values)
        {
            var fields = attributeAware.EffectiveDefaultAttributeStyleForThisElement?.PromotedFields;
            if (fields == null || fields.Count <= 0 || values == null || values.Count <= 0)
            {
                return;
            }

            foreach (var field in fields)
            {
                // Fields of types not on the editable list are skipped, even when a value was
                // submitted for them.
                if (!CanEditUserDynamicAttribute(field.FieldType))
                {
                    continue;
                }

                // If the same field Id is submitted more than once, the first value is used.
                var submittedValue = values.FirstOrDefault(x => x.Id == field.ID);
                if (submittedValue == null)
                {
                    continue;
                }

                var attribute = attributeAware.GetAttribute(field);
                if (attribute == null)
                {
                    continue;
                }

                // The submitted text goes through PrepareEditableValueForStorage before it is
                // assigned, and each attribute is stored on its own.
                attribute.Value = AttributeViewModelHelper.PrepareEditableValueForStorage(field, submittedValue.Value);
                attribute.Store();
            }
        }

        /// <summary>
        /// Ten field types are accepted as editable here, and any other type returns false.
        /// </summary>
        static bool CanEditUserDynamicAttribute(AttributeStyleFieldType type)
        {
            return type == AttributeStyleFieldType.NormalText ||
                   type == AttributeStyleFieldType.Password ||
                   type == AttributeStyleFieldType.MultilineText ||
                   type == AttributeStyleFieldType.UrlField ||
                   type == AttributeStyleFieldType.DropDownTwoChoices ||
                   type == AttributeStyleFieldType.DropDownPossibleValues ||
                   type == AttributeStyleFieldType.DropDownQuery ||
                   type == AttributeStyleFieldType.DateDayAndTime ||
                   type == AttributeStyleFieldType.DateDayOnly ||
                   type == AttributeStyleFieldType.Num;
        }

        /// <summary>
        /// Activate or deactivate a user inline from list view.
        /// </summary>
        [HttpPost("set-active")]
        [Produces("application/json")]
        public IActionResult SetActive([FromBody] ProjectUserSetActiveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var actor = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (actor == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectUsers(actor))
                {
                    return HttpForbiddenResult();
                }

                // Changing the active state needs the manage permission in addition to the view
                // permission.
                if (!CanManageProjectUsers(project, actor))
                {
                    return HttpForbiddenResult();
                }

                // A missing body or a non-positive Id is reported as a user-not-found JSON error,
                // not as a bad request.
                if (request == null || request.Id <= 0)
                {
                    return JsonError(WebResources.UserNotFound);
                }

                var result = UserAccounts.SetActiveFromWeb(project, actor, request.Id, request.IsActive);
                if (!result.IsSuccess)
                {
                    return ProjectUserAccountError(result);
                }

                // IsActive is read from the user returned in the result, so the client sees the
                // state after the change.
                return Json(new { Success = true, IsActive = result.User.IsActive });
            });
        }
    }
