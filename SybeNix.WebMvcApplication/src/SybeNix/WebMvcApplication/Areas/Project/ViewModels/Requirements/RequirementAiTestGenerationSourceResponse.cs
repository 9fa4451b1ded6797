/*
 * Immutable positional record holding four strings and one truncation flag; record equality
 * compares all five values.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed record RequirementAiTestGenerationSourceResponse(
    string SourceId,
    string DisplayName,
    string SourceKind,
    string ObjectReference,
    bool IsTruncated);
