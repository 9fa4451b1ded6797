/*
 * Immutable positional records pair ids with display text; because they are records, two instances
 * are equal only when every field matches.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record TestRunCreationTarget(int Id, string Title, string Path);

public sealed record TestRunCreationCaseItem(int Id, string Title, string Path);

public sealed record TestRunCreationVariantItem(int Id, string Title, string ValuesCaption, bool IsPrimary);

/// <summary>
/// Holds three separate ids, so equality needs all three and the Title to match.
/// </summary>
public sealed record TestRunCreationDataRowSource(int PlannedVariantId, int PlannedTestCaseId, int TestCaseVariantId, string Title);
