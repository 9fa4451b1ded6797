// Stand-in for the VistaDB engine (no registry serves it): the database file is an SQLite file.
using System.Data.Common;
using Microsoft.Data.Sqlite;
using VistaDB.DDA;

namespace VistaDB
{
	public enum VistaDBDatabaseOpenMode
	{
		ExclusiveReadWrite = 1,
		ExclusiveReadOnly = 2,
		NonexclusiveReadWrite = 3,
		NonexclusiveReadOnly = 4,
		AutoNoWait = 8,
	}

	public enum VistaDBType
	{
		Unknown,
		GeoGraphy,
	}

	public static class VistaDBEngine
	{
		public static class Connections
		{
			public static IVistaDBDDA OpenDDA() => new Dda();
		}
	}
}

namespace VistaDB.Diagnostic
{
	public class VistaDBException : DbException
	{
		// 163: the file or a lock is held by someone else (SQLite busy/locked).
		public const int LockTimeout = 163;

		public VistaDBException(string message, Exception inner = null) : base(message, inner)
		{
			ErrorId = inner is SqliteException sqlite && (sqlite.SqliteErrorCode & 0xff) is 5 or 6 ? LockTimeout
				: inner is SqliteException other ? other.SqliteErrorCode : 0;
		}

		public int ErrorId { get; }

		public bool Contains(long errorId)
		{
			for (Exception e = this; e != null; e = e.InnerException)
				if (e is VistaDBException v && v.ErrorId == errorId) return true;
			return false;
		}

		internal static Exception Wrap(Exception e) => e is SqliteException ? new VistaDBException(e.Message, e) : e;
	}
}
