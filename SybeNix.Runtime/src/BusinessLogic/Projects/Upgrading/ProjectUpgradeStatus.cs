/*
 * Compares stored and target format versions: 5 against 5 with pending completion requires an
 * upgrade, while 6 against 5 never does.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    public sealed record ProjectUpgradeStatus(int CurrentVersion, int TargetVersion, bool RequiresCompletion)
    {
        public bool IsNewer => CurrentVersion > TargetVersion;
        public bool RequiresUpgrade => !IsNewer && (CurrentVersion < TargetVersion || RequiresCompletion);
    }
}
