/*
 * Reports the outcome of setting allowed test environments: a status code, the context used,
 * whether anything changed and how many descendants were reset.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record AllowedTestEnvironmentSettingsResult(
    AllowedTestEnvironmentSettingsCode Code,
    AllowedTestEnvironmentSettingsContext Context,
    bool WasChanged,
    int ResetDescendantCount)
{
    public static AllowedTestEnvironmentSettingsResult Success(
        AllowedTestEnvironmentSettingsContext context,
        bool changed,
        int resetCount) =>
        new(AllowedTestEnvironmentSettingsCode.Succeeded, context, changed, resetCount);

    /// <summary>
    /// Failure leaves Context null, WasChanged false and the reset count at zero.
    /// </summary>
    public static AllowedTestEnvironmentSettingsResult Failure(
        AllowedTestEnvironmentSettingsCode code) =>
        new(code, null, false, 0);
}
