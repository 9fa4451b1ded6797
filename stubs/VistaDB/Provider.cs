// Stand-in for the VistaDB ADO.NET provider: connections, commands and adapters over the SQLite file.
using System.Collections;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using VistaDB.DDA;
using VistaDB.Diagnostic;

namespace VistaDB.Provider
{
	public sealed class VistaDBConnectionStringBuilder : DbConnectionStringBuilder
	{
		public VistaDBConnectionStringBuilder()
		{
		}

		public VistaDBConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string DataSource
		{
			get => TryGetValue("Data Source", out var v) ? Convert.ToString(v) : "";
			set => this["Data Source"] = value;
		}

		public VistaDBDatabaseOpenMode OpenMode
		{
			get => TryGetValue("Open Mode", out var v) && Enum.TryParse(Convert.ToString(v), true, out VistaDBDatabaseOpenMode mode) ? mode : VistaDBDatabaseOpenMode.NonexclusiveReadWrite;
			set => this["Open Mode"] = value.ToString();
		}

		public bool Pooling
		{
			get => !TryGetValue("Pooling", out var v) || Convert.ToBoolean(v);
			set => this["Pooling"] = value;
		}

		public string Password
		{
			get => TryGetValue("Password", out var v) ? Convert.ToString(v) : null;
			set => this["Password"] = value;
		}

		/// <summary>
		/// Exclusive and nonexclusive modes differ here only in whether access is read-only;
		/// VistaDB's exclusive modes also keep other connections from opening the file, which this
		/// stub does not enforce.
		/// </summary>
		internal bool ReadOnly => OpenMode is VistaDBDatabaseOpenMode.ExclusiveReadOnly or VistaDBDatabaseOpenMode.NonexclusiveReadOnly;
	}

	public sealed class VistaDBConnection : DbConnection
	{
		string connectionString = "";
		Session session;
		readonly bool borrowed;

		public VistaDBConnection()
		{
		}

		public VistaDBConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		/// <summary>A connection on a database opened through the DDA: it shares that file handle.</summary>
		public VistaDBConnection(IVistaDBDatabase database)
		{
			session = ((Database)database).Session;
			borrowed = true;
		}

		public override string ConnectionString
		{
			get => connectionString;
			set => connectionString = value ?? "";
		}

		public override string Database => "";

		public override string DataSource => borrowed ? session.Connection.DataSource : new VistaDBConnectionStringBuilder(connectionString).DataSource;

		/// <summary>
		/// Gives the SQLite library's version string, not the VistaDB engine version that VistaDB's
		/// provider reports.
		/// </summary>
		public override string ServerVersion => session?.Connection.ServerVersion ?? "";

		public override ConnectionState State => session?.Connection.State == ConnectionState.Open ? ConnectionState.Open : ConnectionState.Closed;

		internal Session Session => session ?? throw new InvalidOperationException("The connection is not open.");

		public override void Open()
		{
			if (session != null) return;
			var builder = new VistaDBConnectionStringBuilder(connectionString);
			// The Password key is never read, so the file always opens unencrypted, whereas
			// VistaDB uses the password to open an encrypted database.
			session = Session.Open(builder.DataSource, builder.ReadOnly, builder.Pooling);
			OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
		}

		public override void Close()
		{
			if (session == null || borrowed) return;
			session.Dispose();
			session = null;
			OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
		}

		public static void ClearAllPools() => SqliteConnection.ClearAllPools();

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			try
			{
				Session.Transaction = Session.Connection.BeginTransaction();
			}
			catch (SqliteException e)
			{
				throw VistaDBException.Wrap(e);
			}
			return new VistaDBTransaction(this, Session, isolationLevel);
		}

		public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

		/// <summary>The "Tables" and "Columns" collections of the database's own tables.</summary>
		public override DataTable GetSchema(string collectionName)
		{
			// Only Tables and Columns are answered, with just these columns and without the
			// sqlite_ and __vdb_ tables; any other name, MetaDataCollections included, throws
			// NotSupportedException, where the real provider lists further collections.
			string sql = collectionName.ToUpperInvariant() switch
			{
				"TABLES" => "SELECT name AS TABLE_NAME, 'BASE TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_vdb!_%' ESCAPE '!' ORDER BY name",
				"COLUMNS" => "SELECT t.name AS TABLE_NAME, c.name AS COLUMN_NAME, c.type AS DATA_TYPE, c.cid + 1 AS ORDINAL_POSITION FROM sqlite_master t JOIN pragma_table_info(t.name) c WHERE t.type='table' AND t.name NOT LIKE 'sqlite!_%' ESCAPE '!' AND t.name NOT LIKE '!_!_vdb!_%' ESCAPE '!' ORDER BY t.name, c.cid",
				_ => throw new NotSupportedException(collectionName),
			};
			var table = new DataTable(collectionName);
			using var adapter = new VistaDBDataAdapter(new VistaDBCommand(sql, this));
			adapter.Fill(table);
			return table;
		}

		protected override DbCommand CreateDbCommand() => new VistaDBCommand { Connection = this };

		protected override void Dispose(bool disposing)
		{
			if (disposing) Close();
			base.Dispose(disposing);
		}
	}

	public sealed class VistaDBTransaction : DbTransaction
	{
		readonly VistaDBConnection connection;
		readonly Session session;
		readonly SqliteTransaction transaction;

		internal VistaDBTransaction(VistaDBConnection connection, Session session, IsolationLevel isolationLevel)
		{
			this.connection = connection;
			this.session = session;
			transaction = session.Transaction;
			IsolationLevel = isolationLevel;
		}

		public override IsolationLevel IsolationLevel { get; }

		protected override DbConnection DbConnection => connection;

		public override void Commit() => End(transaction.Commit);

		public override void Rollback() => End(transaction.Rollback);

		void End(Action action)
		{
			try
			{
				action();
			}
			catch (SqliteException e)
			{
				throw VistaDBException.Wrap(e);
			}
			finally
			{
				if (session.Transaction == transaction && transaction.Connection == null) session.Transaction = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				transaction.Dispose();
				if (session.Transaction == transaction) session.Transaction = null;
			}
			base.Dispose(disposing);
		}
	}

	public sealed class VistaDBParameter : DbParameter, ICloneable
	{
		/// <summary>
		/// VistaDBType is only stored: DbType alone decides ClrType here, while in VistaDB setting
		/// VistaDBType also sets the parameter's type.
		/// </summary>
		public VistaDBType VistaDBType { get; set; }

		public override DbType DbType { get; set; } = DbType.String;

		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

		public override bool IsNullable { get; set; }

		public override string ParameterName { get; set; } = "";

		public override int Size { get; set; }

		public override string SourceColumn { get; set; } = "";

		public override bool SourceColumnNullMapping { get; set; }

		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

		public override object Value { get; set; }

		public override void ResetDbType() => DbType = DbType.String;

		/// <summary>The type an output value is given.</summary>
		internal Type ClrType => DbType switch
		{
			DbType.Int32 => typeof(int),
			DbType.Int64 => typeof(long),
			DbType.Int16 => typeof(short),
			DbType.Boolean => typeof(bool),
			DbType.Guid => typeof(Guid),
			DbType.DateTime or DbType.DateTime2 or DbType.Date => typeof(DateTime),
			DbType.Double => typeof(double),
			DbType.Decimal => typeof(decimal),
			_ => null,
		};

		public object Clone() => MemberwiseClone();
	}

	public sealed class VistaDBParameterCollection : DbParameterCollection
	{
		readonly List<VistaDBParameter> items = new();

		internal VistaDBParameter Find(string name)
		{
			string bare = name.TrimStart('@', ':', '$');
			return items.FirstOrDefault(p => string.Equals(p.ParameterName.TrimStart('@', ':', '$'), bare, StringComparison.OrdinalIgnoreCase));
		}

		public override int Count => items.Count;
		public override object SyncRoot => items;
		public override bool IsFixedSize => false;
		public override bool IsReadOnly => false;
		public override bool IsSynchronized => false;
		public override int Add(object value) { items.Add((VistaDBParameter)value); return items.Count - 1; }
		public override void AddRange(Array values) { foreach (var v in values) Add(v); }
		public override void Clear() => items.Clear();
		public override bool Contains(object value) => items.Contains(value as VistaDBParameter);
		public override bool Contains(string value) => IndexOf(value) >= 0;
		public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
		public override IEnumerator GetEnumerator() => items.GetEnumerator();
		public override int IndexOf(object value) => items.IndexOf(value as VistaDBParameter);
		public override int IndexOf(string parameterName) => items.IndexOf(Find(parameterName));
		public override void Insert(int index, object value) => items.Insert(index, (VistaDBParameter)value);
		public override void Remove(object value) => items.Remove(value as VistaDBParameter);
		public override void RemoveAt(int index) => items.RemoveAt(index);
		public override void RemoveAt(string parameterName) => items.Remove(Find(parameterName));
		protected override DbParameter GetParameter(int index) => items[index];
		protected override DbParameter GetParameter(string parameterName) => Find(parameterName) ?? throw new IndexOutOfRangeException(parameterName);
		protected override void SetParameter(int index, DbParameter value) => items[index] = (VistaDBParameter)value;
		protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = (VistaDBParameter)value;
	}

	public sealed class VistaDBCommand : DbCommand, ICloneable
	{
		VistaDBConnection connection;
		VistaDBTransaction transaction;
		readonly VistaDBParameterCollection parameters = new();

		public VistaDBCommand()
		{
		}

		public VistaDBCommand(string commandText, VistaDBConnection connection)
		{
			CommandText = commandText;
			this.connection = connection;
		}

		public override string CommandText { get; set; } = "";
		public override int CommandTimeout { get; set; } = 30;
		/// <summary>
		/// CommandType is stored but never read, so a StoredProcedure command still runs its text
		/// as SQL, whereas VistaDB's provider runs the named procedure for that type.
		/// </summary>
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.Both;
		protected override DbConnection DbConnection { get => connection; set => connection = (VistaDBConnection)value; }
		protected override DbParameterCollection DbParameterCollection => parameters;
		protected override DbTransaction DbTransaction { get => transaction; set => transaction = (VistaDBTransaction)value; }

		Session Session => (connection ?? throw new InvalidOperationException("The command has no connection.")).Session;

		public override void Cancel()
		{
		}

		public override void Prepare()
		{
		}

		protected override DbParameter CreateDbParameter() => new VistaDBParameter();

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			try
			{
				return new VistaDBDataReader(connection, Session, Sql.Split(CommandText ?? ""), parameters, CommandTimeout, behavior);
			}
			catch (SqliteException e)
			{
				throw VistaDBException.Wrap(e);
			}
		}

		public override int ExecuteNonQuery()
		{
			try
			{
				return Session.ExecuteNonQuery(CommandText ?? "", parameters, CommandTimeout);
			}
			catch (SqliteException e)
			{
				throw VistaDBException.Wrap(e);
			}
		}

		public override object ExecuteScalar()
		{
			using var reader = ExecuteReader();
			return reader.Read() ? reader.GetValue(0) : null;
		}

		public object Clone()
		{
			var clone = new VistaDBCommand(CommandText, connection)
			{
				CommandTimeout = CommandTimeout,
				CommandType = CommandType,
				UpdatedRowSource = UpdatedRowSource,
				transaction = transaction,
			};
			foreach (VistaDBParameter p in parameters) clone.parameters.Add(p.Clone());
			return clone;
		}
	}

	/// <summary>Reads the result sets of a batch, each value as its column was declared.</summary>
	public sealed class VistaDBDataReader : DbDataReader
	{
		readonly VistaDBConnection connection;
		readonly Session session;
		readonly Queue<List<Tok>> statements;
		readonly VistaDBParameterCollection parameters;
		readonly int timeout;
		readonly CommandBehavior behavior;
		SqliteDataReader reader;
		Type[] types;
		int affected = -1;
		bool closed;

		internal VistaDBDataReader(VistaDBConnection connection, Session session, List<List<Tok>> statements, VistaDBParameterCollection parameters, int timeout, CommandBehavior behavior)
		{
			this.connection = connection;
			this.session = session;
			this.statements = new Queue<List<Tok>>(statements);
			this.parameters = parameters;
			this.timeout = timeout;
			this.behavior = behavior;
			Advance();
		}

		bool Advance()
		{
			reader?.Dispose();
			reader = null;
			while (statements.Count > 0)
			{
				int n = session.Statement(statements.Dequeue(), parameters, timeout, behavior, out var next);
				if (next == null)
				{
					if (n >= 0) affected = Math.Max(affected, 0) + n;
					continue;
				}
				if (next.RecordsAffected >= 0) affected = Math.Max(affected, 0) + next.RecordsAffected;
				if (next.FieldCount > 0)
				{
					reader = next;
					// SQLite names no type for an expression of an empty result ("BLOB"); VistaDB types a literal such as
					// 'Test unit' AS [Type] as text, so an empty result merges with a filled one.
					types = Enumerable.Range(0, next.FieldCount).Select(i => !next.HasRows && next.GetDataTypeName(i) == "BLOB" ? typeof(string) : Sql.Map(next.GetDataTypeName(i)) ?? next.GetFieldType(i)).ToArray();
					return true;
				}
				next.Dispose();
			}
			return false;
		}

		public override bool NextResult()
		{
			try
			{
				return Advance();
			}
			catch (SqliteException e)
			{
				throw VistaDBException.Wrap(e);
			}
		}

		public override bool Read()
		{
			try
			{
				return reader != null && reader.Read();
			}
			catch (SqliteException e)
			{
				throw VistaDBException.Wrap(e);
			}
		}

		public override int FieldCount => reader?.FieldCount ?? 0;
		public override bool HasRows => reader?.HasRows ?? false;
		public override bool IsClosed => closed;
		public override int RecordsAffected => affected;
		public override int Depth => 0;
		public override object this[int ordinal] => GetValue(ordinal);
		public override object this[string name] => GetValue(GetOrdinal(name));
		public override string GetName(int ordinal) => reader.GetName(ordinal);
		public override int GetOrdinal(string name) => reader.GetOrdinal(name);
		public override string GetDataTypeName(int ordinal) => reader.GetDataTypeName(ordinal);
		public override Type GetFieldType(int ordinal) => types[ordinal];
		public override object GetValue(int ordinal) => Sql.Read(reader.GetValue(ordinal), types[ordinal]);
		public override bool IsDBNull(int ordinal) => reader.IsDBNull(ordinal);
		public override bool GetBoolean(int ordinal) => (bool)Sql.Read(GetValue(ordinal), typeof(bool));
		public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));
		public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));
		public override DateTime GetDateTime(int ordinal) => (DateTime)Sql.Read(GetValue(ordinal), typeof(DateTime));
		public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));
		public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));
		public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));
		public override Guid GetGuid(int ordinal) => (Guid)Sql.Read(GetValue(ordinal), typeof(Guid));
		public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));
		public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));
		public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));
		public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal));
		public override IEnumerator GetEnumerator() => new DbEnumerator(this);

		public override int GetValues(object[] values)
		{
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++) values[i] = GetValue(i);
			return n;
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			var data = (byte[])Sql.Read(GetValue(ordinal), typeof(byte[]));
			if (buffer == null) return data.Length;
			int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			Array.Copy(data, dataOffset, buffer, bufferOffset, n);
			return n;
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			string data = GetString(ordinal);
			if (buffer == null) return data.Length;
			int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			data.CopyTo((int)dataOffset, buffer, bufferOffset, n);
			return n;
		}

		/// <summary>
		/// The provider's schema, with the declared types, the identity columns marked as
		/// auto-increment and the columns of a key added later marked as key.
		/// </summary>
		public override DataTable GetSchemaTable()
		{
			var table = reader?.GetSchemaTable();
			if (table == null) return null;
			foreach (DataRow row in table.Rows)
			{
				row["DataType"] = types[(int)row["ColumnOrdinal"]];
				row["BaseSchemaName"] = DBNull.Value;
				row["BaseCatalogName"] = DBNull.Value;
			}
			foreach (var group in table.Rows.Cast<DataRow>().Where(r => r["BaseTableName"] is string).GroupBy(r => (string)r["BaseTableName"]))
			{
				if (Convert.ToInt32(session.Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='__vdb_identity'")) == 0) break;
				var identity = session.Scalar("SELECT [col] FROM [__vdb_identity] WHERE [tbl]=@t", ("@t", group.Key)) as string;
				var keys = group.Any(r => r["IsKey"] is true) ? new List<string>()
					: session.Rows("SELECT c.name FROM [__vdb_objects] o, pragma_index_info(o.name) c WHERE o.typeid=2 AND o.script='PK' AND o.tbl=@t", ("@t", group.Key)).Select(r => (string)r[0]).ToList();
				foreach (var row in group)
				{
					string column = row["BaseColumnName"] as string;
					// The identity column is left nullable in the file (the trigger fills it) but never holds NULL.
					if (string.Equals(column, identity, StringComparison.OrdinalIgnoreCase)) { row["IsAutoIncrement"] = true; row["AllowDBNull"] = false; }
					if (keys.Contains(column, StringComparer.OrdinalIgnoreCase))
					{
						row["IsKey"] = true;
						row["IsUnique"] = keys.Count == 1;
						row["AllowDBNull"] = false;
					}
				}
			}
			return table;
		}

		public override void Close()
		{
			if (closed) return;
			closed = true;
			reader?.Dispose();
			reader = null;
			if ((behavior & CommandBehavior.CloseConnection) != 0) connection?.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Close();
			base.Dispose(disposing);
		}
	}

	public sealed class VistaDBDataAdapter : DbDataAdapter
	{
		public VistaDBDataAdapter()
		{
		}

		public VistaDBDataAdapter(VistaDBCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}

		/// <summary>
		/// Only RowUpdating exists, and only internally, for the command builder; the real adapter
		/// exposes RowUpdating and RowUpdated as public events, which callers cannot subscribe to
		/// here.
		/// </summary>
		internal event EventHandler<RowUpdatingEventArgs> RowUpdating;

		protected override void OnRowUpdating(RowUpdatingEventArgs value) => RowUpdating?.Invoke(this, value);
	}

	public sealed class VistaDBCommandBuilder : DbCommandBuilder
	{
		public VistaDBCommandBuilder(VistaDBDataAdapter adapter)
		{
			QuotePrefix = "[";
			QuoteSuffix = "]";
			DataAdapter = adapter;
		}

		/// <summary>
		/// An empty body, so generated insert, update and delete parameters keep the default DbType
		/// String, whereas VistaDB's builder sets each parameter's type from the schema row.
		/// </summary>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
		{
		}

		protected override string GetParameterName(int parameterOrdinal) => "@p" + parameterOrdinal;

		protected override string GetParameterName(string parameterName) => "@" + parameterName;

		protected override string GetParameterPlaceholder(int parameterOrdinal) => "@p" + parameterOrdinal;

		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			if (adapter == DataAdapter) ((VistaDBDataAdapter)adapter).RowUpdating -= Handler;
			else ((VistaDBDataAdapter)adapter).RowUpdating += Handler;
		}

		void Handler(object sender, RowUpdatingEventArgs e) => RowUpdatingHandler(e);
	}
}
