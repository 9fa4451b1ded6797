/*
 * Reports a refused edit; LockGuard.CheckCanEdit throws it with the lock-holder message built from
 * resource templates.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Locking;

[Serializable]
public sealed class LockException : Exception
{
    public LockException()
    {
    }

    public LockException(string message)
        : base(message)
    {
    }

    public LockException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
