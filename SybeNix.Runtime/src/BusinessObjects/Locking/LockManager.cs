using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Threading;
using System.Web;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using System.Runtime.InteropServices;

namespace SybeNix.Runtime.Code.BusinessObjects.Locking
{
	/// <summary>
	/// Provides business logic for locking and unlocking database records in the database.
	/// </summary>
	public class LockManager : DBObjectsManagerBase
	{
		/// <summary>
		/// Deines an internal lock object to ensure thread safeness.
		/// </summary>
		private static readonly object ThisLock = new object();

		/// <summary>
		/// Stores a dictionary with counters for database records, keyed by lockable items.
		/// </summary>
		private static readonly Dictionary<int, int> LockCounter = new Dictionary<int, int>();

		/// <summary>
		/// Defines a constant value to determine when a keep alive should be considered active during checks.
		/// </summary>
		private const int CheckKeepAliveDeltaToleranceFactor = 2;

		/// <summary>
		/// Defines a constant value to determine when a keep alive should be considered active during deleting a keep alive item.
		/// </summary>
		private const int DeleteKeepAliveDeltaToleranceFactor = 4;

	 	/// <summary>
		/// Returns true if the specified window handle is a valid window handle. Otherwise returns false.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern bool IsWindow(IntPtr hWnd);

		/// <summary>
		/// Stores the main window handle if it has been initialized, otherwise stores null.
		/// </summary>
		private int? _activeFormWindowHandle;

		/// <summary>
		/// Gets the main window handle of the main form of the currently active application instance.
		/// </summary>
		/// <returns>Returns the main window handle as an integer number.</returns>
		private int mainWindowHandle
		{
			get
			{
				if (!_activeFormWindowHandle.HasValue)
				{
					// The handle is read once and cached for the life of this instance. Every lock
					// and keep-alive row written afterwards carries this same value.
					_activeFormWindowHandle = Host.Current.MainFormHandle.ToInt32();
				}
				return _activeFormWindowHandle.Value;
			}
		}

		/// <summary>
		/// Stores the time of the last keep alive.
		/// </summary>
		private DateTime _lastKeepAlive = DateTime.MinValue;

		/// <summary>
		/// Initializes a new instance of the LockManager class.
		/// </summary>
		/// <param name="project">The project to initialize the LockManager instance for.</param>
		public LockManager(Project project)
			: base(project)
		{
			// The default interval is 60 seconds. This value is separate from
			// Project.Settings.KeepAliveSeconds, which the stale-lock checks use.
			KeepAliveInterval = new TimeSpan(0, 0, 60);
			IsKeepAliveActive = true;
		}

		/// <summary>
		/// Gets or sets the value of the interval to use for keep alive.
		/// </summary>
		public TimeSpan KeepAliveInterval { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether a keep alive should be issued.
		/// </summary>
		public bool IsKeepAliveActive { get; set; }

		/// <summary>
		/// Returns true if the code is currently run within a http context.
		/// </summary>
		private static bool codeRunsInHttpContextSession
		{
			get
			{
				// This is true only when an HTTP context exists and it has a session. Desktop code
				// and session-less requests both return false.
				return (HttpContext.Current != null) &&
				       (HttpContext.Current.Session != null);
			}
		}

		/// <summary>
		/// Locks the specified ILockable item by using a using statement for safe releasing the lock.
		/// </summary>
		/// <param name="lockable">The item to lock.</param>
		/// <returns>Returns an object that safely releases the lock once the code within the using statement has finished running.</returns>
		public LockGuard Lock(ILockable lockable)
		{
			return doLock(lockable, true);
		}

		/// <summary>
		/// Locks the specified ILockable item by using a using statement for safe releasing the lock.
		/// </summary>
		/// <param name="lockable">The item to lock.</param>
		/// <param name="throwException">Specifies if an exception should be thrown if the lock cannot be established due to other users having opened and thus locked the item.</param>
		/// <returns>Returns an object that safely releases the lock once the code within the using statement has finished running.</returns>
		public LockGuard Lock(ILockable lockable, bool throwException)
		{
			return doLock(lockable, throwException);
		}

		/// <summary>
		/// Locks an array of ILockable items and returns a LockGuardCollection object that safely unlocks all locked items once disposed (for instance by the using statement).
		/// </summary>
		/// <param name="lockables">The array of ILockable items to lock.</param>
		/// <returns>Gets a LockGuardCollection object that safely unlocks all locked items once disposed (for instance by the using statement).</returns>
		public LockGuardCollection Lock(ILockable[] lockables)
		{
			return doLock(lockables);
		}

		/// <summary>
		/// Increments the number of locks the current computer has established to tha particular lockable item.
		/// </summary>
		/// <param name="lockable">The lockable item.</param>
		private static void incrementLockCount(ILockable lockable)
		{
			lock (ThisLock)
			{
				int key = makeKey(lockable);
				if (LockCounter.ContainsKey(key))
				{
					LockCounter[key] = LockCounter[key] + 1;
				}
				else
				{
					LockCounter[key] = 1;
				}
			}
		}

		/// <summary>
		/// Decrements the number of locks the current computer has established to the particular lockable item.
		/// </summary>
		/// <param name="lockable">The lockable item.</param>
		/// <returns>Returns the new number of locks established for that item by this application instance.</returns>
		private static int decrementLockCount(ILockable lockable)
		{
			lock (ThisLock)
			{
				int key = makeKey(lockable);
				// An item that was never counted returns -1, which callers can tell apart from a
				// real count of 0.
				if (LockCounter.ContainsKey(key))
				{
					int oldLockCount = LockCounter[key];
					// The entry is removed at one instead of being left at zero, so the dictionary
					// holds only items with live locks.
					if (oldLockCount == 1)
					{
						LockCounter.Remove(key);
						return 0;
					}

					LockCounter[key] = oldLockCount - 1;
					return oldLockCount - 1;
				}
			}

			return -1;
		}

		/// <summary>
		/// Decrements the number of locks the current computer has established to a collection of ILockable items.
		/// </summary>
		/// <param name="lockables">The collection of ILockable items</param>
		/// <returns>Returns the number of decrements.</returns>
		private static int decrementLockCount(ICollection<ILockable> lockables)
		{
			// A null or empty collection returns -1 without taking the lock.
			if ((lockables != null) && (lockables.Count > 0))
			{
				lock (ThisLock)
				{
					// The value starts at -1 and stays there if none of the items were counted. A
					// removal raises it to at least 0, and every other counted item adds its
					// remaining count.
					int decrements = -1;
					foreach (ILockable lockable in lockables)
					{
						int key = makeKey(lockable);
						if (LockCounter.ContainsKey(key))
						{
							int oldLockCount = LockCounter[key];
							if (oldLockCount == 1)
							{
								LockCounter.Remove(key);
								decrements = Math.Max(decrements, 0);
							}
							else
							{
								LockCounter[key] = oldLockCount - 1;
								decrements += oldLockCount - 1;
							}
						}
					}
					return decrements;
				}
			}

			return -1;
		}

		/// <summary>
		/// Clears all lock counters, without attempting to release them.
		/// </summary>
		private void clearAllLockCounts()
		{
			lock (ThisLock)
			{
				LockCounter.Clear();
			}
		}

		/// <summary>
		/// Makes the key, by which information about a lockable item is stored in the LockCounter dictionary.
		/// </summary>
		/// <param name="lockable">The lockable item.</param>
		/// <returns>Returns the int32 value number representing the key.</returns>
		private static int makeKey(ILockable lockable)
		{
			// The key is the hash of "ID-Type". Two different items can share a key if their
			// hashes collide, and string hashes are only stable within one process.
			return Math.Abs(string.Format("{0}-{1}", lockable.ID, lockable.Type).GetHashCode());
		}

		/// <summary>
		/// Clears the lock allocated for the specified object.
		/// </summary>
		/// <param name="lockable">The object whose lock shall be cleared.</param>
		public int ClearLock(ILockable lockable)
		{
			// In single-user mode no rows were written, so nothing is deleted and the counter is
			// left unchanged.
			if (Project.Settings.IsSingleUserMode)
			{
				return 0;
			}

			IAdoNetQuerier querier = Project.DataQuerier;
			if (querier != null)
			{
				// Only the row owned by this machine or session and this main window is deleted.
				// Locks held by other instances of the same item stay in place.
				string sql = @"DELETE 
						FROM [Locks] 
						WHERE [Type]=@Type 
						AND [ElementID]=@ID
						AND [Computer]=@Computer
						AND [MainWindowHandle]=@MainWindowHandle";
				IAdoNetParameterCollection pc = querier.CreateParameterCollection(
					querier.CreateParameter("@Type", lockable.Type),
					querier.CreateParameter("@ID", lockable.ID),
					querier.CreateParameter("@Computer", getMachineNameOrSessionID()),
					querier.CreateParameter("@MainWindowHandle", mainWindowHandle));
				querier.ExecuteNonQuery(
					sql, 
					pc,
					new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "Locks"));
			}

			return decrementLockCount(lockable);
		}

		/// <summary>
		/// Clears locks on an array of ILockable items.
		/// </summary>
		/// <param name="lockables">The array of ILockable items whose locks are to be removed.</param>
		public int ClearLocks(ILockable[] lockables)
		{
			// A null or empty array, or single-user mode, returns 0 without touching the database
			// or the counters.
			if (Project.Settings.IsSingleUserMode || (lockables == null) || (lockables.Length <= 0))
			{
				return 0;
			}

			IAdoNetQuerier querier = Project.DataQuerier;
			if (querier != null)
			{
				List<string> types = new List<string>();
				List<string> ids = new List<string>();
				List<DbParameter> parameters = new List<DbParameter>();
				foreach (ILockable lockable in lockables)
				{
					// Types are passed as numbered parameters (@Type0, @Type1, and so on). The
					// numeric IDs are formatted with the invariant culture and placed directly in
					// the list.
					string typeParameterName = string.Format(CultureInfo.InvariantCulture, "@Type{0}", types.Count);
					types.Add(typeParameterName);
					parameters.Add(querier.CreateParameter(typeParameterName, lockable.Type));
					ids.Add(string.Format(CultureInfo.InvariantCulture, "([Type]={0} AND [ElementID]={1})", typeParameterName, lockable.ID));
				}
				// Each type is matched together with its own ID, so only the listed pairs are
				// deleted for this owner.
				string sql = string.Format(@"DELETE 
							FROM [Locks] 
							WHERE ({0}) 
							AND [Computer]=@Computer
							AND [MainWindowHandle]=@MainWindowHandle", string.Join(" OR ", ids.ToArray()));
				parameters.Add(querier.CreateParameter("@Computer", getMachineNameOrSessionID()));
				parameters.Add(querier.CreateParameter("@MainWindowHandle", mainWindowHandle));
				IAdoNetParameterCollection pc = querier.CreateParameterCollection(parameters.ToArray());
				querier.ExecuteNonQuery(
					sql,
					pc,
					new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "Locks"));
			}

			return decrementLockCount(lockables);
		}

		/// <summary>
		/// Cleans up all locks that exist in the database for the current machine.
		/// </summary>
        public void CleanupLocks()
        {
            if (!Project.Settings.IsSingleUserMode)
            {
                // The counters are reset first because the rows they stand for are about to be
                // deleted.
                clearAllLockCounts();

                // First get all lock rows we have where the main window handle no longer exists maybe due to crashed application.
                DataTable lockTable = Project.DataQuerier.ExecuteTable(
                    @"SELECT *
					FROM [Locks] 
					WHERE [Computer]=@Computer",
                    Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Computer", getMachineNameOrSessionID())),
                    new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "Locks"));
                string deleteIds = string.Empty;
                int deletes = 0;
                if (lockTable != null)
                {
                    foreach (DataRow lockRow in lockTable.AsEnumerable())
                    {
                        int mainWindowHandle;
                        DBHelper.ReadField(out mainWindowHandle, lockRow["MainWindowHandle"]);
                        int id;
                        DBHelper.ReadField(out id, lockRow["ID"]);
                        // A handle of 0 is never checked against IsWindow, so such rows are not
                        // removed in this step.
                        if (mainWindowHandle != 0)
                        {
                            var pWnd = new IntPtr(mainWindowHandle);
                            // IsWindow only means something for handles on this machine, which is
                            // why the query is limited to rows whose Computer is this machine.
                            if (!IsWindow(pWnd))
                            {
                                deletes++;
                                if (deleteIds.Length > 0)
                                {
                                    deleteIds += ",";
                                }
                                deleteIds += Convert.ToString(id);
                            }
                        }
                    }
                }

                // Second, delete all rows at once for their IDs
                {
                    if (deletes > 0)
                    {
                        string sql = string.Format(
                            @"DELETE FROM [Locks] WHERE [ID] IN ({0})",
                            deleteIds);
                        Project.DataQuerier.ExecuteNonQuery(sql, new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "Locks"));
                    }
                    // Third, delete all rows without a keep alive within the tolerated delta.
                    {
                        DateTime d = DateTime.Now;
                        // Deletion uses four times the keep-alive seconds, which is wider than the
                        // factor of two used when checking a lock. A lock that is already ignored
                        // by setLock therefore survives a while longer before cleanup removes it.
                        // For example, 60 seconds gives 240 seconds.
                        d -= new TimeSpan(0, 0, 0, Project.Settings.KeepAliveSeconds * DeleteKeepAliveDeltaToleranceFactor);
                        IAdoNetQuerier querier = Project.DataQuerier;
                        // This removes every lock whose window handle has no recent keep-alive, on
                        // any computer, not only the rows for this machine.
                        string sql = @"DELETE 
						FROM [Locks] 
						WHERE 
						NOT ([MainWindowHandle] IN 
						(
							SELECT [MainWindowHandle] 
							FROM [KeepAlives] 
							WHERE [LastDate]>=@Date
						))";
                        IAdoNetParameterCollection pc = Project.DataQuerier.CreateParameterCollection(
                            Project.DataQuerier.CreateParameter("@Date", d));
                        querier.ExecuteNonQuery(
                            sql,
                            pc,
                            new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "Locks", "KeepAlives"));
                    }
                }
            }
        }

		/// <summary>
		/// Locks the specified array of lockable items.
		/// </summary>
		/// <param name="lockables">The array of items to lock.</param>
		/// <returns>Returns a LockGuardCollection object.</returns>
		private LockGuardCollection doLock(ILockable[] lockables)
		{
			// First, try to set all locks.
			List<MyTuple<ILockable, LockedByInformation>> previouslyLocked = new List<MyTuple<ILockable, LockedByInformation>>();
			// The first conflicting lock stops the loop. Items after it are never attempted, and
			// only the locks set so far are released again.
			LockedByInformation lastBy = null;
			// Locks are set in their given order. Should a lock conflict appear, all previously set locks are reverted.
			foreach (ILockable lockable in lockables)
			{
				LockedByInformation l = setLock(lockable);
				if (l.LockState != ItemLockState.LockWasEstablished)
				{
					lastBy = l;
					break;
				}
				previouslyLocked.Add(new MyTuple<ILockable, LockedByInformation>(lockable, l));
			}

			// Second, unlock all locked lockables if a lock conflict appeared. (not all locks could be established).
			if (lastBy == null)
			{
				// A null lastBy means every item was locked. The empty LockedByInformation marks
				// the collection as successful.
				return new LockGuardCollection(this, lockables, new LockedByInformation());
			}
			foreach (MyTuple<ILockable, LockedByInformation> previous in previouslyLocked)
			{
				ClearLock(previous.Item1);
			}
			return new LockGuardCollection(this, lockables, lastBy);
		}

        /// <summary>
        /// Locks or unlocks a specified object.
        /// </summary>
        /// <param name="lockable">The object that shall be locked or unlicked.</param>
        /// <param name="throwException">If true an exception is thrown if the lock couldn't be established.</param>
        private LockGuard doLock(ILockable lockable, bool throwException)
        {
            LockedByInformation lockedBy = setLock(lockable);
            LockGuard retValue;
            if (lockedBy.LockState == ItemLockState.LockWasEstablished)
            {
                retValue = new LockGuard(this, lockable, new LockedByInformation());
            }
            else
            {
                // On failure the guard holds no lockable, so disposing it cannot release another
                // user's lock.
                retValue = new LockGuard(this, null, lockedBy);
            }
            // This throws only when throwException is true and the lock was not established.
            // Otherwise the caller inspects the returned guard.
            retValue.CheckCanEdit(throwException);
            return retValue;
        }

	    /// <summary>
	    /// Locks the specified lockable item and returns true if the lock was successfully created, otherwise it returns false.
	    /// </summary>
	    /// <param name="lockable">The object to lock.</param>
	    /// <returns>Returns a LockedByInformation object which explains why the lock couldn't be established or that the lock was successfully established.</returns>
	    private LockedByInformation setLock(ILockable lockable)
	    {
	        // A null item, an ID of zero or less, or single-user mode always reports success
	        // without touching the database. Outside single-user mode the in-memory counter is
	        // still raised for a non-null item so that a later ClearLock can balance it.
	        if ((lockable == null) || (lockable.ID <= 0) || (Project.Settings.IsSingleUserMode))
	        {
	            // Zero values can't be locked. This is valid for singleUser mode.
	            if (!Project.Settings.IsSingleUserMode && (lockable != null))
	            {
	                incrementLockCount(lockable);
	            }
	            return new LockedByInformation(ItemLockState.LockWasEstablished, Project.Settings.CurrentUserSamName);
	        }

	        // Check for a Lock item which has an ongoing KeepAlive. (Overall the simpliest method.)
	        DateTime delta = DateTime.Now;
	        // A lock only counts when its owner sent a keep-alive within twice the configured
	        // seconds. For example, with KeepAliveSeconds = 60 a lock is honoured only if its
	        // owner's keep-alive is at most 120 seconds old.
	        delta -= new TimeSpan(0, 0, 0, Project.Settings.KeepAliveSeconds * CheckKeepAliveDeltaToleranceFactor);
	        IAdoNetQuerier querier = Project.DataQuerier;
	        // The subquery ties each lock row to the newest keep-alive (highest ID) for the same
	        // window handle. A lock with no fresh keep-alive returns no row and is then
	        // overwritten.
	        string sql = @"SELECT * 
						FROM [Locks] L 
						WHERE 
						[Type]=@Type AND 
						[ElementID]=@ID AND 
						[MainWindowHandle] = 
						( 
							SELECT TOP 1 [MainWindowHandle] 
							FROM [KeepAlives] K 
							WHERE K.[MainWindowHandle]=L.[MainWindowHandle] 
							AND K.[LastDate]>=@Date
                            ORDER BY K.[ID] DESC
						)";
	        IAdoNetParameterCollection pc = Project.DataQuerier.CreateParameterCollection(
	            Project.DataQuerier.CreateParameter("@Type", lockable.Type),
	            Project.DataQuerier.CreateParameter("@ID", lockable.ID),
	            Project.DataQuerier.CreateParameter("@Date", delta));
	        DataRow lockRow = querier.ExecuteRow(sql, pc, new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "Locks", "KeepAlives"));
	        if (lockRow != null)
	        {
	            // There is a lock. But is it locked by another user or by the current user?
	            string computer;
                DBHelper.ReadField(out computer, lockRow["Computer"]);
                string user;
                DBHelper.ReadField(out user, lockRow["User"]);
                DateTime lockDate;
                DBHelper.ReadField(out lockDate, lockRow["LockDate"]);
                int mainWindowHandle;
                DBHelper.ReadField(out mainWindowHandle, lockRow["MainWindowHandle"]);
                var pWnd = new IntPtr(mainWindowHandle);
	            // A lock row only blocks us if it belongs to another machine or session, or to
	            // this machine with a main window that still exists. A row from this machine whose
	            // window is gone is treated as left by a closed or crashed instance and is taken
	            // over.
	            bool isLockedByCurrentMachine = string.Compare(computer, getMachineNameOrSessionID(), StringComparison.OrdinalIgnoreCase) == 0;
	            bool isWindow = IsWindow(pWnd) != false;
	            if (((isLockedByCurrentMachine) && (isWindow)) ||
                    (!isLockedByCurrentMachine))
	            {
	                // Within this process a row carrying our own window handle is our own lock, so
	                // it is re-entered instead of refused. Web sessions share the one process
	                // handle, so in an HTTP session a matching handle still counts as someone
	                // else's lock.
	                if ((mainWindowHandle != this.mainWindowHandle) || codeRunsInHttpContextSession)
	                {
	                    return new LockedByInformation(ItemLockState.LockCannotBeEstablished, computer, user, lockDate);
	                }
	            }
	        }

	        // 1) If so, delete any former lock.
	        querier.ExecuteNonQuery(
	            @"DELETE 
					FROM [Locks] 
					WHERE [Type]=@Type AND [ElementID]=@ID",
	            Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Type", lockable.Type), Project.DataQuerier.CreateParameter("@ID", lockable.ID)),
	            new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "Locks"));

	        // 2) Insert the new lock.
	        using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
	        {
	            updater.Open(
	                new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "Locks"),
	                @"SELECT TOP 1 * 
						FROM [Locks]",
	                Project.DataQuerier.CreateParameterCollection());
	            lockRow = updater.AddNewRow();
	            lockRow["Type"] = DBHelper.WriteField(lockable.Type);
	            lockRow["ElementID"] = DBHelper.WriteField(lockable.ID);
	            lockRow["LockDate"] = DBHelper.WriteField(DateTime.Now);
	            lockRow["User"] = DBHelper.WriteField(Project.Settings.CurrentUserSamName);
	            lockRow["Computer"] = DBHelper.WriteField(getMachineNameOrSessionID());
	            lockRow["MainWindowHandle"] = DBHelper.WriteField(mainWindowHandle);
	            updater.Update(IdentityControl.RetrieveIdentity);
	        }

	        // All fine, return success.
	        incrementLockCount(lockable);
	        // The success result records the owner and time. This differs from the public Lock
	        // methods, which hand out an empty LockedByInformation on success.
	        return new LockedByInformation(ItemLockState.LockWasEstablished ,getMachineNameOrSessionID(), Project.Settings.CurrentUserSamName, DateTime.Now);
	    }

	    /// <summary>
	    /// This writes at most once per KeepAliveInterval. It updates the row for this user,
	    /// machine or session, and window, or adds one if none exists.
	    /// </summary>
	    public void ProcessKeepAlive()
	    {
	        if (Project.IsLoaded && IsKeepAliveActive)
	        {
	            DateTime now = DateTime.Now;
	            // The last keep-alive starts at DateTime.MinValue, so the first call after
	            // construction always writes.
	            TimeSpan delta = now - _lastKeepAlive;
	            if (delta > KeepAliveInterval)
	            {
	                // The timestamp is set before the database write. A failing write is therefore
	                // not retried until the next interval has passed.
	                _lastKeepAlive = now;
                    using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
                    {
                        updater.Open(new DataCacheInformation("KeepAlives"),
                            @"SELECT * 
								FROM [KeepAlives] 
								WHERE 
								[User]=@User AND 
								[Computer]=@Computer AND 
								[MainWindowHandle]=@MainWindowHandle",
                            Project.DataQuerier.CreateParameterCollection(
                                Project.DataQuerier.CreateParameter("@User", Project.Settings.CurrentUserSamName ?? string.Empty),
                                Project.DataQuerier.CreateParameter("@Computer", getMachineNameOrSessionID() ?? string.Empty),
                                Project.DataQuerier.CreateParameter("@MainWindowHandle", mainWindowHandle)));
                        DataRow kaRow = updater.CheckGetOrAddNewRow();
                        kaRow["User"] = DBHelper.WriteField(Project.Settings.CurrentUserSamName);
                        kaRow["Computer"] = DBHelper.WriteField(getMachineNameOrSessionID());
                        kaRow["MainWindowHandle"] = DBHelper.WriteField(mainWindowHandle);
                        kaRow["LastDate"] = DBHelper.WriteField(now);
                        updater.Update(IdentityControl.RetrieveIdentity);
                    }
	            }
	        }
	    }

	    /// <summary>
	    /// Desktop instances are identified by machine name. Web requests are identified by session
	    /// ID, so each session owns its own locks and keep-alives.
	    /// </summary>
	    private static string getMachineNameOrSessionID()
	    {
            if (!codeRunsInHttpContextSession)
	            return Environment.MachineName;

            return HttpContext.Current.Session.SessionID;
	    }
    
        /// <summary>
        /// Cleans up all KeepAlive items that exist in the database for the current machine and user.
        /// </summary>
        public void CleanupKeepAlive()
        {
            if (Project.IsLoaded)
            {
                // First, delete all rows whose last keep alive is too old.
                DateTime d = DateTime.Now;
                // Keep-alives older than twice KeepAliveSeconds are deleted for all computers.
                // This uses the same cut-off that setLock uses to decide whether a lock is
                // honoured.
                d -= new TimeSpan(0, 0, 0, Project.Settings.KeepAliveSeconds * CheckKeepAliveDeltaToleranceFactor);
                IAdoNetQuerier querier = Project.DataQuerier;
                string sql = @"DELETE 
					FROM [KeepAlives] 
					WHERE [LastDate]<@Date";
                IAdoNetParameterCollection pc = Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@Date", d));
                querier.ExecuteNonQuery(
                    sql, 
                    pc, 
                    new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "KeepAlives"));

                // Window handles mean nothing for a web session, so the handle check runs only
                // outside an HTTP session.
                if (!codeRunsInHttpContextSession)
                {
                    // Second, get all rows for this computer whose main window handle doesn't exist anymore.
                    DataTable kaTable = Project.DataQuerier.ExecuteTable(
                        @"SELECT *
						FROM [KeepAlives] 
						WHERE [Computer]=@Machine",
                        Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Machine", getMachineNameOrSessionID())),
                        new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "KeepAlives"));
                    if (kaTable != null)
                    {
                        string deleteIds = string.Empty;
                        int deletes = 0;
                        foreach (DataRow kaRow in kaTable.AsEnumerable())
                        {
                            int mainWindowHandle;
                            DBHelper.ReadField(out mainWindowHandle, kaRow["MainWindowHandle"]);
                            int id;
                            DBHelper.ReadField(out id, kaRow["ID"]);
                            // As with locks, rows with a handle of 0 are kept here and left to the
                            // age-based delete.
                            if (mainWindowHandle != 0)
                            {
                                var pWnd = new IntPtr(mainWindowHandle);
                                if (!IsWindow(pWnd))
                                {
                                    deletes++;
                                    if (deleteIds.Length > 0)
                                    {
                                        deleteIds += ",";
                                    }
                                    deleteIds += Convert.ToString(id);
                                }
                            }
                        }

                        // Third, delete all rows at once for their IDs
                        if (deletes > 0)
                        {
                            sql = string.Format(
                                      @"DELETE 
								FROM [KeepAlives] 
								WHERE [ID] IN ({0})",
                                      deleteIds);
                            Project.DataQuerier.ExecuteNonQuery(sql, 
                                new DataCacheInformation(DataCacheUsage.IgnoreAndOverwriteCache, "KeepAlives"));
                        }
                    }
                }
            }
        }
    }
}
