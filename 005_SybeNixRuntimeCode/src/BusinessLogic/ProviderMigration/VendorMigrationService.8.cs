namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationService
{
}
