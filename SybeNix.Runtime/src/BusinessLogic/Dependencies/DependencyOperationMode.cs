/*
 * Whether dependency handling covers the full object or only its order position.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies
{
    public enum DependencyOperationMode
    {
        Unknown,
        FullObject,
        OrderPositionOnly
    }
}
