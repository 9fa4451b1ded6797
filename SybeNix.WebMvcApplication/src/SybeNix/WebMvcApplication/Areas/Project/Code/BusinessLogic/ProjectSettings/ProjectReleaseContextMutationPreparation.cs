/*
 * Holds the outcome of preparing a release-context change: on success the document, the context
 * and whether the context was newly created; on failure only the mutation result that explains
 * why. Each factory fills one of those two sets and leaves the other null or false.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

using System;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings
{
    public sealed record ProjectReleaseContextMutationPreparation(
        Boolean IsSuccess,
        ProjectReleaseContextDocument Document,
        ProjectReleaseContext Context,
        Boolean WasCreated,
        ProjectReleaseContextMutationResult Error)
    {
        public static ProjectReleaseContextMutationPreparation Success(
            ProjectReleaseContextDocument document,
            ProjectReleaseContext context,
            Boolean wasCreated)
        {
            return new ProjectReleaseContextMutationPreparation(
                true,
                document,
                context,
                wasCreated,
                null);
        }

        public static ProjectReleaseContextMutationPreparation Failure(ProjectReleaseContextMutationResult error)
        {
            // Document and Context are null here, so callers must check IsSuccess before using
            // them.
            return new ProjectReleaseContextMutationPreparation(false, null, null, false, error);
        }
    }
}
