/*
 * Handles two groups of edits in the requirements area. The maintenance endpoints each resolve a
 * project, user and chapter through one shared validation step. They then pass the request to the
 * maintenance service and turn its result into a toast and a redirect back to the chapter page.
 * The object-attribute endpoint accepts JSON for a folder, document or chapter, checks view and
 * edit rights, and runs the save inside an edit-fingerprint guard. That save deletes the requested
 * direct attributes first, then creates or updates each submitted attribute in order, and returns
 * refreshed attribute models or the first error met.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

    public sealed partial class RequirementsController: ProjectMvcBaseController
    {
        /// <summary>
        /// Picks the view check by the element's runtime type, building a new tree controller for
        /// the project and user on each call. Any element that is not a test case, chapter or
        /// planned test case falls through to the default and counts as viewable.
        /// </summary>
        private static bool CanViewRequirementChainElement(Project project, User user, IChainElement item)
        {
            switch(item)
            {
                case TestCase testCase:
                    return new TestCaseTreeController(project, user).CanViewTestCase(testCase);
                case ReqChapter chapter:
                    return new ReqChapterTreeController(project, user).CanViewChapter(chapter);
                case PlannedTestCase plannedTestCase:
                    return new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedTestCase);
                default:
                    return true;
            }
        }
        /// <summary>
        /// Each maintenance POST follows the same sequence: validate the context, call one service
        /// method, then report and redirect. The route id and the body's RequirementId must agree,
        /// which GetMaintenanceContextAsync enforces.
        /// </summary>
        [HttpPost("chapter/{id:int}/maintenance/baseline")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> SaveMaintenanceBaseline(
            [FromRoute]
            int id,
            RequirementMaintenanceBaselineRequest request,
            CancellationToken cancellationToken)
        {
            var context = await GetMaintenanceContextAsync(id, request.RequirementId, cancellationToken);
            // Item4 holds the error result, and when it is set the other tuple parts may be null,
            // so nothing after this return may run.
            if(context.Item4 is not null)
            {
                return context.Item4;
            }

            // A missing expected object version is sent as an empty string rather than null.
            var result = await requirementMaintenanceService.SaveBaselineAsync(
                context.Item1,
                context.Item2,
                context.Item3,
                request.ExpectedRevision,
                request.ExpectedObjectVersion ?? string.Empty,
                cancellationToken);
            // The success message is shown only when the service reports success; on failure the
            // message key is chosen from result.Code.
            return CompleteMaintenanceMutation(result, id, "UiRequirementMaintenanceBaselineSaved_Manual");
        }
        /// <summary>
        /// Unlike the baseline save, the whole request object is passed to the service instead of
        /// selected fields.
        /// </summary>
        [HttpPost("chapter/{id:int}/maintenance/decision")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> SaveMaintenanceDecision(
            [FromRoute]
            int id,
            RequirementMaintenanceDecisionRequest request,
            CancellationToken cancellationToken)
        {
            var context = await GetMaintenanceContextAsync(id, request.RequirementId, cancellationToken);
            if(context.Item4 is not null)
            {
                return context.Item4;
            }

            var result = await requirementMaintenanceService.SaveDecisionAsync(
                context.Item1,
                context.Item2,
                context.Item3,
                request,
                cancellationToken);
            return CompleteMaintenanceMutation(result, id, "UiRequirementMaintenanceDecisionSaved_Manual");
        }
        /// <summary>
        /// Same flow as the decision save, ending with the baseline-deleted message on success.
        /// </summary>
        [HttpPost("chapter/{id:int}/maintenance/delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteMaintenanceBaseline(
            [FromRoute]
            int id,
            RequirementMaintenanceDeleteRequest request,
            CancellationToken cancellationToken)
        {
            var context = await GetMaintenanceContextAsync(id, request.RequirementId, cancellationToken);
            if(context.Item4 is not null)
            {
                return context.Item4;
            }

            var result = await requirementMaintenanceService.DeleteBaselineAsync(
                context.Item1,
                context.Item2,
                context.Item3,
                request,
                cancellationToken);
            return CompleteMaintenanceMutation(result, id, "UiRequirementMaintenanceBaselineDeleted_Manual");
        }
        /// <summary>
        /// Runs the shared checks in a fixed order and returns at the first failure, with the
        /// failing IActionResult in the last tuple slot, or null there on success. Later checks
        /// depend on earlier ones: the user lookup needs the project, and the chapter is looked up
        /// only after the AI access check passes.
        /// </summary>
        private async Task<(Project project, User user, ReqChapter chapter, IActionResult result)> GetMaintenanceContextAsync(
            int routeId,
            int requestId,
            CancellationToken cancellationToken)
        {
            var project = this.GetCurrentProject();
            if(project is null)
            {
                return (null, null, null, ProjectNotFound());
            }
            if(!project.Settings.RequirementsEnabled)
            {
                return (project, null, null, NotFound(WebUiRes.UiRequirementsAreNotActive_4605549B));
            }
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if(user is null)
            {
                return (project, null, null, UserNotFound());
            }
            // Rejects a body aimed at a different requirement than the URL. Route 12 with
            // RequirementId 13 gives BadRequest, and so does route 0 even with a matching body.
            if(routeId <= 0 || requestId != routeId)
            {
                return (project, user, null, BadRequest());
            }
            // Requires AI execution access. A denial returns the same NotFound as a missing
            // chapter, not Forbidden.
            var access = await aiAccessEvaluator.EvaluateAsync(project, user, AiAccessAction.Execution, true, cancellationToken);
            if(!access.IsAllowed)
            {
                return (project, user, null, NotFound());
            }
            var chapter = project.RequirementsManager.GetChapterByID(routeId);
            if(chapter is null)
            {
                return (project, user, null, NotFound());
            }
            // Only view permission is checked here; the chapter is returned alongside the
            // Forbidden result.
            if(!new ReqChapterTreeController(project, user).CanViewChapter(chapter))
            {
                return (project, user, chapter, HttpForbiddenResult());
            }
            return (project, user, chapter, null);
        }
        /// <summary>
        /// Turns a service result into a toast and a redirect. Despite the parameter name, callers
        /// pass the chapter id from the route.
        /// </summary>
        private IActionResult CompleteMaintenanceMutation(
            RequirementMaintenanceMutationResult result,
            int requirementId,
            string successResourceKey)
        {
            if(result.IsSuccess)
            {
                ToastNotification.Erfolg(RequirementMaintenanceWebLocalization.Get(successResourceKey));
            }
            else
            {
                // Maps the service code to a message key. "conflict" and "outdated" get their own
                // messages, and any other code, null included, falls back to the generic invalid
                // message.
                ToastNotification.Error(RequirementMaintenanceWebLocalization.Get(result.Code switch
                {
                    "conflict" => "UiRequirementMaintenanceConflict_Manual",
                    "outdated" => "UiRequirementMaintenanceOutdated_Manual",
                    _ => "UiRequirementMaintenanceInvalid_Manual"
                }));
            }
            // Falls back to a hand-built path if route generation yields null. The fragment makes
            // the browser jump to the element with that id on the chapter page.
            var actionUrl = Url.Action(nameof(RequirementsController.Chapter), new {id = requirementId})
                            ?? $"/project/requirements/chapter/{requirementId}";
            return Redirect(actionUrl + "#RequirementMaintenanceSection");
        }
/// <summary>
/// JSON endpoint that saves object attributes on one folder, document or chapter. The project,
/// requirements setting, user, request and attribute settings are checked first. ItemKind then
/// selects one of three branches, which differ only in the lookup and in the permission controllers
/// they use.
/// </summary>
[HttpPost("save-object-attributes")]
[Produces("application/json")]
public IActionResult SaveObjectAttributes([FromBody] RequirementObjectAttributesSaveRequest request)
    {
    // The whole body runs inside DoCallExceptionWrapped, so any exception from the lookups or the
    // save goes through that wrapper.
    return DoCallExceptionWrapped( () =>
        {
        var project = this.GetCurrentProject();

        if( project is null )
            {
            return ProjectNotFound();
            }

        if( !project.Settings.RequirementsEnabled )
            {
            return NotFound( WebUiRes.UiRequirementsAreNotActive_4605549B );
            }

        var user = project.UserManager.GetUserByID( this.GetCurrentUserId() );

        if( user is null )
            {
            return UserNotFound();
            }

        // A null body or a non-positive id is reported as an unknown item before any lookup is
        // tried.
        if( request is null
            || request.Id <= 0 )
            {
            return JsonError( WebUiRes.UiTheRequirementItemWasNotFound_9556364D );
            }

        // Both attributes and attribute tabs must be enabled; if either is off, the save is
        // rejected.
        if( !project.Settings.SettingsAttributeStyles.AttributesEnabled
            || !project.Settings.SettingsAttributeStyles.AttributeTabsEnabled )
            {
            return JsonError( WebUiRes.UiObjectAttributesAreDisabled_Manual );
            }

        // ItemKind is compared case-insensitively, so "Folder" and "FOLDER" both match. A null
        // kind matches no branch and ends in the invalid-type error.
        if( string.Equals( request.ItemKind,
                           "folder",
                           StringComparison.OrdinalIgnoreCase ) )
            {
                var folder = project.RequirementsManager.GetFolderByID( request.Id );

                if( folder is null )
                    {
                    return JsonError( WebUiRes.UiTheRequirementFolderWasNotFound_6B656E8E );
                    }

                // The view check and the edit check must both pass; failing either returns
                // Forbidden before any attribute is touched.
                if( !new ReqFolderTreeController( project,
                                                  user ).CanViewFolder( folder ) )
                    {
                    return HttpForbiddenResult();
                    }

                if( !new ReqFolderUserActionsController( project,
                                                         user ).CanEditReqFolder( folder ) )
                    {
                    return HttpForbiddenResult();
                    }

                // The save runs inside the lambda on whatever item the guard supplies as current,
                // rather than on the folder variable itself.
                return GuardRequirementAttributeEdit(
                           project,
                           user,
                           folder,
                           request.ExpectedEditFingerprint,
                           current => SaveObjectAttributes( project,
                                                            current,
                                                            request.Attributes,
                                                            request.DeletedAttributeIds ) );
            }

        if( string.Equals( request.ItemKind,
                           "document",
                           StringComparison.OrdinalIgnoreCase ) )
            {
                var document = project.RequirementsManager.GetDocumentByID( request.Id );

                if( document is null )
                    {
                    return JsonError( WebUiRes.UiTheRequirementDocumentWasNotFound_C522CD55 );
                    }

                if( !new ReqDocumentTreeController( project,
                                                    user ).CanViewDocument( document ) )
                    {
                    return HttpForbiddenResult();
                    }

                if( !new ReqDocumentUserActionsController( project,
                                                           user ).CanEditReqDocument( document ) )
                    {
                    return HttpForbiddenResult();
                    }

                return GuardRequirementAttributeEdit(
                           project,
                           user,
                           document,
                           request.ExpectedEditFingerprint,
                           current => SaveObjectAttributes( project,
                                                            current,
                                                            request.Attributes,
                                                            request.DeletedAttributeIds ) );
            }

        if( string.Equals( request.ItemKind,
                           "chapter",
                           StringComparison.OrdinalIgnoreCase ) )
            {
                var chapter = project.RequirementsManager.GetChapterByID( request.Id );

                if( chapter is null )
                    {
                    return JsonError( WebUiRes.UiTheRequirementChapterWasNotFound_880548CF );
                    }

                if( !new ReqChapterTreeController( project,
                                                   user ).CanViewChapter( chapter ) )
                    {
                    return HttpForbiddenResult();
                    }

                if( !new ReqChapterUserActionsController( project,
                                                          user ).CanEditReqChapter( chapter ) )
                    {
                    return HttpForbiddenResult();
                    }

                return GuardRequirementAttributeEdit(
                           project,
                           user,
                           chapter,
                           request.ExpectedEditFingerprint,
                           current => SaveObjectAttributes( project,
                                                            current,
                                                            request.Attributes,
                                                            request.DeletedAttributeIds ) );
            }

        // Reached only when ItemKind matched none of the three kinds.
        return JsonError( WebUiRes.UiTheRequirementItemTypeIsInvalid_FF55E69B );
        } );
    }
/// <summary>
/// Deletes first, then saves, and stops at the first error. Work already done is not undone here:
/// deletions, and items stored before a failing item, stay as they are within this method. On
/// success the error slot is null and the second slot holds attribute models built after all
/// changes.
/// </summary>
private (string errorMessage, object savedAttributes) SaveObjectAttributes(Project project,
                                                                   IAttributeAware attributeAware,
                                                                   IReadOnlyCollection<RequirementObjectAttributeSaveItem> attributes,
                                                                   IReadOnlyCollection<int> deletedAttributeIds )
    {
    var errorMessage = DeleteDirectObjectAttributes( project,
                                                     attributeAware,
                                                     deletedAttributeIds );

    if( !string.IsNullOrEmpty( errorMessage ) )
        {
        return (errorMessage, null);
        }

    // A null attribute list is treated as empty, so a request that only deletes attributes is
    // valid.
    foreach( var item in attributes ?? Array.Empty<RequirementObjectAttributeSaveItem>() )
        {
        errorMessage = SaveObjectAttribute( project,
                                            attributeAware,
                                            item );

        if( !string.IsNullOrEmpty( errorMessage ) )
            {
            return (errorMessage, null);
            }
        }

    return (null, RequirementDetailViewModelHelper.CreateObjectAttributeModels( attributeAware ));
    }
/// <summary>
/// Returns an empty string on success and an error message otherwise; the caller tests the result
/// with IsNullOrEmpty.
/// </summary>
private static string DeleteDirectObjectAttributes( Project project,
                                                    IAttributeAware attributeAware,
                                                    IReadOnlyCollection<int> deletedAttributeIds )
    {
    // Ids of zero or below are skipped, and duplicates are handled once. For example, [0, 5, 5, 7]
    // deletes 5 and then 7.
    foreach( var id in (deletedAttributeIds ?? Array.Empty<int>())
                .Where( id => id > 0 )
                .Distinct() )
        {
            var attribute = project.AttributeManager.GetAttributeByID( id );

            // Only attributes that pass the direct-attribute check for this item may be deleted.
            // An id that fails it stops the loop with an error, and earlier deletions stay in
            // place.
            if( !RequirementDetailViewModelHelper.IsDirectObjectAttribute( attributeAware,
                                                                           attribute ) )
            {
                return WebUiRes.UiObjectAttributeWasNotFound_Manual;
            }

            attribute.Delete();
        }

    return string.Empty;
    }
/// <summary>
/// Creates or updates one attribute from a submitted item, returning an empty string on success or
/// an error message.
/// </summary>
private static string SaveObjectAttribute( Project project,
                                           IAttributeAware attributeAware,
                                           RequirementObjectAttributeSaveItem item )
    {
    var name = item.Name?.Trim() ?? string.Empty;

    if( string.IsNullOrWhiteSpace( name ) )
        {
        return WebUiRes.UiTheNameIsRequired_727D7228;
        }

    // A positive Id refers to an existing attribute, looked up among the item's cumulated
    // effective attributes. An Id of 0 or below creates a new attribute.
    var attribute = item.Id > 0
                        ? FindCumulatedObjectAttribute( attributeAware,
                                                      item.Id )
                        : CreateNewObjectAttribute( project,
                                                    attributeAware,
                                                    item );

    if( attribute is null )
        {
        // A null from the creation path when a style field id was given means that field is not
        // offered for this item; every other null is a missing attribute. For example, Id 0 with
        // AttributeStyleFieldId 4, where field 4 is not in the style, gives the style-field
        // message.
        return item.Id <= 0 && item.AttributeStyleFieldId > 0
            ? WebUiRes.UiObjectAttributeStyleFieldIsNotAvailable_Manual
            : WebUiRes.UiObjectAttributeWasNotFound_Manual;
        }


    // Existing attributes cannot be renamed. Names are compared after trimming, using ordinal
    // comparison, so "Owner" against a stored "owner" is rejected.
    if( item.Id > 0
        && !string.Equals( attribute.Name?.Trim(),
                           name,
                           StringComparison.Ordinal ) )
        {
        return WebUiRes.UiObjectAttributeNameCannotBeChanged_Manual;
        }

    // If the attribute does not pass the direct check for this item, an unchanged submission does
    // nothing. A changed one is cloned with its ids reset, and the assignments below then go to
    // the clone.
    if( !RequirementDetailViewModelHelper.IsDirectObjectAttribute( attributeAware,
                                                                   attribute ) )
        {
        if( HasSameObjectAttributeContent( attribute,
                                           item ) )
            {
            return string.Empty;
            }

        attribute = (Attribute)attribute.Clone();
        attribute.ResetID();
        attribute.ResetUniqueID();
        }

    // Setting Parent attaches the stored attribute, whether new, existing or cloned, to this item.
    attribute.Parent = attributeAware;
    attribute.UICategoryName = NormalizeObjectAttributeCategoryName( item.CategoryName );
    attribute.Name = name;
    // A null value is stored as an empty string; this overwrites any style-field default set when
    // the attribute was created.
    attribute.Value = item.Value?.Trim() ?? string.Empty;
    attribute.Entail = item.Entail;
    attribute.Store();

    return string.Empty;
    }
/// <summary>
/// Returns a new attribute from the manager, bound to a style field when one is requested, or null
/// when the requested field is not available for this item.
/// </summary>
private static Attribute CreateNewObjectAttribute( Project project,
                                               IAttributeAware attributeAware,
                                               RequirementObjectAttributeSaveItem item )
    {
    var attribute = project.AttributeManager.CreateNewAttribute();

    // When no style field is requested, the attribute is returned without a field set.
    if( item.AttributeStyleFieldId <= 0 )
        {
        return attribute;
        }

    var attributeStyleField = FindAvailableObjectAttributeStyleField( attributeAware,
                                                                   item.AttributeStyleFieldId );

    if( attributeStyleField is null )
        {
        return null;
        }

    attribute.AttributeStyleField = attributeStyleField;
    // Starts the value at the field's expanded default, though SaveObjectAttribute replaces it
    // with the submitted value before storing.
    attribute.Value = attributeStyleField.FieldInfo.DefaultValueExpanded;

    return attribute;
    }
/// <summary>
/// Looks only in the item's effective default attribute style; a missing style or an empty field
/// list yields null.
/// </summary>
private static AttributeStyleField FindAvailableObjectAttributeStyleField( IAttributeAware attributeAware,
                                                                        int attributeStyleFieldId )
    {
    var attributeStyle = attributeAware.EffectiveDefaultAttributeStyleForThisElement;
    var fields = attributeStyle?.Fields;

    if( fields is null
        || fields.Count <= 0 )
        {
        return null;
        }

    // A field must match the id and also be available for this item according to the view model
    // helper; the first such field wins. Cast throws if any element is not an AttributeStyleField.
    return fields
        .Cast<AttributeStyleField>()
        .FirstOrDefault( field => field.ID == attributeStyleFieldId
                                  && RequirementDetailViewModelHelper.IsObjectAttributeStyleFieldAvailable( attributeAware,
                                                                                                            field ) );
    }
/// <summary>
/// Searches the cumulated effective attributes rather than only direct ones, so SaveObjectAttribute
/// still has to check directness. Returns null when no id matches.
/// </summary>
private static Attribute FindCumulatedObjectAttribute( IAttributeAware attributeAware,
                                                     int id )
    {
    return attributeAware.CumulatedEffectiveAttributes
        .Cast<Attribute>()
        .FirstOrDefault( attribute => attribute.ID == id );
    }
    }
}
