namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Account;

/// <summary>
/// The signed-in user's new password, the page to go back to, and the answer to the last try.
/// </summary>
public sealed class ProjectChangePasswordViewModel
{
    public string? NewPassword { get; set; }
    public string? ReturnUrl { get; set; }
    public string? Error { get; set; }
    public string? Message { get; set; }
}
