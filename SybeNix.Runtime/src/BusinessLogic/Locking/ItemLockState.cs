/*
 * Outcome of a lock attempt, with Unknown as the zero default.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Locking
{
    public enum ItemLockState
    {
        Unknown,
        LockWasEstablished,
        LockCannotBeEstablished
    }
}
