/*
 * When a dependency check runs: before or after a load, store or delete.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies
{
    public enum DependencyCheckMode
    {
        Unknown,
        BeforeLoad,
        AfterLoad,
        BeforeStore,
        AfterStore,
        BeforeDelete,
        AfterDelete
    }
}
