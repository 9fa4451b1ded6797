namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

/// <summary>
/// Describes the result of one guideline persistence write.
/// </summary>
/// <param name="IsSuccess">Indicates whether persistence succeeded.</param>
/// <param name="Code">Contains the stable persistence code of the write.</param>
/// <param name="Id">Contains the persisted guideline identifier when the write succeeds.</param>
/// <param name="WasCreated">Indicates whether the request created a new guideline record.</param>
public sealed record ProjectAiKnowledgeGuidelineMutationResult(
    bool IsSuccess,
    string Code,
    Guid Id,
    bool WasCreated)
{
    /// <summary>
    /// Gets the complete successful write result.
    /// </summary>
    /// <param name="id">The persisted guideline identifier.</param>
    /// <param name="created">Indicates whether the write created a new guideline record.</param>
    public static ProjectAiKnowledgeGuidelineMutationResult Success(
        Guid id,
        bool created)
    {
        // The "success" code is the only one paired with a real identifier; callers can tell
        // create from update only through the created flag.
        return new ProjectAiKnowledgeGuidelineMutationResult(
            true,
            "success",
            id,
            created);
    }

    /// <summary>
    /// Returns a conflict result when a guideline identifier is already used.
    /// </summary>
    public static ProjectAiKnowledgeGuidelineMutationResult Conflict()
    {
        // Failure results always carry Guid.Empty and WasCreated false, so callers must check
        // IsSuccess or Code before using Id.
        return new ProjectAiKnowledgeGuidelineMutationResult(
            false,
            "conflict",
            Guid.Empty,
            false);
    }

    /// <summary>
    /// Returns a validation failure result.
    /// </summary>
    public static ProjectAiKnowledgeGuidelineMutationResult Invalid()
    {
        return new ProjectAiKnowledgeGuidelineMutationResult(
            false,
            "invalid",
            Guid.Empty,
            false);
    }

    /// <summary>
    /// Returns a failure result when the loaded document itself cannot support the
    /// requested mutation.
    /// </summary>
    public static ProjectAiKnowledgeGuidelineMutationResult InvalidStoredDocument()
    {
        // Kept distinct from "invalid" so a document that is already broken when loaded is
        // reported apart from a bad request.
        return new ProjectAiKnowledgeGuidelineMutationResult(
            false,
            "invalid_stored_document",
            Guid.Empty,
            false);
    }

    /// <summary>
    /// Returns a not-found failure result.
    /// </summary>
    public static ProjectAiKnowledgeGuidelineMutationResult NotFound()
    {
        // The code strings are the stable values callers compare against, so renaming one changes
        // observable behaviour.
        return new ProjectAiKnowledgeGuidelineMutationResult(
            false,
            "not_found",
            Guid.Empty,
            false);
    }
}
