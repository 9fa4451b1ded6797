namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Account;

public sealed class ProjectLoginViewModel
{
    public string? ProjectId { get; set; }
    public string? UserName { get; set; }
    public string? Password { get; set; }
    public string? ReturnUrl { get; set; }
    public string? Error { get; set; }
    /// <summary>The pending sign-in whose password was right, while the authenticator app's code is asked.</summary>
    public string? FactorChallenge { get; set; }
    public string? Code { get; set; }
    public IReadOnlyList<ProjectLoginProjectOption> Projects { get; set; } = [];
    /// <summary>Whether this server has a company identity provider, over HTTPS as its sign-in needs.</summary>
    public bool CanSignInWithCompany { get; set; }
}

public sealed record ProjectLoginProjectOption(string Id, string Name);
