/*
 * Immutable view data: enrollment and requirement flags with an optional challenge, setup key and
 * recovery codes.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Account;

public sealed record LocalFactorViewModel {
    public bool Enrolled { get; init; }
    public bool Required { get; init; }
    public string? Challenge { get; init; }
    public string? SetupKey { get; init; }
    public string[]? RecoveryCodes { get; init; }
}
