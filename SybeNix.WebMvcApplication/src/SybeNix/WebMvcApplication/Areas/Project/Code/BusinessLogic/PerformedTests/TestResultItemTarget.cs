/*
 * Immutable record placing one result item within its test run.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record TestResultItemTarget(int Id, string Title, string Path, int TestRunId, int ResultItemId);
