/*
 * Maintains edit locks on saved items as rows in [Locks], each tied through its main window handle
 * to a heartbeat row in [KeepAlives], and keeps a process-wide count per item so that nested
 * holders in one process share one row. Locking runs doLock, then setLock, which asks
 * ReadConflictingLock whether a live holder owns the item and, if none does, replaces the item's
 * rows with one for this computer, user and window. ClearLock and ClearLocks decrement the count
 * and delete the row only when nobody in the process still holds it. ProcessKeepAlive refreshes
 * the heartbeat, and CleanupKeepAlive and CleanupLocks remove stale heartbeats and locks.
 * Single-user mode skips all database locking.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Properties;

using LockableTuple = System.Tuple<SybeNix.Runtime.Code.BusinessLogic.Locking.ILockable, SybeNix.Runtime.Code.BusinessLogic.Locking.LockedByInformation>;
using SybeNix.RuntimeBase.Code.Collections;


using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;

using Microsoft.AspNetCore.Http;

namespace SybeNix.Runtime.Code.BusinessLogic.Locking;

public class LockManager : DBObjectsManagerBase
{
	/// <summary>
	/// Static, so one monitor guards LockCounter for every LockManager instance in the process, and
	/// every read or write of the counter happens inside it.
	/// </summary>
	private static readonly Lock ThisLock = new Lock();
	/// <summary>
	/// Null outside ASP.NET. Whether it is set decides codeRunsInHttpContextSession and the value
	/// that GetMachineNameOrSessionID returns.
	/// </summary>
	private readonly IHttpContextAccessor _webContext;
	/// <summary>
	/// Filled on the first use of mainWindowHandle. The handle identifies this window's rows in
	/// both tables.
	/// </summary>
	private int? _activeFormWindowHandle;

	/// <summary>
	/// Win32 IsWindow. Call it through the IsWindow wrapper, which handles a zero handle and
	/// platforms without user32.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "IsWindow")]
	private static extern bool isWindowNative(IntPtr hWnd);

	/// <summary>
	/// Whether the window exists; where there are no Windows windows (Mono on Linux), none does.
	/// </summary>
	private static bool IsWindow(IntPtr hWnd)
	{
		// Where user32 cannot be loaded, every handle counts as gone. ReadConflictingLock then
		// treats an own lock as stale, and CleanupLocks deletes own locks that have a non-zero
		// handle.
		try
		{
			// Zero is checked first so the native call is skipped, and a zero handle never counts
			// as a window.
			return hWnd != IntPtr.Zero && isWindowNative(hWnd);
		}
		catch (Exception exception) when (exception is EntryPointNotFoundException or DllNotFoundException)
		{
			return false;
		}
	}

	/// <summary>
	/// Fixed in the constructor from KeepAliveSeconds. ProcessKeepAlive writes a heartbeat only
	/// once more than this has passed since the last one.
	/// </summary>
	public TimeSpan KeepAliveInterval { get; }
	/// <summary>
	/// Starts true. While it is false, ProcessKeepAlive writes nothing, so this window's locks stop
	/// counting as live once its last heartbeat ages out.
	/// </summary>
	public bool IsKeepAliveActive { get; set; }

	/// <summary>
	/// A heartbeat counts as live for KeepAliveSeconds times this factor; for example, 30 seconds
	/// gives 60. Both the conflict check and CleanupKeepAlive use it.
	/// </summary>
	private const int CheckKeepAliveDeltaToleranceFactor = 2;
	/// <summary>
	/// CleanupLocks deletes only locks whose window has had no heartbeat for KeepAliveSeconds times
	/// this factor; for example, 30 seconds gives 120.
	/// </summary>
	private const int DeleteKeepAliveDeltaToleranceFactor = 4;

	/// <summary>
	/// Maps makeKey of an item to how many holders in this process took its lock. It is static, so
	/// it is shared across instances and never persisted.
	/// </summary>
	private static readonly Dictionary<int, int> LockCounter = new Dictionary<int, int>();

	/// <summary>
	/// Passes throwException as true and sets blockAnyLiveHolder, so any live lock row counts as a
	/// conflict, even one held by this same user, computer and window.
	/// </summary>
	public LockGuard LockForStatelessOperation(ILockable item)
	{
		return doLock(item, true, true);
	}

	/// <summary>
	/// A read-only check that writes no lock and leaves the counter alone. Unsaved items (ID 0 or
	/// below) and single-user mode always pass.
	/// </summary>
	public bool CanAcquireLock(ILockable item)
	{
		if (item.ID <= 0 || Project.Settings.IsSingleUserMode)
		{
			return true;
		}
		var lockedByInformation = ReadConflictingLock(item, getCurrentUser(), GetMachineNameOrSessionID(_webContext), DateTime.Now);
		return lockedByInformation == null;
	}

	public LockedByInformation ReadActiveWindowsLock(ILockable item)
	{
		if (item.ID <= 0 || Project.Settings.IsSingleUserMode)
		{
			return null;
		}

		// blockAnyLiveHolder makes every live row count, so this window's own lock is reported
		// too.
		LockedByInformation lockedByInformation = ReadConflictingLock(
			item, getCurrentUser(), GetMachineNameOrSessionID(_webContext), DateTime.Now,
			blockAnyLiveHolder: true);
		// A null ComputerName makes the lifted comparison null, which is != false, so it is
		// dropped like a web holder. Only holders whose name does not end in "@@" are returned.
		if (lockedByInformation == null || lockedByInformation.ComputerName?.EndsWith("@@", StringComparison.Ordinal) != false)
		{
			return null;
		}

		return lockedByInformation;
	}

	/// <summary>
	/// Returns null when there is no conflicting live row; otherwise it returns
	/// LockCannotBeEstablished with the holder's computer, user and lock date.
	/// </summary>
	private LockedByInformation ReadConflictingLock(
		ILockable item, string currentUser, string machineId, DateTime now,
		bool blockAnyLiveHolder = false)
	{
		// For example, with KeepAliveSeconds at 30 the cutoff is one minute before now.
		DateTime refDate = now.AddSeconds(-Project.Settings.KeepAliveSeconds * CheckKeepAliveDeltaToleranceFactor);
		IAdoNetQuerier querier = Project.DataQuerier;
		// The subquery keeps only lock rows whose window handle has a heartbeat at or after the
		// cutoff. A lock whose keep-alive aged out reads as absent even before CleanupLocks
		// deletes it.
		DataRow lockRow = querier.ExecuteRow("SELECT * FROM [Locks] L" +
					$@"
              WHERE [Type]=@Type AND [ElementID]=@ID AND [MainWindowHandle] = (
                  SELECT TOP 1 [MainWindowHandle] FROM [KeepAlives] K
                  WHERE K.[MainWindowHandle]=L.[MainWindowHandle] AND K.[LastDate]>=@Date
                  ORDER BY K.[ID] DESC)",
			querier.CreateParameterCollection(
				querier.CreateParameter("@Type", item.Type),
				querier.CreateParameter("@ID", item.ID),
				querier.CreateParameter("@Date", refDate)),
			new DataCacheInformation(
				DataCacheUsage.UseAndRefresh,
				"Locks", "KeepAlives"));

		if (lockRow == null)
		{
			return null;
		}

		DBHelper.ReadField(out string computer, lockRow["Computer"]);
		DBHelper.ReadField(out string user, lockRow["User"]);
		DBHelper.ReadField(out DateTime date, lockRow["LockDate"]);
		DBHelper.ReadField(out int mainWindowHandle, lockRow["MainWindowHandle"]);

		bool isOnSameComputer = computer.EqualsNoCase(machineId);
		bool isSameUser = user.EqualsNoCase(currentUser);

		// True when another user or another computer wrote the row; such a row is always a
		// conflict.
		bool holderMayBePresent = !isOnSameComputer || !isSameUser;

		// There is no conflict in two cases, both only when blockAnyLiveHolder is false and the
		// row has this user and computer: its window no longer exists (a stale own lock), or
		// outside a web session it is this window's own row, which lets the same window lock
		// again.
		if (!(holderMayBePresent
		      || blockAnyLiveHolder
		      || IsWindow(new IntPtr(mainWindowHandle)))
		    || (!blockAnyLiveHolder && !holderMayBePresent && mainWindowHandle == this.mainWindowHandle && !codeRunsInHttpContextSession))
		{
			return null;
		}

		return new LockedByInformation(ItemLockState.LockCannotBeEstablished, computer, user, date);
	}

	public LockManager(Project project, IHttpContextAccessor webContext) : base(project)
	{
		_webContext = webContext;
		// MinValue makes the first ProcessKeepAlive call write at once.
		_lastKeepAlive = DateTime.MinValue;
		// Read only here, while the SQL cutoffs read KeepAliveSeconds again on each call.
		KeepAliveInterval = new TimeSpan(0, 0, Project.Settings.KeepAliveSeconds);
		IsKeepAliveActive = true;
	}

	/// <summary>
	/// Reads the host handle once and logs on every access. The same value is written into lock and
	/// keep-alive rows and is used to find them again.
	/// </summary>
	private int mainWindowHandle
	{
		get
		{
			if (!_activeFormWindowHandle.HasValue)
			{
				_activeFormWindowHandle = Project.Context.Host.MainFormHandle.ToInt32();
			}

			LogCentral.Current.Info($"[LOCKMGR] Active main window handle is '{_activeFormWindowHandle.Value}'.");
			return _activeFormWindowHandle.Value;
		}
	}

	/// <summary>
	/// True whenever an IHttpContextAccessor was injected. Web callers skip the own-window shortcut
	/// in ReadConflictingLock and the window checks in CleanupKeepAlive.
	/// </summary>
	private bool codeRunsInHttpContextSession => _webContext != null;

	public LockGuard Lock(ILockable lockable)
	{
		return doLock(lockable, true);
	}

	public LockGuard Lock(ILockable lockable, bool throwException)
	{
		return doLock(lockable, throwException);
	}

	/// <summary>
	/// Locks a bunch of items together. Returns the LockGuard that is responsible for the locks, or
	/// which can tell you why you cannot lock all elements.
	/// </summary>
	public LockGuardCollection Lock(ILockable[] lockables)
	{
		return doLock(lockables);
	}

	/// <summary>
	/// Called after each granted lock, unsaved items included outside single-user mode, so every
	/// matching ClearLock has a count to decrement.
	/// </summary>
	private static void incrementLockCount(ILockable lockable)
	{
		using (ThisLock.EnterScope())
		{
			int key = makeKey(lockable);
			LogCentral.Current.Info(
				$"[LOCKMGR] Incrementing internal lock count for lockable with ID '{lockable?.ID}', type '{lockable?.Type}'. Key is '{key}'.");
			// A missing key starts at zero, so the first holder leaves a count of 1.
			int lockCount = LockCounter.GetValueOrDefault(key, 0);
			LockCounter[key] = lockCount + 1;
			LogCentral.Current.Info($"[LOCKMGR] Lock count was '{lockCount}', is now '{lockCount + 1}'.");
		}
	}

	/// <summary>
	/// Returns the remaining count: 0 when the last holder left and the key was removed, a positive
	/// number while others still hold it, and -1 when no count was recorded, for example after
	/// clearAllLockCounts.
	/// </summary>
	private static int decrementLockCount(ILockable lockable)
	{
		using (ThisLock.EnterScope())
		{
			int key = makeKey(lockable);
			LogCentral.Current.Info(
				$"[LOCKMGR] Decrementing internal lock count for lockable with ID '{lockable?.ID}', type '{lockable?.Type}'. Key is '{key}'.");
			if (LockCounter.TryGetValue(key, out int lockCount))
			{
				switch (lockCount)
				{
					// Removing the key instead of storing zero keeps the dictionary limited to
					// items still held.
					case 1:
						LockCounter.Remove(key);
						return 0;
					default:
						LockCounter[key] = lockCount - 1;
						return lockCount - 1;
				}
			}

			return -1;
		}
	}

	/// <summary>
	/// Used by CleanupLocks. Afterwards every ClearLock gets -1 and deletes its row at once.
	/// </summary>
	private static void clearAllLockCounts()
	{
		using (ThisLock.EnterScope())
		{
			LockCounter.Clear();
		}
	}

	/// <summary>
	/// Hashes ID and Type together into one string. String hashes need only agree within this
	/// process, because LockCounter is never stored elsewhere.
	/// </summary>
	private static int makeKey(ILockable lockable)
	{
		return Math.Abs(($"{lockable?.ID ?? 0}-{lockable?.Type ?? string.Empty}").GetHashCode());
	}

	public int ClearLock(ILockable lockable)
	{
		// In single-user mode nothing was counted or written, so there is nothing to undo.
		if (Project.Settings.IsSingleUserMode)
		{
			return 0;
		}

		LogCentral.Current.Info(
			$"[LOCKMGR] Clearing lock of lockable with ID '{lockable?.ID}', type '{lockable?.Type}'.");
		// The database row is only deleted once no other holder in this process still counts on
		// it. Callers may use the returned count.
		int res = decrementLockCount(lockable);
		IAdoNetQuerier db = Project.DataQuerier;
		// Deletes when the count reached 0 or was never recorded (-1). For example, two Lock calls
		// give 2; the first ClearLock returns 1 and keeps the row, and the second returns 0 and
		// deletes it. Matching on Computer and MainWindowHandle leaves another window's row alone.
		if (db is not null && res <= 0)
		{
			db.ExecuteNonQuery(
				@"DELETE
                    FROM [Locks]
                    WHERE [Type]=@Type
                    AND [ElementID]=@ID
                    AND [Computer]=@Computer
                    AND [MainWindowHandle]=@MainWindowHandle",
				db.CreateParameterCollection(
					db.CreateParameter("@Type", lockable?.Type ?? string.Empty),
					db.CreateParameter("@ID", lockable?.ID ?? 0),
					db.CreateParameter("@Computer", GetMachineNameOrSessionID(_webContext)),
					db.CreateParameter("@MainWindowHandle", mainWindowHandle)),
				new DataCacheInformation(DataCacheUsage.UseAndRefresh, "Locks"));
		}

		LogCentral.Current.Info(
			$"[LOCKMGR] Finished clearing lock of lockable with " +
			$"ID '{lockable?.ID}', type '{lockable?.Type}'. New lock count is '{res}'.");
		return res;
	}

	/// <summary>
	/// The batch form of ClearLock: it decrements every item, then removes all released rows with
	/// one DELETE.
	/// </summary>
	public void ClearLocks(ILockable[] lockables)
	{
		if (Project.Settings.IsSingleUserMode || lockables == null || lockables.Length <= 0)
		{
			return;
		}

		LogCentral.Current.Info(
			$"[LOCKMGR] Clearing locks of {lockables.Length} lockables.");
		// The database rows are only deleted for lockables that no other holder in this process
		// still counts on.
		ILockable[] released = lockables.Where(lockable => decrementLockCount(lockable) <= 0).ToArray();
		IAdoNetQuerier db = Project.DataQuerier;
		if (db is not null && released.Length > 0)
		{
			List<string> types = [];
			List<string> ids = [];
			List<DbParameter> parameters = [];
			foreach (ILockable lockable in released)
			{
				// Parameters are numbered by position, so two items give @Type0, @ID0, @Type1 and
				// @ID1.
				string typeParameterName = $"@Type{types.Count}";
				string idParameterName = $"@ID{ids.Count}";
				types.Add(typeParameterName);
				ids.Add(idParameterName);
				parameters.Add(db.CreateParameter(typeParameterName, lockable.Type));
				parameters.Add(db.CreateParameter(idParameterName, lockable.ID));
			}

			parameters.Add(db.CreateParameter("@Computer", GetMachineNameOrSessionID(_webContext)));
			parameters.Add(db.CreateParameter("@MainWindowHandle", mainWindowHandle));

			// Type and ID are matched as pairs, so only the rows of the given lockables are
			// deleted, limited to this computer and window.
			db.ExecuteNonQuery(
				$@"DELETE
                            FROM [Locks]
                            WHERE ({string.Join(" OR ", types.Select((type, i) => $"([Type]={type} AND [ElementID]={ids[i]})"))})
                            AND [Computer]=@Computer
                            AND [MainWindowHandle]=@MainWindowHandle",
				db.CreateParameterCollection(parameters.ToArray()),
				new DataCacheInformation(DataCacheUsage.UseAndRefresh, "Locks"));
		}

		LogCentral.Current.Info(
			$"[LOCKMGR] Finished clearing locks of {lockables.Length} lockables.");
	}

	/// <summary>
	/// The order matters: counts are cleared first, then this user's locks on dead windows go, then
	/// every lock whose window lacks a recent heartbeat.
	/// </summary>
	public void CleanupLocks()
	{
		if (Project.Settings.IsSingleUserMode)
		{
			return;
		}

		LogCentral.Current.Info("[LOCKMGR] About to cleanup locks.");
		// Counts of holders still alive in this process are dropped too, so their next ClearLock
		// deletes the row immediately.
		clearAllLockCounts();
		{
			// First cleanup own invalid locks:
			DataTable locks = Project.DataQuerier.ExecuteTable(
				@"SELECT *
                    FROM [Locks]
                    WHERE [Computer]=@Computer
                    AND [User]=@User",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@Computer", GetMachineNameOrSessionID(_webContext)),
					Project.DataQuerier.CreateParameter("@User", getCurrentUser())),
				new DataCacheInformation(DataCacheUsage.UseAndRefresh, "Locks"));
			// Check for each lock if main window handle points to an invalid windows window
			// If so, remove:
			string deleteIDs = string.Empty;
			int counter = 0;
			if (locks is not null)
			{
				foreach (DataRow row in locks.AsEnumerable())
				{
					DBHelper.ReadField(out int hwnd, row["MainWindowHandle"]);
					DBHelper.ReadField(out int id, row["ID"]);
					// Rows with handle 0 are kept here. The IDs collect as a comma list such as
					// "12,15".
					if (hwnd != 0 && !IsWindow(new IntPtr(hwnd)))
					{
						++counter;
						if (deleteIDs.Length > 0)
						{
							deleteIDs += ",";
						}

						deleteIDs += Convert.ToString(id);
					}
				}
			}

			// Skipped when nothing qualifies, since an empty IN list is not valid SQL.
			if (counter > 0)
			{
				LogCentral.Current.Info($"[LOCKMGR] About to delete {counter} locks with the IDs '{deleteIDs}'.");
				Project.DataQuerier.ExecuteNonQuery("DELETE FROM [Locks] WHERE [ID] IN (" + deleteIDs + ")",
					new DataCacheInformation(DataCacheUsage.UseAndRefresh, "Locks"));
				LogCentral.Current.Info(
					$"[LOCKMGR] Finished deleting {counter} locks with the IDs '{deleteIDs}'.");
			}
		}
		{
			// Remove all locks on items where the last keep alive is too old:
			DateTime refDate = DateTime.Now;
			// For example, 30 seconds gives a cutoff two minutes back, twice the span
			// ReadConflictingLock allows.
			refDate -= new TimeSpan(0, 0, 0, Project.Settings.KeepAliveSeconds * DeleteKeepAliveDeltaToleranceFactor);
			LogCentral.Current.Info(
				$"[LOCKMGR] About to delete locks where last keep alive date is NOT > '{refDate}'.");
			// Covers every computer and user, and a lock whose handle has no KeepAlives row at all
			// is deleted as well.
			Project.DataQuerier.ExecuteNonQuery(
				@"DELETE
                        FROM [Locks]
                        WHERE
                        NOT ([MainWindowHandle] IN
                        (
                            SELECT [MainWindowHandle]
                            FROM [KeepAlives]
                            WHERE [LastDate]>=@Date
                        ))",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@Date", refDate)),
				new DataCacheInformation(DataCacheUsage.UseAndRefresh, "Locks", "KeepAlives"));
			LogCentral.Current.Info(
				$"[LOCKMGR] Finished deleting locks where last keep alive date is NOT > '{refDate}'.");
		}
	}

	/// <summary>
	/// Locks items in array order and stops at the first failure, then calls ClearLock on each item
	/// already taken so that counts and rows are undone. A null array locks nothing and succeeds.
	/// </summary>
	private LockGuardCollection doLock(ILockable[] lockables)
	{
		List<LockableTuple> lockableTuples = [];

		LockedByInformation lockedResult = null; // Will be non-null when we cannot lock all elements
		foreach (ILockable lockable in lockables ?? [])
		{
			LockedByInformation result = setLock(lockable);
			if (result.LockState != ItemLockState.LockWasEstablished)
			{
				lockedResult = result;
				break;
			}

			lockableTuples.Add(new LockableTuple(lockable, result));
		}

		if (lockedResult == null)
		{
			// On success the collection gets a fresh LockedByInformation for the caller's context,
			// not the per-item results.
			return new LockGuardCollection(this, lockables, new LockedByInformation(_webContext));
		}

		// Clear all previous locks:
		foreach (LockableTuple item in lockableTuples)
		{
			ClearLock(item.Item1);
		}

		return new LockGuardCollection(this, lockables, lockedResult);
	}

	/// <summary>
	/// On failure the guard gets a null lockable plus the conflict details. throwException is only
	/// passed on to CheckCanEdit.
	/// </summary>
	private LockGuard doLock(ILockable lockable, bool throwException, bool blockAnyLiveHolder = false)
	{
		LogCentral.Current.Info(
			$"[LOCKMGR] About to do lock for lockable with ID '{lockable?.ID}', type '{lockable?.Type}'. " +
			$"'throwException' is '{throwException}'.");
		LockedByInformation result = setLock(lockable, blockAnyLiveHolder);
		LockGuard ret;
		if (result.LockState == ItemLockState.LockWasEstablished)
		{
			ret = new LockGuard(this, lockable, new LockedByInformation(_webContext));
		}
		else
		{
			ret = new LockGuard(this, null, result);
		}

		ret.CheckCanEdit(throwException);
		LogCentral.Current.Info(
			$"[LOCKMGR] Finished to do lock for lockable with " +
			$"ID '{lockable?.ID}', type '{lockable?.Type}'. 'throwException' is '{throwException}'. " +
			$"Resulting lock guard: can edit = '{ret.CanEdit}', error message = '{ret.ErrorMessage}'.");
		return ret;
	}

	/// <summary>
	/// Null or unsaved items are granted without any database access. A conflict is returned
	/// without touching the counter, so only granted locks need a ClearLock.
	/// </summary>
	private LockedByInformation setLock(ILockable lockable, bool blockAnyLiveHolder = false)
	{
		//  Lock for two following conditions:
		//  - this.User=empty OR Diff(LockDate,Now()) > keep_alive_interval
		//  OR this.User==this.User && this.MachineName=this.MachineName
		LogCentral.Current.Info(
			$"[LOCKMGR] About to set lock for lockable with ID '{lockable?.ID}', type '{lockable?.Type}'.");
		string currentUser = getCurrentUser();
		if ((lockable == null) || (lockable.ID <= 0) || Project.Settings.IsSingleUserMode)
		{
			LogCentral.Current.Info("[LOCKMGR] Unsaved lock item.");
			// Counted even for unsaved items, matching the decrement that ClearLock makes outside
			// single-user mode.
			if (!Project.Settings.IsSingleUserMode)
			{
				incrementLockCount(lockable);
			}

			LogCentral.Current.Info(
				$"[LOCKMGR] Returning established lock for lockable with ID '{lockable?.ID}', type '{lockable?.Type}'.");
			return new LockedByInformation(_webContext, ItemLockState.LockWasEstablished, currentUser);
		}

		LogCentral.Current.Info("[LOCKMGR] Saved lock item.");
		DateTime refDate = DateTime.Now;
		string machine = GetMachineNameOrSessionID(_webContext);
		LockedByInformation existingLock = ReadConflictingLock(lockable, currentUser, machine, refDate, blockAnyLiveHolder);
		// A conflict means the delete and insert below never run.
		if (existingLock != null)
		{
			return existingLock;
		}

		LogCentral.Current.Info(
			"[LOCKMGR] No lock was found, or the current was invalid, create a new one.");
		LogCentral.Current.Info("[LOCKMGR] Cleaning up other locks on element.");
		// Removes every row for the item, stale rows from other computers or windows included, so
		// the row inserted below stands alone.
		Project.DataQuerier.ExecuteNonQuery(
			@"DELETE
                    FROM [Locks]
                    WHERE [Type]=@Type AND [ElementID]=@ID",
			Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@Type", lockable.Type),
				Project.DataQuerier.CreateParameter("@ID", lockable.ID)),
			new DataCacheInformation(DataCacheUsage.UseAndRefresh, "Locks"));
		LogCentral.Current.Info(
			"[LOCKMGR] Finished cleaning up other locks on element.");
		LogCentral.Current.Info("[LOCKMGR] About to add new lock on element.");
		using (IAdoNetUpdater dbsu = Project.DataQuerier.CreateUpdater())
		{
			dbsu.Open(
				new DataCacheInformation(DataCacheUsage.UseAndRefresh, "Locks"),
				@"SELECT TOP 1 *
                        FROM [Locks]",
				Project.DataQuerier.CreateParameterCollection());
			// Records this user, machine and window handle, the values that ClearLock and the
			// conflict check match on later.
			DataRow r = dbsu.AddNewRow();
			r["Type"] = DBHelper.WriteField(lockable.Type);
			r["ElementID"] = DBHelper.WriteField(lockable.ID);
			r["LockDate"] = DBHelper.WriteField(refDate);
			r["User"] = DBHelper.WriteField(currentUser);
			r["Computer"] = DBHelper.WriteField(machine);
			r["MainWindowHandle"] = DBHelper.WriteField(mainWindowHandle);
			LogCentral.Current.Info(
				$"[LOCKMGR] Adding/Updating lock in DB for lockable with ID '{lockable.ID}', type '{lockable.Type}' " +
				$"on machine '{machine}' for user '{currentUser}', main window handle '{mainWindowHandle}', at " +
				$"'{refDate}'.");
			dbsu.Update(IdentityControl.Throw);
		}

		// The count rises only after the row was written, so a failing insert leaves the counter
		// unchanged.
		incrementLockCount(lockable);
		LogCentral.Current.Info(
			$"[LOCKMGR] Returning established lock for lockable with " +
			$"ID '{lockable.ID}', type '{lockable.Type}' " +
			$"on machine '{machine}' for user '{currentUser}', at '{refDate}'.");
		return new LockedByInformation(
			ItemLockState.LockWasEstablished, machine, currentUser, refDate);
	}

	private string getCurrentUser()
	{
		// Compared case-insensitively against the User column in ReadConflictingLock. An absent
		// host user yields an empty name.
		return Project.Context.Host.CurrentUser?.SamName ?? string.Empty;
	}
	private DateTime _lastKeepAlive;
	/// <summary>
	/// Meant to be called repeatedly. It writes at most one heartbeat per KeepAliveInterval for
	/// this user, computer and window.
	/// </summary>
	public void ProcessKeepAlive()
	{
		if (Project.IsLoaded && IsKeepAliveActive)
		{
			DateTime now = DateTime.Now;
			TimeSpan span = now - _lastKeepAlive;
			if (span > KeepAliveInterval)
			{
				LogCentral.Current.Info("[LOCKMGR] About to write keep alive to DB.");
				// Set before the write, so after a failing write the next attempt still waits a
				// full interval.
				_lastKeepAlive = now;
				{
					using (IAdoNetUpdater dbsu = Project.DataQuerier.CreateUpdater())
					{
						string user = getCurrentUser();
						string machine = GetMachineNameOrSessionID(_webContext);
						// Filtered to this user, computer and window, so the row written below is
						// this window's heartbeat, the row that ReadConflictingLock and
						// CleanupLocks join on.
						dbsu.Open(
							new DataCacheInformation("KeepAlives"),
							@"SELECT *
                            FROM [KeepAlives]
                            WHERE
                            [User]=@User AND
                            [Computer]=@Computer AND
                            [MainWindowHandle]=@MainWindowHandle",
							Project.DataQuerier.CreateParameterCollection(
								Project.DataQuerier.CreateParameter("@User", user),
								Project.DataQuerier.CreateParameter("@Computer", machine),
								Project.DataQuerier.CreateParameter("@MainWindowHandle", mainWindowHandle)));
						DataRow r = dbsu.CheckGetOrAddNewRow();
						r["User"] = DBHelper.WriteField(user);
						r["Computer"] = DBHelper.WriteField(machine);
						r["MainWindowHandle"] = DBHelper.WriteField(mainWindowHandle);
						r["LastDate"] = DBHelper.WriteField(now);
						dbsu.Update(IdentityControl.Throw);
						LogCentral.Current.Info($"[LOCKMGR] Finished writing keep alive to DB for user '{user}', computer '{machine}', " +
										 $"main window handle '{mainWindowHandle}', date '{now}'.");
					}
				}
				// Runs only on calls that wrote a heartbeat.
				new UsageController(Project).Process();
			}
			else
			{
				LogCentral.Current.Info(
					$"[LOCKMGR] NOT writing keep alive to DB because '{span}' is not yet greater than '{KeepAliveInterval}'.");
			}
		}
	}

	/// <summary>
	/// Desktop callers get the machine name. Web callers get LockedByWeb followed by "@@", the same
	/// value on every request, which ReadActiveWindowsLock uses to tell web holders apart.
	/// </summary>
	public static string GetMachineNameOrSessionID(IHttpContextAccessor webContext)
	{
		if (webContext == null)
		{
			return Environment.MachineName;
		}

		return Resources.LockedByWeb + "@@";
	}

	/// <summary>
	/// Removing a heartbeat makes its window's locks read as absent to ReadConflictingLock and
	/// deletable by the next CleanupLocks.
	/// </summary>
	public void CleanupKeepAlive()
	{
		if (Project.IsLoaded)
		{
			DateTime refDate = DateTime.Now;
			// Uses the same cutoff as ReadConflictingLock, so each heartbeat deleted here had
			// already stopped making its locks live.
			refDate -= new TimeSpan(0, 0, 0, Project.Settings.KeepAliveSeconds * CheckKeepAliveDeltaToleranceFactor);
			Project.DataQuerier.ExecuteNonQuery(
				@"DELETE
                    FROM [KeepAlives]
                    WHERE [LastDate]<@Date",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@Date", refDate)),
				new DataCacheInformation(DataCacheUsage.UseAndRefresh, "KeepAlives"));
			// Web callers have no window of their own to check, so only the age rule applies to
			// them.
			if (!codeRunsInHttpContextSession)
			{
				// remove invalid windows handles:
				DataTable keepAlives = Project.DataQuerier.ExecuteTable(
					@"SELECT *
                        FROM [KeepAlives]
                        WHERE [Computer]=@Machine
                        AND [User]=@User",
					Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@Machine", GetMachineNameOrSessionID(_webContext)),
						Project.DataQuerier.CreateParameter("@User", getCurrentUser())),
					new DataCacheInformation(DataCacheUsage.UseAndRefresh, "KeepAlives"));
				if (keepAlives != null)
				{
					// Check for each "keepAlive" if main window handle points to an invalid windows
					// window. If so, remove:
					string deleteIDs = string.Empty;
					int counter = 0;
					foreach (DataRow row in keepAlives.AsEnumerable())
					{
						DBHelper.ReadField(out int hwnd, row["MainWindowHandle"]);
						DBHelper.ReadField(out int id, row["ID"]);
						// The same dead-window rule as in CleanupLocks: rows with handle 0 stay.
						if (hwnd != 0 && !IsWindow(new IntPtr(hwnd)))
						{
							++counter;
							if (deleteIDs.Length > 0)
							{
								deleteIDs += ",";
							}

							deleteIDs += Convert.ToString(id);
						}
					}

					if (counter > 0)
					{
						Project.DataQuerier.ExecuteNonQuery("DELETE FROM [KeepAlives] WHERE [ID] IN (" + deleteIDs + ")",
							new DataCacheInformation(DataCacheUsage.UseAndRefresh, "KeepAlives"));
					}
				}
			}
		}
	}
}
