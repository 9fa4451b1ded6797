/*
 * Holds the maintenance page state for a selected project: its upgrade status, password migration
 * status, feature switches and error or message text. It also defines the posted upgrade request,
 * which carries two confirmation flags and a password-only option.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class AdminProjectMaintenanceViewModel
{
    public IReadOnlyList<AdminProjectMaintenanceEntry> Projects { get; init; }
        = Array.Empty<AdminProjectMaintenanceEntry>();

    public string ProjectUnique { get; init; }

    public string ProjectName { get; init; }

    public ProjectUpgradeStatus Status { get; init; }

    /// <summary>
    /// Nullable, so the page can show no migration status at all, as distinct from any enum value.
    /// </summary>
    public ProjectPasswordMigrationStatus? PasswordMigrationStatus { get; init; }

    /// <summary>
    /// Has no default and can be null when no project is selected.
    /// </summary>
    public AdminProjectFeatures Features { get; init; }

    public string Error { get; init; }

    public string Message { get; init; }
}

public sealed record AdminProjectMaintenanceEntry(
    string ProjectUnique,
    string Name);

public sealed class AdminProjectUpgradeRequest
{
    public string ProjectUnique { get; set; }

    public Guid OperationId { get; set; }

    public bool BackupConfirmed { get; set; }

    public bool ClientsStopped { get; set; }

    public bool MigratePasswordsOnly { get; set; }
}
