namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

/// <summary>The admin user list page; its grid loads the rows (<see cref="AdminUserInListViewModel"/>) itself.</summary>
public sealed class AdminUsersViewModel
{
}

/// <summary>One row of the admin user list.</summary>
public sealed class AdminUserInListViewModel
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? SamName { get; set; }
    public string? Domain { get; set; }
    public string? EMail { get; set; }
    public bool IsActive { get; set; }
    public DateTime? LastLogin { get; set; }
    public DateTime? TimeStamp { get; set; }
    public string? LastProjectName { get; set; }
}
