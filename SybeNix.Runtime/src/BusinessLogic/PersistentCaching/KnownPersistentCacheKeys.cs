/*
 * Holds a shared cache key whose value equals the constant's name.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.PersistentCaching
{
    public static class KnownPersistentCacheKeys
    {
        public const string CumulatedTestResultID = "CumulatedTestResultID";

    }
}
