/*
 * Lists the outcomes of a password migration check. Protected is 0 and so the default, Eligible is
 * 1, and the other four are 2 to 5.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;

public enum ProjectPasswordMigrationStatus
{
    Protected = 0,
    Eligible = 1,
    UserManagementDisabled = 2,
    TrackerCredentials = 3,
    PasswordlessLocalAccount = 4,
    MissingLocalAdministrator = 5,
}
