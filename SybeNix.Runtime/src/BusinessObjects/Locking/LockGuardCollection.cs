/*
 * Tracks the locks a LockManager took on a set of lockables, where a null set means the edit lock
 * was refused and CurrentLockInfo names its holder. Unlock, also reached through Dispose and the
 * finalizer, clears the locks through the manager once, while Reset drops everything without
 * clearing.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.Locking
{
	public class LockGuardCollection : System.IDisposable
	{
		private ILockable[] _lockables;

		private LockManager _manager;

		public bool CanEdit
		{
			get
			{
				return this._lockables != null;
			}
		}

		public LockedByInformation CurrentLockInfo
		{
			get;
			private set;
		}

		public LockGuardCollection(LockManager manager, ILockable[] lockables, LockedByInformation lockedByInfo)
		{
			this._manager = manager;
			this._lockables = lockables;
			this.CurrentLockInfo = lockedByInfo;
		}

		public void CheckCanEdit()
		{
			this.CheckCanEdit(SybeNix.Runtime.Properties.Resources.SR_LockGuard_CheckCanEdit_LockedByComputer);
		}

		public void CheckCanEdit(string errorMessage)
		{
			if (this.CanEdit)
			{
				return;
			}
			if (!string.IsNullOrEmpty(errorMessage))
			{
				// The placeholders are filled from CurrentLockInfo, and a null or empty message is
				// thrown unchanged.
				errorMessage = errorMessage.Replace("{LockedByUser}", this.CurrentLockInfo.UserName);
				errorMessage = errorMessage.Replace("{LockedByComputer}", this.CurrentLockInfo.ComputerName);
			}
			throw new LockException(errorMessage);
		}

		public void Dispose()
		{
			this.Unlock();
		}

		~LockGuardCollection()
		{
			this.Dispose();
		}

		public void Reset()
		{
			this._lockables = null;
			this.CurrentLockInfo = new LockedByInformation();
			this._manager = null;
		}

		public int Unlock()
		{
			// After Unlock or Reset the manager is null, so repeat calls return -1 and never clear
			// the locks twice.
			if (this._manager == null)
			{
				return -1;
			}
			int num = -1;
			if (this._lockables != null)
			{
				num = this._manager.ClearLocks(this._lockables);
				this._lockables = null;
			}
			this._manager = null;
			return num;
		}
	}
}
