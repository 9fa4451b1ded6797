/*
 * Describes how a release-context mutation ended, as a success flag plus a lowercase code string.
 * Only Success carries a real id, kind and created flag; every failure factory sets those to
 * Guid.Empty, the enum's default and false.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

using System;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings
{
    public sealed record ProjectReleaseContextMutationResult(
        Boolean IsSuccess,
        String Code,
        Guid ContextId,
        ProjectReleaseContextKind Kind,
        Boolean WasCreated)
    {
        public static ProjectReleaseContextMutationResult Success(Guid id, ProjectReleaseContextKind kind, Boolean wasCreated)
        {
            // The id, kind and created flag pass through unchanged, with the code fixed to
            // "success".
            return new ProjectReleaseContextMutationResult(
                true,
                "success",
                id,
                kind,
                wasCreated);
        }

        public static ProjectReleaseContextMutationResult Conflict()
        {
            // The default kind is the enum's zero value and may equal a real kind, so failures are
            // told apart by Code, not by Kind or ContextId.
            return new ProjectReleaseContextMutationResult(false, "conflict", Guid.Empty, default, false);
        }

        public static ProjectReleaseContextMutationResult InvalidStoredDocument()
        {
            return new ProjectReleaseContextMutationResult(false, "invalid_stored_document", Guid.Empty, default, false);
        }

        public static ProjectReleaseContextMutationResult InvalidRequest()
        {
            return new ProjectReleaseContextMutationResult(false, "invalid_request", Guid.Empty, default, false);
        }

        public static ProjectReleaseContextMutationResult NotFound()
        {
            return new ProjectReleaseContextMutationResult(false, "not_found", Guid.Empty, default, false);
        }
    }
}
