using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

/// <summary>The admin user list page; its grid loads the rows (<see cref="AdminUserInListViewModel"/>) itself.</summary>
public sealed class AdminUsersViewModel
{
}

/// <summary>One row of the admin user list, with the texts its cells show.</summary>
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

    public string IsActiveFormatted => IsActive ? GlobalRes.Yes : GlobalRes.No;
    public string? LastLoginFormatted => LastLogin?.ToString("G");
    public string? LastLoginShortFormatted => LastLogin?.ToString("d");
    public string? TimeStampFormatted => TimeStamp?.ToString("G");
    public string? TimeStampShortFormatted => TimeStamp?.ToString("d");
    /// <summary>Inactive users' rows are greyed.</summary>
    public string? AdditionalCssClass => IsActive ? null : "text-muted";
}
