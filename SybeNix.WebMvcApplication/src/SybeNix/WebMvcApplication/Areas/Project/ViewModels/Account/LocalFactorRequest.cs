/*
 * Carries a password, current and new codes, and a challenge string together.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Account;

/// <summary>
/// As a positional record, its properties are init-only and equality compares all four values.
/// </summary>
public sealed record LocalFactorRequest(
        string Password,
        string CurrentCode,
        string NewCode,
        string Challenge);
