/*
 * Three migration result outcomes; Passed is 0, so a default value reads as Passed.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public enum VendorMigrationResultOutcome
{
    Passed = 0,

    Failed = 1,

    Blocked = 2,
}
