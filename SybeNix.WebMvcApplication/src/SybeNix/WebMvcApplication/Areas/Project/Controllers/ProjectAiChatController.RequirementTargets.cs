/*
 * Decides which requirement folders, documents and chapters a user may pick as targets for an AI
 * chat capability, and whether the project root may be one. CanUseRequirementRoot answers the root
 * question, using create, import, copy and move permission checks. FindRequirementTargets chooses
 * a candidate set and a permission predicate for each capability id, then filters by the search
 * text, sorts by path and caps the result. Destination searches go to
 * FindRequirementDestinationTargets, and Word import searches go to
 * FindRequirementWordImportTargets, which asks RequirementWordImportService for each folder,
 * document and chapter.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Ralvenor.VoyagerLibrary.Core.Data.Caching;
    using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
    using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
    using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// Project-scoped AI Chat endpoints.
    /// </summary>
    public sealed partial class ProjectAiChatController : ProjectMvcBaseController
    {
        /// <summary>
        /// Reports whether the project root is a valid target for the capability, either as the
        /// item being acted on or as a copy or move destination. Any capability id not listed
        /// returns false.
        /// </summary>
        private static bool CanUseRequirementRoot(Project project, User user, string capabilityId, bool destination, int? sourceId)
        {
            // Outside destination mode, the root qualifies only for creating folders or documents
            // and for Word import. The Word import check passes the kind "root" with id 0 and
            // needs a non-null resolved destination.
            if (!destination)
            {
                return capabilityId switch
                {
                    "project.requirement.word-import" => RequirementWordImportService.ResolveDestination(project, user, "root", 0) != null,
                    "project.requirement-folder.create" => RequirementActionService.CanCreateFolder(project, user, null),
                    "project.requirement-document.create" => RequirementActionService.CanCreateDocument(project, user, null),
                    _ => false,
                };
            }

            // A copy or move destination can only be judged against the item being copied or
            // moved, so the root is refused when no source id is given.
            if (sourceId is null)
                return false;

            // The source id is looked up as a folder or as a document, depending on the
            // capability. If the lookup returns null, the pattern fails and the answer is false.
            // Chapter copy and move are not listed, so the root is never a destination for them
            // here.
            return capabilityId switch
            {
                "project.requirement-folder.copy" => project.RequirementsManager.GetFolderByID(sourceId.Value, default) is { } folder && RequirementActionService.CanCopy(project, user, folder, null),
                "project.requirement-folder.move" => project.RequirementsManager.GetFolderByID(sourceId.Value, default) is { } folder && RequirementActionService.CanMove(project, user, folder, null),
                "project.requirement-document.copy" => project.RequirementsManager.GetDocumentByID(sourceId.Value, default) is { } document && RequirementActionService.CanCopy(project, user, document, null),
                "project.requirement-document.move" => project.RequirementsManager.GetDocumentByID(sourceId.Value, default) is { } document && RequirementActionService.CanMove(project, user, document, null),
                _ => false,
            };
        }

        /// <summary>
        /// Returns the targets the user may act on for the capability, narrowed by the query text.
        /// The candidate sets are built lazily, so each permission check runs only when ToArray is
        /// reached at the end.
        /// </summary>
        private static ActionTarget[] FindRequirementTargets(Project project, User user, string capabilityId, string query, bool destination, int? sourceId)
        {
            // Destination searches, which take the source id into account, are handled entirely by
            // the separate helper. The sourceId parameter is not used on the rest of this path.
            if (destination)
                return FindRequirementDestinationTargets(project, user, capabilityId, query, sourceId);

            // Each capability pairs a candidate set with a permission check from
            // RequirementActionService. Chapter creation accepts both documents and existing
            // chapters as parents, so the two sets are concatenated. The three attachment
            // capabilities share one helper, and an unknown id yields an empty set.
            IEnumerable<ActionTarget> targets = capabilityId switch
            {
                "project.requirement.word-import" => FindRequirementWordImportTargets(project, user),
                "project.requirement.attachment.upload" or "project.requirement.attachment.update" or "project.requirement.attachment.delete"
                    => FindRequirementAttachmentTargets(project, user),
                "project.requirement-folder.create" => project.RequirementsManager.GetAllReqFolders().Where(item => RequirementActionService.CanCreateFolder(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-folder.update" => project.RequirementsManager.GetAllReqFolders().Where(item => RequirementActionService.CanUpdate(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-folder.copy" => project.RequirementsManager.GetAllReqFolders().Where(item => RequirementActionService.CanCopySource(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-folder.move" => project.RequirementsManager.GetAllReqFolders().Where(item => RequirementActionService.CanMoveSource(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-folder.reorder" => project.RequirementsManager.GetAllReqFolders().Where(item => RequirementActionService.CanReorder(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-folder.delete" => project.RequirementsManager.GetAllReqFolders().Where(item => RequirementActionService.CanDelete(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-document.create" => project.RequirementsManager.GetAllReqFolders().Where(item => RequirementActionService.CanCreateDocument(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-document.update" => project.RequirementsManager.GetAllReqDocuments().Where(item => RequirementActionService.CanUpdate(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-document.copy" => project.RequirementsManager.GetAllReqDocuments().Where(item => RequirementActionService.CanCopySource(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-document.move" => project.RequirementsManager.GetAllReqDocuments().Where(item => RequirementActionService.CanMoveSource(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-document.reorder" => project.RequirementsManager.GetAllReqDocuments().Where(item => RequirementActionService.CanReorder(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-document.delete" => project.RequirementsManager.GetAllReqDocuments().Where(item => RequirementActionService.CanDelete(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-chapter.create" => project.RequirementsManager.GetAllReqDocuments().Where(item => RequirementActionService.CanCreateChapter(project, user, item)).Select(ToRequirementTarget)
                    .Concat(project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(item => RequirementActionService.CanCreateChapter(project, user, item)).Select(ToRequirementTarget)),
                "project.requirement-chapter.update" => project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(item => RequirementActionService.CanUpdate(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-chapter.copy" => project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(item => RequirementActionService.CanCopySource(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-chapter.move" => project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(item => RequirementActionService.CanMoveSource(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-chapter.reorder" => project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(item => RequirementActionService.CanReorder(project, user, item)).Select(ToRequirementTarget),
                "project.requirement-chapter.delete" => project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(item => RequirementActionService.CanDelete(project, user, item)).Select(ToRequirementTarget),
                _ => Array.Empty<ActionTarget>(),
            };

            // A null, empty or whitespace query keeps every candidate. Otherwise an item is kept
            // when its title or path contains the query, ignoring case under the current culture;
            // for example, "spec" matches a title of "Specs". Sorting by path happens before Take,
            // so at most the first 51 paths in that order are returned.
            return targets
                .Where(item => string.IsNullOrWhiteSpace(query) || item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase) || item.Path.Contains(query, StringComparison.CurrentCultureIgnoreCase))
                .OrderBy(item => item.Path, StringComparer.CurrentCultureIgnoreCase)
                .Take(51)
                .ToArray();
        }

        /// <summary>
        /// Collects Word import targets of all three kinds. An item is accepted when
        /// ResolveDestination returns a non-null value for its kind string and ID.
        /// </summary>
        private static IEnumerable<ActionTarget> FindRequirementWordImportTargets(Project project, User user)
        {
            // The results come out as folders, then documents, then chapters, but that order is
            // lost because FindRequirementTargets re-sorts everything by path.
            return project.RequirementsManager.GetAllReqFolders()
                .Where(item => RequirementWordImportService.ResolveDestination(project, user, "folder", item.ID) is not null)
                .Select(ToRequirementTarget)
                .Concat(project.RequirementsManager.GetAllReqDocuments()
                    .Where(item => RequirementWordImportService.ResolveDestination(project, user, "document", item.ID) is not null)
                    .Select(ToRequirementTarget))
                .Concat(project.RequirementsManager.GetAllReqChaptersDeepFlat()
                    .Where(item => RequirementWordImportService.ResolveDestination(project, user, "chapter", item.ID) is not null)
                    .Select(ToRequirementTarget));
        }
    }
}
