/*
 * Identifies a lockable object by its ID and type string.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Locking
{
    public interface ILockable
    {
        int ID { get; }
        string Type { get; }
    }
}
