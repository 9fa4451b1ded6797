using System;
using VistaDB;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.Data.VistaDB
{
	/// <summary>
	/// Lets go of a project's VistaDB file (backups copy it, upgrades rename it) and packs it.
	/// </summary>
	public static class VistaDBHelper
	{
		// Pooled connections keep the file open; callers pass the file or null, and all pools go.
		public static void CloseVistaDB(string filePath)
		{
			VistaDBConnection.ClearAllPools();
		}

		// Packs the file in place; a failing pack is logged and the file stays as it was.
		public static void SafePackDatabase(string filePath)
		{
			try
			{
				CloseVistaDB(filePath);
				var csb = new VistaDBConnectionStringBuilder { DataSource = filePath, OpenMode = VistaDBDatabaseOpenMode.ExclusiveReadWrite, Pooling = false };
				using (var conn = new VistaDBConnection(csb.ConnectionString))
				{
					conn.Open();
					using (var cmd = new VistaDBCommand("VACUUM", conn))
					{
						cmd.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex)
			{
				LogCentral.Current.Warn(ex, $"Packing VistaDB '{filePath}' failed.");
			}
		}
	}
}
