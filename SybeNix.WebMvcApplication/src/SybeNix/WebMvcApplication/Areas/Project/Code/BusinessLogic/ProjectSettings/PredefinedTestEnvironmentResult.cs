/*
 * Carries the outcome of a predefined test environment operation as a result code, the environment
 * on success, and whether anything changed.
 */
#nullable enable
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public sealed record PredefinedTestEnvironmentResult(
    PredefinedTestEnvironmentCode Code,
    PredefinedTestEnvironment? Item,
    bool WasChanged)
{
    /// <summary>
    /// wasChanged defaults to true, so callers pass false only for a success that changed nothing.
    /// </summary>
    public static PredefinedTestEnvironmentResult Success(PredefinedTestEnvironment item, bool wasChanged = true)
        => new(PredefinedTestEnvironmentCode.Succeeded, item, wasChanged);
    
    /// <summary>
    /// A failure never carries an item and always reports WasChanged as false.
    /// </summary>
    public static PredefinedTestEnvironmentResult Failure(PredefinedTestEnvironmentCode code)
        => new(code, null, false);
}
