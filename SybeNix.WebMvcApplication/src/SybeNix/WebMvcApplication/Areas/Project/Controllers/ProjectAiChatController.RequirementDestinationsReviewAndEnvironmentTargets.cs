/*
 * Builds the lists of targets that the AI chat can offer for requirement copy, move and attachment
 * actions, for review workflow actions and for test environment actions, and answers whether a
 * user can use any review or test environment action at all. Requirement destinations are found by
 * looking up the source item, testing every candidate folder, document or chapter against the copy
 * or move permission check, mapping each hit to an ActionTarget with a display path, then
 * filtering by the query text and sorting by path. Review and test environment lookups return an
 * OkObjectResult whose payload carries ok, truncated and up to 50 targets. Fetching 51 items and
 * showing 50 lets truncated tell whether more matches exist. The CanUseAny methods ask the same
 * services for at least one allowed target or permission.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using BugTrackerApi;
using Microsoft.AspNetCore.Mvc;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
  {
    /// <summary>
    /// Walks folders, then documents, then chapters at every depth, keeping each item whose owner
    /// resolution succeeds for this user with the final flag set to true; the result is a lazy
    /// sequence in that order and is neither sorted nor capped here.
    /// </summary>
    private static IEnumerable<ActionTarget> FindRequirementAttachmentTargets(Runtime.Code.BusinessLogic.Projects.Project project, User user) => project.RequirementsManager.GetAllReqFolders().Where(item => RequirementAttachmentActionService.ResolveOwner(project, user, RequirementFolderTargetKind, item.ID, true).IsSuccess).Select(ToRequirementTarget).Concat(project.RequirementsManager.GetAllReqDocuments().Where(item => RequirementAttachmentActionService.ResolveOwner(project, user, RequirementDocumentTargetKind, item.ID, true).IsSuccess).Select(ToRequirementTarget)).Concat(project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(item => RequirementAttachmentActionService.ResolveOwner(project, user, RequirementChapterTargetKind, item.ID, true).IsSuccess).Select(ToRequirementTarget));
    /// <summary>
    /// Returns at most 51 destinations, sorted by path, for the copy or move capability named by
    /// capabilityId; the query matches either title or path, ignoring case under the current
    /// culture.
    /// </summary>
    private static ActionTarget[] FindRequirementDestinationTargets(Runtime.Code.BusinessLogic.Projects.Project project, User user, string capabilityId, string query, int? sourceId)
        {
            // Without a source item there is nothing to check a destination against, so no targets
            // are returned.
            if (!sourceId.HasValue)
                return Array.Empty<ActionTarget>();
            // Each copy/move pair shares one finder, which chooses the copy or move check by
            // comparing against the exact copy id; any capability id outside these six yields no
            // targets.
            var targets = capabilityId switch
            {
                "project.requirement-folder.copy" or "project.requirement-folder.move" => FindFolderDestinations(project, user, capabilityId, sourceId.Value),
                "project.requirement-document.copy" or "project.requirement-document.move" => FindDocumentDestinations(project, user, capabilityId, sourceId.Value),
                "project.requirement-chapter.copy" or "project.requirement-chapter.move" => FindChapterDestinations(project, user, capabilityId, sourceId.Value),
                _ => Array.Empty<ActionTarget>()
            };
            // A blank or whitespace query keeps every target. Sorting happens before Take, so the
            // 51 kept are the first by path: of 80 matches, only the first 51 in path order
            // survive.
            return targets.Where(item => string.IsNullOrWhiteSpace(query) || item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase) || item.Path.Contains(query, StringComparison.CurrentCultureIgnoreCase)).OrderBy(item => item.Path, StringComparer.CurrentCultureIgnoreCase).Take(51).ToArray();
        }   
        /// <summary>
        /// A missing source folder gives no targets. Every folder is a candidate, and any
        /// capability id other than the folder copy id is checked with CanMove.
        /// </summary>
        private static IEnumerable<ActionTarget> FindFolderDestinations(Runtime.Code.BusinessLogic.Projects.Project project, User user, string capabilityId, int sourceId){var source = project.RequirementsManager.GetFolderByID(sourceId); if (source is null) return Array.Empty<ActionTarget>(); return project.RequirementsManager.GetAllReqFolders().Where(target => capabilityId == "project.requirement-folder.copy" ? RequirementActionService.CanCopy(project, user, source, target) : RequirementActionService.CanMove(project, user, source, target)).Select(ToRequirementTarget);}
        /// <summary>
        /// Documents take folders as destinations; the source document is looked up first and a
        /// missing one gives an empty result.
        /// </summary>
        private static IEnumerable<ActionTarget> FindDocumentDestinations(Runtime.Code.BusinessLogic.Projects.Project project, User user, string capabilityId, int sourceId){var source = project.RequirementsManager.GetDocumentByID(sourceId); if (source is null) return Array.Empty<ActionTarget>(); return project.RequirementsManager.GetAllReqFolders().Where(target => capabilityId == "project.requirement-document.copy" ? RequirementActionService.CanCopy(project, user, source, target) : RequirementActionService.CanMove(project, user, source, target)).Select(ToRequirementTarget);}
        /// <summary>
        /// Chapters can go into documents or into other chapters, so both lists are tested,
        /// documents first; the copy flag is computed once and reused by both filters.
        /// </summary>
        private static IEnumerable<ActionTarget> FindChapterDestinations(Runtime.Code.BusinessLogic.Projects.Project project, User user, string capabilityId, int sourceId){var source = project.RequirementsManager.GetChapterByID(sourceId); if (source is null) return Array.Empty<ActionTarget>(); bool copy = capabilityId == "project.requirement-chapter.copy"; return project.RequirementsManager.GetAllReqDocuments().Where(target => copy ? RequirementActionService.CanCopy(project, user, source, target) : RequirementActionService.CanMove(project, user, source, target)).Select(ToRequirementTarget).Concat(project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(target => copy ? RequirementActionService.CanCopy(project, user, source, target) : RequirementActionService.CanMove(project, user, source, target)).Select(ToRequirementTarget));}
        /// <summary>
        /// Null titles become empty strings so the query filter's Contains call always has a string
        /// to search; the last argument is null for every requirement target.
        /// </summary>
        private static ActionTarget ToRequirementTarget(ReqFolder item) => new(item.ID, item.Title ?? string.Empty, RequirementPath(item), RequirementFolderTargetKind, null);
        private static ActionTarget ToRequirementTarget(ReqDocument item) => new(item.ID, item.Title ?? string.Empty, RequirementPath(item), RequirementDocumentTargetKind, null);
        private static ActionTarget ToRequirementTarget(ReqChapter item) => new(item.ID, item.Title ?? string.Empty, RequirementPath(item), RequirementChapterTargetKind, null);
        /// <summary>
        /// Picks the first usable label: the full visual path when present and not blank, otherwise
        /// TitleIntelligent for titled items, otherwise the ID formatted with the current culture,
        /// so an item with ID 42 and neither interface yields "42".
        /// </summary>
        private static string RequirementPath(Runtime.Code.BusinessLogic.Base.DBObjectBase item) => item is Runtime.Code.BusinessLogic.Path.IVisualPathProvider provider && !string.IsNullOrWhiteSpace(provider.FullVisualPath) ? provider.FullVisualPath : (item is Runtime.Code.BusinessLogic.ITitle title ? title.TitleIntelligent : item.ID.ToString(CultureInfo.CurrentCulture));
        private static IActionResult ReviewActionTargets(Runtime.Code.BusinessLogic.Projects.Project project, User user, string capabilityId, string query)
        {
            // A fresh service is built on each call, with null passed to its constructor.
            var service = new global::SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews.ReviewWorkflowService(null);
            // ReviewOperation maps the capability id to Start or Perform; asking for 51 lets the
            // response detect a 51st match without returning it.
            var targets = service.FindTargets(project, user, ReviewOperation(capabilityId), query, 51);
            // ok is fixed to false in this payload, whereas the policy and create branches of the
            // test environment lookup set it from a permission check; truncated is true only when
            // more than 50 targets came back, and only the first 50 are projected into the
            // anonymous shape.
            return new OkObjectResult(new
            {
                ok = false,
                truncated = targets.Count > 50,
                targets = targets.Take(50).Select(item => new
                {
                    id = item.Id,
                    title = item.Title,
                    path = item.Path,
                    kind = item.Kind
                })
            });
        }
        /// <summary>
        /// True when the user has at least one target for starting a review or for performing one;
        /// a limit of 1 is enough to prove existence, and the Perform query runs only when Start
        /// finds none.
        /// </summary>
        private static bool CanUseAnyReviewAction(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            var service = new global::SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews.ReviewWorkflowService(null);
            return service.FindTargets(project, user, global::SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews.ReviewWorkflowOperation.Start, null, 1).Count > 0
                || service.FindTargets(project, user, global::SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews.ReviewWorkflowOperation.Perform, null, 1).Count > 0;
        }
        /// <summary>
        /// Only the exact id "project.review.start" means Start; every other id, including unknown
        /// ones, maps to Perform.
        /// </summary>
        private static global::SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews.ReviewWorkflowOperation ReviewOperation(string capabilityId)
            => capabilityId == "project.review.start" ? global::SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews.ReviewWorkflowOperation.Start : global::SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews.ReviewWorkflowOperation.Perform;
        private static IActionResult TestEnvironmentActionTargets(Runtime.Code.BusinessLogic.Projects.Project project, User user, string capabilityId, string query)
        {
            // Policy update and predefined environment creation act on the project itself, so they
            // return no targets and report the permission check in ok.
            if (capabilityId == "project.test-environment-policy.update")
                return new OkObjectResult(new { ok = EnvironmentPolicyActionService.CanUpdate(project, user), truncated = false, targets = Array.Empty<object>() });
            if (capabilityId == "project.predefined-test-environment.create")
                return new OkObjectResult(new { ok = PredefinedEnvironmentActionService.CanCreate(project, user), truncated = false, targets = Array.Empty<object>() });

            // The ordered predefined list is read before branching and is passed whole to each
            // target mapping in the last branch.
            var predefined = global::SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings.PredefinedTestEnvironmentService.GetOrdered(project);
            // Allowed-environment updates delegate to AllowedEnvironmentTargets. Plan environment
            // updates test every environment at all depths, match the query on name or full path,
            // sort by path and keep 51. Any other capability filters predefined environments,
            // matching the query on name only, keeps the GetOrdered order and keeps 51.
            var targets = capabilityId == "project.allowed-test-environments.update" ? AllowedEnvironmentTargets(project, user, query) : capabilityId == "project.test-environment.update" ?
                project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat().Where(item => PlanEnvironmentActionService.CanUpdate(project, user, item)).Where(item => MatchesEnvironmentQuery(item.Name, item.FullVisualPath, query)).OrderBy(item => item.FullVisualPath, StringComparer.CurrentCultureIgnoreCase).Take(51).Select(ToTestEnvironmentTarget).ToArray() :
                predefined.Where(item => CanUsePredefinedEnvironment(project, user, item, capabilityId)).Where(item => MatchesEnvironmentQuery(item.Name, item.Name, query)).Take(51).Select(item => ToPredefinedEnvironmentTarget(item, predefined)).ToArray();
            // Same truncation rule as the review payload: more than 50 targets sets truncated and
            // only 50 are sent, each with its allowed directions.
            return new OkObjectResult(new
            {
                ok = false,
                truncated = targets.Length > 50,
                targets = targets.Take(50).Select(item => new
                {
                    id = item.Id,
                    title = item.Title,
                    path = item.Path,
                    kind = item.Kind,
                    allowedDirections = item.AllowedDirections
                })
            });
        }
        /// <summary>
        /// Stops at the first permission found. Because &amp;&amp; binds tighter than ||,
        /// IsAvailable gates only the last check, which casts containers to DBObjectBase so they
        /// can be joined with test plans and tested by one CanUpdate call.
        /// </summary>
        private static bool CanUseAnyTestEnvironmentAction(Runtime.Code.BusinessLogic.Projects.Project project, User user)
            => EnvironmentPolicyActionService.CanUpdate(project, user) || PredefinedEnvironmentActionService.CanCreate(project, user)
               || global::SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings.PredefinedTestEnvironmentService.GetOrdered(project).Any(item => PredefinedEnvironmentActionService.CanUpdate(project, user, item) || PredefinedEnvironmentActionService.CanDelete(project, user, item))
               || project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat().Any(item => PlanEnvironmentActionService.CanUpdate(project, user, item))
               || AllowedEnvironmentActionService.IsAvailable(project) && project.TestContainerManager.GetAllTestContainersDeepFlat().Cast<Runtime.Code.BusinessLogic.Base.DBObjectBase>().Concat(project.TestPlanManager.GetAllTestPlansDeepFlat()).Any(item => AllowedEnvironmentActionService.CanUpdate(project, user, item));
    }
