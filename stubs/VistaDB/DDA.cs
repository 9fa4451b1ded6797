// Stand-in for VistaDB's direct data access (DDA) over the SQLite file: tables, their check
// constraints and identities, registered CLR assemblies and procedures.
using System.Globalization;
using System.Reflection;
using Microsoft.Data.Sqlite;
using VistaDB.Diagnostic;

namespace VistaDB.DDA
{
	public interface IVistaDBDDA : IDisposable
	{
		IVistaDBDatabase OpenDatabase(string fileName, VistaDBDatabaseOpenMode mode, string password);
	}

	public interface IVistaDBDatabase : IDisposable
	{
		IVistaDBTable OpenTable(string name, bool exclusive, bool readOnly);
		IVistaDBTableSchema TableSchema(string name);
		void Lock(long rowId);
		void Unlock(long rowId);
		void AddAssembly(string name, string fileName, string description);
		void RegisterClrProcedure(string procedureName, string clrHostedProcedure, string assemblyName, string description);
		IEnumerable<IVistaDBAssemblyInformation> GetAssemblies();
		IEnumerable<IVistaDBClrProcedureInformation> GetClrProcedures();
	}

	public interface IVistaDBTableSchema
	{
		IEnumerable<IVistaDBConstraintInformation> Constraints { get; }
		IEnumerable<IVistaDBIdentityInformation> Identities { get; }
	}

	public interface IVistaDBConstraintInformation
	{
		string Name { get; }
		string Expression { get; }
		bool AffectsInsertion { get; }
		bool AffectsUpdate { get; }
		bool AffectsDelete { get; }
	}

	public interface IVistaDBIdentityInformation
	{
		string ColumnName { get; }
		string SeedValue { get; }
	}

	public interface IVistaDBAssemblyInformation
	{
		string Name { get; }
		string FullName { get; }
	}

	public interface IVistaDBClrProcedureInformation
	{
		string Name { get; }
		string AssemblyName { get; }
		string FullHostedName { get; }
	}

	public interface IVistaDBTable : IDisposable
	{
		void First();
		void Next();
		bool EndOfTable { get; }
		IVistaDBRow CurrentRow { get; }
		void Lock(long rowId);
		void Unlock(long rowId);
		void CreateConstraint(string name, string expression, string description, bool insertion, bool update, bool delete);
		void DropConstraint(string name);
	}

	public interface IVistaDBRow
	{
		IVistaDBValue this[string columnName] { get; }
		long RowId { get; }
	}

	public interface IVistaDBValue
	{
		object Value { get; }
	}

	internal sealed class Dda : IVistaDBDDA
	{
		// The password is not used: the SQLite file is not encrypted.
		public IVistaDBDatabase OpenDatabase(string fileName, VistaDBDatabaseOpenMode mode, string password)
			=> new Database(Session.Open(fileName, mode is VistaDBDatabaseOpenMode.ExclusiveReadOnly or VistaDBDatabaseOpenMode.NonexclusiveReadOnly, false));

		public void Dispose()
		{
		}
	}

	internal sealed record Info(string Name, string FullName, string AssemblyName, string FullHostedName, string Expression, bool AffectsInsertion, bool AffectsUpdate, bool AffectsDelete)
		: IVistaDBAssemblyInformation, IVistaDBClrProcedureInformation, IVistaDBConstraintInformation;

	internal sealed record Identity(string ColumnName, string SeedValue) : IVistaDBIdentityInformation;

	internal sealed record TableSchemaInfo(IEnumerable<IVistaDBConstraintInformation> Constraints, IEnumerable<IVistaDBIdentityInformation> Identities) : IVistaDBTableSchema;

	internal sealed record Value(object Data) : IVistaDBValue
	{
		object IVistaDBValue.Value => Data;
	}

	internal sealed class Database : IVistaDBDatabase
	{
		internal readonly Session Session;

		internal Database(Session session)
		{
			Session = session;
		}

		T Run<T>(Func<T> action)
		{
			try
			{
				return action();
			}
			catch (SqliteException e)
			{
				throw VistaDBException.Wrap(e);
			}
		}

		/// <summary>
		/// The exclusive and readOnly arguments are ignored, so every table opens the same way on
		/// the one shared session, whereas VistaDB honours exclusive and read-only table opens.
		/// </summary>
		public IVistaDBTable OpenTable(string name, bool exclusive, bool readOnly) => Run(() =>
			Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name=@t COLLATE NOCASE", ("@t", name))) > 0
				? new Table(Session, name)
				: throw new VistaDBException($"Table '{name}' not found."));

		public IVistaDBTableSchema TableSchema(string name) => Run(() => new TableSchemaInfo(
			Session.Rows("SELECT [name], [script], [options] FROM [__vdb_objects] WHERE [typeid]=4 AND [tbl]=@t", ("@t", name))
				.Select(r => (IVistaDBConstraintInformation)new Info((string)r[0], null, null, null, (string)r[1], ((int)r[2] & 1) != 0, ((int)r[2] & 2) != 0, ((int)r[2] & 4) != 0)).ToList(),
			Session.Rows("SELECT [col], [next] FROM [__vdb_identity] WHERE [tbl]=@t", ("@t", name))
				.Select(r => (IVistaDBIdentityInformation)new Identity((string)r[0], Convert.ToString(r[1], CultureInfo.InvariantCulture))).ToList()));

		// Locks are SQLite's own: a write transaction holds the file.
		public void Lock(long rowId)
		{
		}

		public void Unlock(long rowId)
		{
		}

		public void AddAssembly(string name, string fileName, string description)
			=> Run(() => { Session.AddObject(12, name, fileName, 0, AssemblyName.GetAssemblyName(fileName).FullName); return 0; });

		public void RegisterClrProcedure(string procedureName, string clrHostedProcedure, string assemblyName, string description)
			=> Run(() => { Session.AddObject(11, procedureName, assemblyName, 0, clrHostedProcedure); Session.RegisterProcedures(); return 0; });

		public IEnumerable<IVistaDBAssemblyInformation> GetAssemblies() => Run(() =>
			Session.Rows("SELECT [name], [script] FROM [__vdb_objects] WHERE [typeid]=12")
				.Select(r => (IVistaDBAssemblyInformation)new Info((string)r[0], (string)r[1], null, null, null, false, false, false)).ToList());

		public IEnumerable<IVistaDBClrProcedureInformation> GetClrProcedures() => Run(() =>
			Session.Rows("SELECT [name], [tbl], [script] FROM [__vdb_objects] WHERE [typeid]=11")
				.Select(r => (IVistaDBClrProcedureInformation)new Info((string)r[0], null, (string)r[1], (string)r[2], null, false, false, false)).ToList());

		public void Dispose() => Session.Dispose();
	}

	internal sealed class Table : IVistaDBTable
	{
		readonly Session session;
		readonly string name;
		List<Row> rows;
		int position;

		internal Table(Session session, string name)
		{
			this.session = session;
			this.name = name;
		}

		/// <summary>
		/// First reads every row into memory at once, so Next walks a snapshot and never sees rows
		/// written after this call, unlike a VistaDB table cursor, which moves over the live table.
		/// </summary>
		public void First()
		{
			using var command = session.Connection.CreateCommand();
			command.CommandText = "SELECT rowid, * FROM " + Sql.Quote(name);
			command.Transaction = session.Transaction;
			using var reader = command.ExecuteReader();
			rows = new List<Row>();
			while (reader.Read())
			{
				var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				for (int i = 1; i < reader.FieldCount; i++) values[reader.GetName(i)] = Sql.Read(reader.GetValue(i), Sql.Map(reader.GetDataTypeName(i)));
				rows.Add(new Row(reader.GetInt64(0), values));
			}
			position = 0;
		}

		public void Next() => position++;

		public bool EndOfTable => rows == null || position >= rows.Count;

		public IVistaDBRow CurrentRow => EndOfTable ? null : rows[position];

		/// <summary>
		/// Row locks do nothing here, whereas VistaDB's table Lock holds the row against other
		/// writers until Unlock.
		/// </summary>
		public void Lock(long rowId)
		{
		}

		public void Unlock(long rowId)
		{
		}

		public void CreateConstraint(string name, string expression, string description, bool insertion, bool update, bool delete)
			=> session.CreateCheck(this.name, name, expression, insertion, update, delete);

		public void DropConstraint(string name) => session.DropConstraint(this.name, name);

		public void Dispose()
		{
		}

		sealed class Row(long rowId, Dictionary<string, object> values) : IVistaDBRow
		{
			public IVistaDBValue this[string columnName] => new Value(values[columnName]);
			public long RowId => rowId;
		}
	}
}
