/*
 * Link a source test case to an optional target test case and revision, with a status, a title and
 * counts of variants, file references and omitted requirement links or dependencies.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public sealed record ProjectStandardImportTarget(
    int SourceTestCaseId,
    int? TestCaseId,
    Guid? TestCaseUniqueId,
    string RevisionId,
    string Status)
{
    public string Title { get; init; }
    public ProjectStandardImportContentSummary Content { get; init; }
}

public sealed record ProjectStandardImportContentSummary(
    int Variants,
    int FileReferences,
    int OmittedRequirementLinks,
    int OmittedDependencies);
