/*
 * Carries each step of moving a project between database kinds in the admin area. A preflight
 * response lists the possible directions with SQL defaults. A validation request names a direction
 * and the destination settings, and validation and execution responses report success, a message
 * and a destination summary. A separate request names a project and a user id for signing in.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class AdminProjectMovePreflightResponseViewModel
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; }

    public string ProjectUnique { get; set; }

    public string ProjectName { get; set; }

    public string SourceDatabaseKind { get; set; } = string.Empty;

    public string SourceDatabaseLabel { get; set; } = string.Empty;

    public bool RequiresProjectUpgrade { get; set; }

    public bool CanPrepareMove { get; set; }

    public bool CanExecuteMoveInWeb { get; set; }

    /// <summary>
    /// Defaults to empty, so a failed preflight can return without directions and without null.
    /// </summary>
    public IReadOnlyList<AdminProjectMovePreflightDirectionViewModel> Directions { get; set; }
        = Array.Empty<AdminProjectMovePreflightDirectionViewModel>();

    /// <summary>
    /// Has no default, so it is null unless the preflight fills it.
    /// </summary>
    public AdminProjectCreationMoveDefaults SqlDefaults { get; set; }
}

public sealed class AdminProjectMovePreflightDirectionViewModel
{
    public string Key { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public string SourceDatabaseKind { get; set; } = string.Empty;

    public string SourceDatabaseLabel { get; set; } = string.Empty;

    public string SourceConfigurationLabel { get; set; } = string.Empty;

    public string SourceConfigurationNote { get; set; } = string.Empty;

    public bool SourceConfigurationIsAutomatic { get; set; }

    public string DestinationDatabaseKind { get; set; } = string.Empty;

    public string DestinationDatabaseLabel { get; set; } = string.Empty;

    public string DestinationConfigurationLabel { get; set; } = string.Empty;

    public string DestinationConfigurationInputKind { get; set; } = string.Empty;

    public string DestinationConfigurationRequiredFields { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;
}

public sealed class AdminProjectMovePreflightValidationRequest
{
    public string ProjectUnique { get; set; }

    public string DirectionKey { get; set; }

    /// <summary>
    /// Holds both a VistaDB file path and SQL Server settings, so one request shape serves either
    /// destination kind.
    /// </summary>
    public string DestinationVistaDbFilePath { get; set; }

    public string DestinationSqlServerName { get; set; }

    public string DestinationSqlServerDatabaseName { get; set; }

    /// <summary>
    /// Defaults to true, matching the creation defaults, so a request that omits it binds as
    /// integrated security.
    /// </summary>
    public bool DestinationSqlServerUseIntegratedSecurity { get; set; } = true;

    public string DestinationSqlServerUserName { get; set; }

    public string DestinationSqlServerPassword { get; set; }

    public bool DestinationSqlServerCreateDatabase { get; set; }

    /// <summary>
    /// Carried separately from DestinationSqlServerPassword, so the request can ask for the stored
    /// password without sending one.
    /// </summary>
    public bool UseStoredSqlPassword { get; set; }
}

public sealed class AdminProjectMovePreflightValidationResponse
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    public string DirectionTitle { get; set; } = string.Empty;

    public string DestinationConfigurationSummary { get; set; } = string.Empty;

    /// <summary>
    /// Repeats the flag from the preflight response, so validation can report it again for the
    /// chosen destination.
    /// </summary>
    public bool CanExecuteMoveInWeb { get; set; }
}

public sealed class AdminProjectMovePreflightExecutionResponse
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    public string DirectionTitle { get; set; } = string.Empty;

    public string DestinationConfigurationSummary { get; set; } = string.Empty;
}

/// <summary>
/// Has no defaults, so a missing UserId binds as 0 and a missing ProjectUnique as null.
/// </summary>
public sealed class AdminOpenedProjectSignInRequest
{
    public string ProjectUnique { get; set; }

    public int UserId { get; set; }
}
