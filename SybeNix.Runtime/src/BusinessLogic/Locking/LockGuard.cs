/*
 * Wraps the outcome of a lock attempt. A guard built with a lockable may edit and releases that
 * lock through the manager. One built with a null lockable only reports who holds the lock.
 * Dispose, and the finalizer through it, unlock unless SetDontAutoUnlockInDispose was called.
 * LockGuardCollection releases a whole array of locks the same way.
 */
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Locking;

public class LockGuard : IDisposable
{
    private ILockable _lockable;
    private LockManager _manager;
    private bool _autoUnlockInDispose;

    public LockGuard(LockManager manager, ILockable lockable, LockedByInformation lockedByInfo)
    {
        _lockable = lockable;
        _manager = manager;
        _autoUnlockInDispose = true;
        CurrentLockInfo = lockedByInfo;
    }

    /// <summary>
    /// Editing is allowed only while this guard still owns a lockable, so it turns false after
    /// Unlock.
    /// </summary>
    public bool CanEdit => _lockable != null;
    public string ErrorMessage { get; private set; }

    private LockedByInformation CurrentLockInfo { get; }

    /// <summary>
    /// Keeps the lock past the guard's lifetime; the finalizer goes through the same flag, so
    /// neither path unlocks.
    /// </summary>
    public LockGuard SetDontAutoUnlockInDispose()
    {
        _autoUnlockInDispose = false;
        return this;
    }

    public LockGuard SetUserName(string userName)
    {
        CurrentLockInfo.SetUserName(userName);
        return this;
    }

    public void Dispose()
    {
        if (_autoUnlockInDispose)
        {
            Unlock();
        }
    }

    ~LockGuard()
    {
        Dispose();
    }

    public void CheckCanEdit(bool throwException = true)
    {
        doCheckCanEdit(throwException);
    }

    private void doCheckCanEdit(bool throwException)
    {
        static string valueOrDefault(string value, string defaultValue)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
            return defaultValue;
        }

        if (!CanEdit)
        {
            // A holder id ending in "@@" marks a browser session, so "ab12@@" picks the browser
            // text; a null id falls back to the computer text.
            string str = (CurrentLockInfo.ComputerName?.EndsWith(LockedByInformation.WebIdentificationString) ?? false)
                ? Resources.SR_LockGuard_CheckCanEdit_LockedByBrowser
                : Resources.SR_LockGuard_CheckCanEdit_LockedByComputer;
            if (!string.IsNullOrEmpty(str))
            {
                // Blank names are shown as the unknown-user or unknown-computer resource.
                str = str.Replace("{LockedByUser}", valueOrDefault(CurrentLockInfo.UserName, Resources.UnknownUser));
                str = str.Replace("{LockedByComputer}", valueOrDefault(CurrentLockInfo.ComputerName, Resources.UnknownComputer));
            }

            ErrorMessage = str;
            if (throwException)
            {
                throw new LockException(ErrorMessage);
            }
        }
    }

    /// <summary>
    /// Returns ClearLock's result on the first call that owns a lockable, otherwise -1; nulling
    /// both fields makes later calls return -1 without touching the manager.
    /// </summary>
    public int Unlock()
    {
        if (_manager != null)
        {
            int num = -1;
            if (_lockable != null)
            {
                num = _manager.ClearLock(_lockable);
                _lockable = null;
            }

            _manager = null;
            return num;
        }

        return -1;
    }
}

public class LockGuardCollection : IDisposable
{
    private ILockable[] _lockables;
    private LockManager _manager;

    public LockGuardCollection(LockManager manager, ILockable[] lockables, LockedByInformation lockedByInfo)
    {
        _lockables = lockables;
        _manager = manager;
        CurrentLockInfo = lockedByInfo;
    }

    private LockedByInformation CurrentLockInfo { get; set; }

    public void Dispose()
    {
        unlock();
    }

    ~LockGuardCollection()
    {
        Dispose();
    }

    private void unlock()
    {
        if (_manager != null)
        {
            if (_lockables != null)
            {
                // All locks are cleared in one manager call, and both references are then dropped
                // so a second Dispose does nothing.
                _manager.ClearLocks(_lockables);
                _lockables = null;
            }

            _manager = null;
        }
    }
}
