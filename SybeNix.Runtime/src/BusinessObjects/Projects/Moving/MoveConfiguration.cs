using System.Data.Common;
using SybeNix.Runtime.Code.Data.VistaDB;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Sql;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects.Moving
{
	/// <summary>
	/// Encapsulates move configuration on a database
	/// </summary>
	public interface IMoveConfiguration : System.IDisposable
	{
		/// <summary>
		/// Gets the DataQuerier
		/// </summary>
		IAdoNetQuerier DataQuerier { get; }

		/// <summary>
		/// Gets the DataUpdaterInfo
		/// </summary>
		AdoNetUpdaterInformation DataUpdaterInfo { get; }
	}

	/// <summary>
	/// An Sql server move strategy
	/// </summary>
	public class SqlServerMoveConfiguration : IMoveConfiguration
	{
		#region IDisposable implementation

		/// <summary>
		/// Disposes the object
		/// </summary>
		public void Dispose()
		{
			doDispose();
			System.GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Called to initialize the object
		/// </summary>
		/// <param name="connectionStringBuilder"></param>
		public void Initialize(DbConnectionStringBuilder connectionStringBuilder)
		{
			// The querier takes the connection string only after Initialize has run; Initialize
			// gets a null argument.
			string connectionString = connectionStringBuilder.ConnectionString;
			SmartConnectionString smartConnectionString = new SmartConnectionString(connectionString);

			DataQuerier = new AdoNetSqlQuerier();
			DataQuerier.Initialize(null);
			DataQuerier.ConnectionString = smartConnectionString;

			// Both configurations create the updater information the same way; only the querier
			// type differs.
			DataUpdaterInfo = new AdoNetUpdaterInformation(false);
		}

		/// <summary>
		/// Gets the DataQuerier
		/// </summary>
		public IAdoNetQuerier DataQuerier { get; private set; }

		/// <summary>
		/// Gets the DataUpdaterInfo
		/// </summary>
		public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }

		/// <summary>
		/// Destructor
		/// </summary>
		~SqlServerMoveConfiguration()
		{
			doDispose();
		}

		/// <summary>
		/// Called to dispose the object
		/// </summary>
		private void doDispose()
		{
		}
	}

	/// <summary>
	/// A VistaDB move configuration
	/// </summary>
	public class VistaDBMoveConfiguration : IMoveConfiguration
	{
		#region IDisposable implementation

		/// <summary>
		/// Disposes the object
		/// </summary>
		public void Dispose()
		{
			doDispose();
			System.GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Called to initialize the object
		/// </summary>
		/// <param name="connectionStringBuilder"></param>
		public void Initialize(DbConnectionStringBuilder connectionStringBuilder)
		{
			string connectionString = connectionStringBuilder.ConnectionString;
			SmartConnectionString smartConnectionString = new SmartConnectionString(connectionString);

			// The VistaDB querier type is what ProjectMover checks to pick the VistaDB scripts and
			// to skip the SQL Server-only steps.
			DataQuerier = new AdoNetVistaDBQuerier();
			DataQuerier.Initialize(null);
			DataQuerier.ConnectionString = smartConnectionString;
			
			DataUpdaterInfo = new AdoNetUpdaterInformation(false);
		}

		/// <summary>
		/// Gets the DataQuerier
		/// </summary>
		public IAdoNetQuerier DataQuerier { get; private set; }

		/// <summary>
		/// Gets the DataUpdaterInfo
		/// </summary>
		public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }

		/// <summary>
		/// Destructor
		/// </summary>
		~VistaDBMoveConfiguration()
		{
			doDispose();
		}

		/// <summary>
		/// Called to dispose the object
		/// </summary>
		private void doDispose()
		{
		}
	}
}
