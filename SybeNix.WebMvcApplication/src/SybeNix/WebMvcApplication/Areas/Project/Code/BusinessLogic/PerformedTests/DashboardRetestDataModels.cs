/*
 * Holds dashboard retest data: a validation error type, a tester's id and name, and a preview of
 * counts, environments, testers and errors.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Catchable wherever the base RetestValidationException is handled.
/// </summary>
public sealed class DashboardRetestValidationException : RetestValidationException
{
    public DashboardRetestValidationException(string message)
        : base(message)
    {
    }
}

public sealed record DashboardRetestTester(
    int Id,
    string Name);

public sealed record DashboardRetestPreview(
    int FailedCount,
    int BlockedCount,
    int UntestedCount,
    int RequestedCount,
    int RequiredCount,
    bool RequiresOldTemplate,
    string ComparisonToken,
    string[] Environments,
    string Environment,
    DashboardRetestTester[] Testers,
    string[] Errors);
