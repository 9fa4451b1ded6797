namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

/// <summary>
/// Describes the result of read-side guideline mutation preparation.
/// </summary>
/// <param name="IsSuccess">Indicates whether the requested mutation is valid.</param>
/// <param name="Document">Contains the updated document snapshot when preparation succeeds.</param>
/// <param name="Guideline">Contains the created, updated, or deleted guideline when preparation succeeds.</param>
/// <param name="WasCreated">Indicates whether the prepared save creates a new guideline record.</param>
/// <param name="Error">Contains the stable mutation error when preparation fails.</param>
/// <param name="ValidationIssues">Contains detailed validation diagnostics when available.</param>
public sealed record ProjectAiKnowledgeGuidelineMutationPreparation(
    bool IsSuccess,
    ProjectAiKnowledgeGuidelineDocument? Document,
    AiKnowledgeGuideline? Guideline,
    bool WasCreated,
    ProjectAiKnowledgeGuidelineMutationResult? Error,
    IReadOnlyList<AiKnowledgeGuidelineValidationIssue> ValidationIssues)
{
    /// <summary>
    /// Gets the complete successful save preparation.
    /// </summary>
    /// <param name="document">The updated document snapshot.</param>
    /// <param name="guideline">The saved guideline record.</param>
    /// <param name="wasCreated">Indicates whether the save creates a new guideline record.</param>
    public static ProjectAiKnowledgeGuidelineMutationPreparation SaveSuccess(
        ProjectAiKnowledgeGuidelineDocument document,
        AiKnowledgeGuideline guideline,
        bool wasCreated)
    {
        // A successful save always has an empty issue list and no error, so a non-empty
        // ValidationIssues only ever comes with a failure.
        return new ProjectAiKnowledgeGuidelineMutationPreparation(
            true,
            document,
            guideline,
            wasCreated,
            null,
            Array.Empty<AiKnowledgeGuidelineValidationIssue>());
    }

    /// <summary>
    /// Gets the complete successful delete preparation.
    /// </summary>
    /// <param name="document">The updated document snapshot without the deleted guideline.</param>
    /// <param name="guideline">The deleted guideline record.</param>
    public static ProjectAiKnowledgeGuidelineMutationPreparation DeleteSuccess(
        ProjectAiKnowledgeGuidelineDocument document,
        AiKnowledgeGuideline guideline)
    {
        // WasCreated is fixed to false for deletes, and the guideline is the removed record, which
        // is no longer in the returned document.
        return new ProjectAiKnowledgeGuidelineMutationPreparation(
            true,
            document,
            guideline,
            false,
            null,
            Array.Empty<AiKnowledgeGuidelineValidationIssue>());
    }

    /// <summary>
    /// Returns a failed preparation result.
    /// </summary>
    /// <param name="error">The stable mutation failure.</param>
    /// <param name="issues">The detailed validation diagnostics when available.</param>
    public static ProjectAiKnowledgeGuidelineMutationPreparation Failure(
        ProjectAiKnowledgeGuidelineMutationResult error,
        IReadOnlyList<AiKnowledgeGuidelineValidationIssue>? issues = null)
    {
        // Failures never carry a document or guideline, and a null issue list becomes an empty
        // array, so ValidationIssues is never null.
        return new ProjectAiKnowledgeGuidelineMutationPreparation(
            false,
            null,
            null,
            false,
            error,
            issues ?? Array.Empty<AiKnowledgeGuidelineValidationIssue>());
    }
}
