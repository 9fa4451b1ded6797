/*
 * Pairs a test environment status code with the resulting environment and a changed flag, built
 * through the two factories below.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record TestEnvironmentResult(
    TestEnvironmentCode Code,
    TestEnvironment? Item,
    bool WasChanged
)
{
    /// <summary>
    /// wasChanged defaults to true, so callers pass false when the item was left as it was.
    /// </summary>
    public static TestEnvironmentResult Success(TestEnvironment item, bool wasChanged = true)
        => new(TestEnvironmentCode.Succeeded, item, wasChanged);

    /// <summary>
    /// Item is null here, so callers should check Code before reading Item.
    /// </summary>
    public static TestEnvironmentResult Failure(TestEnvironmentCode code)
        => new(code, Item: null, WasChanged: false);
}
