// Stand-in for the VistaDB engine: one open SQLite file, the statements run on it, and the
// engine's own bookkeeping (identities, named constraints, registered CLR procedures) kept in
// two tables of the file itself.
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using VistaDB.Diagnostic;
using VistaDB.Provider;
using static VistaDB.Sql;

namespace VistaDB
{
	internal sealed class Session : IDisposable
	{
		internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

		static Session()
		{
			SQLitePCL.Batteries_V2.Init();
		}

		internal readonly SqliteConnection Connection;
		internal SqliteTransaction Transaction;
		internal string LastInsertTable;
		bool hasMeta;

		Session(SqliteConnection connection)
		{
			Connection = connection;
		}

		internal static Session Open(string dataSource, bool readOnly, bool pooling)
		{
			var builder = new SqliteConnectionStringBuilder
			{
				DataSource = dataSource,
				Mode = readOnly ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWrite,
				Pooling = pooling,
				ForeignKeys = true,
			};
			var connection = new SqliteConnection(builder.ToString());
			try
			{
				connection.Open();
				var session = new Session(connection);
				session.Prepare(readOnly);
				return session;
			}
			catch (Exception e)
			{
				connection.Dispose();
				throw VistaDBException.Wrap(e);
			}
		}

		void Prepare(bool readOnly)
		{
			// NEWID here gives the Guid as text in the "D" format, where VistaDB's NEWID yields a
			// uniqueidentifier value; values read through Rows become a Guid again only from a
			// column declared UNIQUEIDENTIFIER, since Map finds no declared type for a bare
			// expression and Read then leaves the text as it is.
			Connection.CreateFunction("NEWID", () => Guid.NewGuid().ToString("D"));
			// GETDATE and GETUTCDATE likewise give text in DateFormat instead of a datetime value,
			// so SELECT GETDATE() reads back as a string, and Rows parses it into a DateTime only
			// from a column declared with one of the date types that Map knows.
			Connection.CreateFunction("GETDATE", () => DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));
			Connection.CreateFunction("GETUTCDATE", () => DateTime.UtcNow.ToString(DateFormat, CultureInfo.InvariantCulture));
			Connection.CreateFunction("LEN", (string s) => s?.TrimEnd(' ').Length, true);
			// A file opened read-only without the two bookkeeping tables keeps hasMeta false: it
			// then shows no identities, named constraints or CLR procedures in the catalog, and
			// @@IDENTITY falls back to last_insert_rowid(), unlike a VistaDB database, whose
			// schema is kept in the file itself.
			hasMeta = Convert.ToInt32(Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='__vdb_objects'")) > 0;
			if (!hasMeta && !readOnly)
			{
				Exec("CREATE TABLE IF NOT EXISTS [__vdb_objects] ([typeid] INT, [name] TEXT COLLATE NOCASE, [tbl] TEXT COLLATE NOCASE, [options] INT, [script] TEXT)");
				Exec("CREATE TABLE IF NOT EXISTS [__vdb_identity] ([tbl] TEXT COLLATE NOCASE PRIMARY KEY, [col] TEXT, [next] INTEGER)");
				hasMeta = true;
			}
			if (hasMeta) RegisterProcedures();
		}

		static Assembly loadByName(string fullName)
		{
			if (string.IsNullOrEmpty(fullName)) return null;
			try { return Assembly.Load(fullName); }
			catch (IOException) { return null; }
			catch (BadImageFormatException) { return null; }
		}

		/// <summary>CLR procedures registered in the database become SQLite functions on every connection.</summary>
		internal void RegisterProcedures()
		{
			foreach (var row in Rows("SELECT p.[name], p.[script], a.[script], a.[tbl] FROM [__vdb_objects] p LEFT JOIN [__vdb_objects] a ON a.[typeid]=12 AND a.[name]=p.[tbl] WHERE p.[typeid]=11"))
			{
				string hosted = (string)row[1], fullName = row[2] as string, path = row[3] as string;
				int dot = hosted.LastIndexOf('.');
				// The process's own copy of the assembly (loaded, or found by name beside the program) comes before the
				// file the database names, which another program (of another runtime) may have registered.
				var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == fullName)
					?? loadByName(fullName)
					?? (path != null && File.Exists(path) ? Assembly.LoadFrom(path) : null);
				var method = assembly?.GetType(hosted.Substring(0, dot))?.GetMethod(hosted.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
				if (method == null) continue;
				var types = method.GetParameters().Select(p => p.ParameterType).ToArray();
				Connection.CreateFunction((string)row[0], (object[] args) => method.Invoke(null,
					args.Select((a, i) => a is null or DBNull ? null : Convert.ChangeType(a, types[i], CultureInfo.InvariantCulture)).ToArray()));
			}
		}

		#region Running statements

		internal int ExecuteNonQuery(string text, VistaDBParameterCollection parameters, int timeout)
		{
			int total = 0;
			foreach (var statement in Split(text))
			{
				int n = Statement(statement, parameters, timeout, null, out _);
				if (n > 0) total += n;
			}
			return total;
		}

		internal int Statement(List<Tok> s, VistaDBParameterCollection parameters, int timeout, CommandBehavior? behavior, out SqliteDataReader reader)
		{
			reader = null;
			int n1 = Next(s, 0);
			Tok second = At(s, n1);
			if (Is(s[0], "SET"))
			{
				// SET @variable = expression hands the value to the output parameter of that name;
				// other SET options (IDENTITY_INSERT, NOCOUNT) need nothing here.
				if (second?.Kind == K.Var)
				{
					int eq = s.FindIndex(t => IsSym(t, "="));
					object value = Command("SELECT " + Translate(s.GetRange(eq + 1, s.Count - eq - 1), this), parameters, timeout).ExecuteScalar();
					var target = parameters?.Find(second.Text);
					if (target != null) target.Value = Sql.Read(value, target.ClrType) ?? DBNull.Value;
				}
				return 0;
			}
			if (Is(s[0], "CREATE") && Is(second, "TABLE")) return Atomic(() => CreateTable(s));
			if (Is(s[0], "ALTER") && Is(second, "TABLE")) return Atomic(() => AlterTable(s));
			if (Is(s[0], "DROP") && Is(second, "INDEX"))
			{
				int on = s.FindIndex(t => Is(t, "ON"));
				if (on > 0) s = s.GetRange(0, on);
			}
			if (Is(s[0], "DROP") && Is(second, "TABLE"))
			{
				string table = Unquote(s.Last(t => t.Kind is K.Name or K.Word).Text);
				int n = Exec(Translate(s, this));
				Exec("DELETE FROM [__vdb_identity] WHERE [tbl]=@t", ("@t", table));
				Exec("DELETE FROM [__vdb_objects] WHERE [tbl]=@t AND [typeid] IN (2,3,4,7)", ("@t", table));
				return n;
			}
			if (Is(s[0], "INSERT"))
			{
				int into = Is(second, "INTO") ? Next(s, n1) : n1;
				LastInsertTable = TableName(s, into);
			}
			var command = Command(Translate(s, this), parameters, timeout);
			if (behavior != null)
			{
				reader = command.ExecuteReader(behavior.Value & ~CommandBehavior.CloseConnection);
				return -1;
			}
			using (command) return command.ExecuteNonQuery();
		}

		SqliteCommand Command(string sql, VistaDBParameterCollection parameters, int timeout)
		{
			var command = Connection.CreateCommand();
			command.CommandText = sql;
			command.Transaction = Transaction;
			if (timeout > 0) command.CommandTimeout = timeout;
			if (parameters != null)
				foreach (var name in Lex(sql).Where(t => t.Kind == K.Var && !t.Text.StartsWith("@@", StringComparison.Ordinal)).Select(t => t.Text).Distinct(StringComparer.OrdinalIgnoreCase))
				{
					var p = parameters.Find(name);
					if (p != null && p.Direction != ParameterDirection.Output) command.Parameters.AddWithValue(name, Write(p.Value));
				}
			return command;
		}

		/// <summary>A table name at index i: [dbo].[x], dbo.x or x.</summary>
		static string TableName(List<Tok> s, int i)
		{
			string name = At(s, i)?.Text;
			while (IsSym(At(s, i + 1), ".")) { i = Next(s, i + 1); name = At(s, i)?.Text; }
			return name == null ? null : Unquote(name);
		}

		internal int Exec(string sql, params (string, object)[] values)
		{
			using var command = Connection.CreateCommand();
			command.CommandText = sql;
			command.Transaction = Transaction;
			foreach (var (name, value) in values) command.Parameters.AddWithValue(name, Write(value));
			return command.ExecuteNonQuery();
		}

		internal object Scalar(string sql, params (string, object)[] values)
		{
			using var command = Connection.CreateCommand();
			command.CommandText = sql;
			command.Transaction = Transaction;
			foreach (var (name, value) in values) command.Parameters.AddWithValue(name, Write(value));
			return command.ExecuteScalar();
		}

		/// <summary>Rows with each value read as its column was declared.</summary>
		internal List<object[]> Rows(string sql, params (string, object)[] values)
		{
			using var command = Connection.CreateCommand();
			command.CommandText = sql;
			command.Transaction = Transaction;
			foreach (var (name, value) in values) command.Parameters.AddWithValue(name, Write(value));
			using var reader = command.ExecuteReader();
			var rows = new List<object[]>();
			while (reader.Read())
			{
				var row = new object[reader.FieldCount];
				for (int i = 0; i < row.Length; i++) row[i] = Sql.Read(reader.GetValue(i), Map(reader.GetDataTypeName(i)));
				rows.Add(row);
			}
			return rows;
		}

		#endregion

		#region DDL

		/// <summary>A DDL statement takes several steps here; they stand or fall together.</summary>
		int Atomic(Func<int> action)
		{
			Exec("SAVEPOINT [__vdb_ddl]");
			try
			{
				int n = action();
				Exec("RELEASE [__vdb_ddl]");
				return n;
			}
			catch
			{
				Exec("ROLLBACK TO [__vdb_ddl]");
				Exec("RELEASE [__vdb_ddl]");
				throw;
			}
		}

		static bool IsConstraint(List<Tok> item) => Is(item[0], "CONSTRAINT") || Is(item[0], "PRIMARY") || Is(item[0], "UNIQUE") || Is(item[0], "FOREIGN") || Is(item[0], "CHECK");

		int CreateTable(List<Tok> s)
		{
			int paren = s.FindIndex(t => IsSym(t, "("));
			bool ifNotExists = s.Take(paren).Any(t => Is(t, "EXISTS"));
			int before = paren - 1;
			while (before > 0 && s[before].Kind == K.Space) before--;
			string table = Unquote(s[before].Text);
			if (ifNotExists && Convert.ToInt32(Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name=@t COLLATE NOCASE", ("@t", table))) > 0) return 0;
			int close = Close(s, paren);
			var items = new List<string>();
			var identities = new List<(string Column, long Seed)>();
			var named = new List<List<Tok>>();
			foreach (var item in SplitTop(s.GetRange(paren + 1, close - paren - 1)))
			{
				if (IsConstraint(item))
				{
					// Named key constraints become named unique indexes, so the catalog lists
					// them under their names; the others stay in the table.
					if (Is(item[0], "CONSTRAINT") && (Is(At(item, Next(item, Next(item, 0))), "PRIMARY") || Is(At(item, Next(item, Next(item, 0))), "UNIQUE"))) named.Add(item);
					else items.Add(Join(item));
				}
				else
				{
					items.Add(ColumnDef(item, out string column, out long? seed));
					if (seed != null) identities.Add((column, seed.Value));
				}
			}
			Exec(Translate(Lex("CREATE TABLE " + Quote(table) + " (" + string.Join(", ", items) + ")"), this));
			foreach (var item in SplitTop(s.GetRange(paren + 1, close - paren - 1)).Where(i => Is(i[0], "CONSTRAINT") && Is(At(i, Next(i, Next(i, 0))), "FOREIGN")))
				AddObject(7, Unquote(item[Next(item, 0)].Text), table, 0, null);
			foreach (var item in named) AddConstraint(table, item);
			foreach (var (column, seed) in identities) AddIdentity(table, column, seed);
			return 0;
		}

		int AlterTable(List<Tok> s)
		{
			int i = Next(s, Next(s, 0));
			string table = TableName(s, i);
			while (IsSym(At(s, i + 1), ".")) i = Next(s, i + 1);
			i = Next(s, i);
			if (Is(At(s, i), "WITH")) i = Next(s, Next(s, i));
			var action = At(s, i);
			var rest = s.Skip(Next(s, i)).ToList();
			if (rest.Count == 0) return 0;
			if (Is(action, "ADD"))
			{
				if (Is(rest[0], "COLUMN")) rest = Trim(rest.Skip(1).ToList());
				foreach (var item in SplitTop(rest))
					if (IsConstraint(item)) AddConstraint(table, item);
					else AddColumn(table, item);
			}
			else if (Is(action, "DROP"))
			{
				if (Is(rest[0], "CONSTRAINT")) DropConstraint(table, Unquote(rest[Next(rest, 0)].Text));
				else
					foreach (var item in SplitTop(Is(rest[0], "COLUMN") ? rest.Skip(1).ToList() : rest))
					{
						string column = Unquote(item[0].Text);
						if (Exec("DELETE FROM [__vdb_identity] WHERE [tbl]=@t AND [col]=@c", ("@t", table), ("@c", column)) > 0)
							Exec("DROP TRIGGER IF EXISTS " + Quote("__vdb_identity_" + table));
						// As in VistaDB the column's foreign keys go with it; SQLite refuses the drop while they stand.
						if (Convert.ToInt32(Scalar("SELECT COUNT(*) FROM pragma_foreign_key_list(@t) WHERE [from]=@c COLLATE NOCASE", ("@t", table), ("@c", column))) > 0)
							EditTable(table, items => items.RemoveAll(it =>
							{
								var t = Lex(it);
								int key = t.FindIndex(x => Is(x, "FOREIGN")), open = key < 0 ? -1 : t.FindIndex(key, x => IsSym(x, "("));
								if (open < 0 || !t.GetRange(open, Close(t, open) - open).Any(x => string.Equals(Unquote(x.Text), column, StringComparison.OrdinalIgnoreCase))) return false;
								if (Is(t[0], "CONSTRAINT")) Exec("DELETE FROM [__vdb_objects] WHERE [name]=@n AND [tbl]=@t AND [typeid]=7", ("@n", Unquote(t[Next(t, 0)].Text)), ("@t", table));
								return true;
							}));
						Exec("ALTER TABLE " + Quote(table) + " DROP COLUMN " + Quote(column));
					}
			}
			else if (Is(action, "ALTER"))
				AlterColumn(table, Is(rest[0], "COLUMN") ? Trim(rest.Skip(1).ToList()) : rest);
			else if (Is(action, "RENAME"))
				RenameTable(table, Unquote(rest[Is(rest[0], "TO") ? Next(rest, 0) : 0].Text));
			// CHECK/NOCHECK CONSTRAINT switch checking on or off: nothing to do here.
			return 0;
		}

		/// <summary>ALTER TABLE x RENAME TO y: the identity and the catalog entries move with the table.</summary>
		void RenameTable(string table, string newName)
		{
			var identity = Rows("SELECT [col], [next] FROM [__vdb_identity] WHERE [tbl]=@t", ("@t", table)).FirstOrDefault();
			Exec("DROP TRIGGER IF EXISTS " + Quote("__vdb_identity_" + table));
			Exec("ALTER TABLE " + Quote(table) + " RENAME TO " + Quote(newName));
			Exec("DELETE FROM [__vdb_identity] WHERE [tbl]=@t", ("@t", table));
			Exec("UPDATE [__vdb_objects] SET [tbl]=@n WHERE [tbl]=@t", ("@n", newName), ("@t", table));
			if (identity != null) AddIdentity(newName, Convert.ToString(identity[0]), Convert.ToInt64(identity[1]));
		}

		void AddColumn(string table, List<Tok> item)
		{
			string def = ColumnDef(item, out string column, out long? seed);
			// SQLite adds no NOT NULL column without a default; the rows there are get NULL.
			if (!Regex.IsMatch(def, @"\bDEFAULT\b", RegexOptions.IgnoreCase)) def = Regex.Replace(def, @"\bNOT\s+NULL\b", "", RegexOptions.IgnoreCase);
			Exec(Translate(Lex("ALTER TABLE " + Quote(table) + " ADD COLUMN " + def), this));
			if (seed != null) AddIdentity(table, column, seed.Value);
		}

		void AlterColumn(string table, List<Tok> item)
		{
			string def = ColumnDef(item, out string column, out long? seed);
			if (seed == null && Scalar("SELECT [col] FROM [__vdb_identity] WHERE [tbl]=@t AND [col]=@c", ("@t", table), ("@c", column)) != null)
				def = Regex.Replace(def, @"\bNOT\s+NULL\b", "", RegexOptions.IgnoreCase);
			def = Translate(Lex(def), this);
			EditTable(table, items =>
			{
				int at = items.FindIndex(it => string.Equals(Unquote(Lex(it)[0].Text), column, StringComparison.OrdinalIgnoreCase));
				if (at < 0) throw new VistaDBException($"Column '{column}' not found in table '{table}'.");
				items[at] = def;
			});
			if (seed != null) AddIdentity(table, column, seed.Value);
		}

		void AddConstraint(string table, List<Tok> item)
		{
			string name = null;
			int i = 0;
			if (Is(item[0], "CONSTRAINT")) { name = Unquote(item[Next(item, 0)].Text); i = Next(item, Next(item, 0)); }
			var kind = item[i];
			if (Is(kind, "PRIMARY") || Is(kind, "UNIQUE"))
			{
				// A key added later is a unique index under the constraint's name.
				int open = item.FindIndex(i, t => IsSym(t, "("));
				string columns = Join(item.GetRange(open, Close(item, open) - open + 1));
				name ??= (Is(kind, "PRIMARY") ? "PK_" : "UQ_") + table;
				Exec("CREATE UNIQUE INDEX " + Quote(name) + " ON " + Quote(table) + " " + columns);
				AddObject(2, name, table, 16, Is(kind, "PRIMARY") ? "PK" : "UQ");
				return;
			}
			// Foreign keys and checks go into the table's definition.
			string text = Translate(item, this);
			EditTable(table, items => items.Add(text));
			if (name != null) AddObject(Is(kind, "FOREIGN") ? 7 : 3, name, table, 0, null);
		}

		internal void DropConstraint(string table, string name)
		{
			var typeId = Scalar("SELECT [typeid] FROM [__vdb_objects] WHERE [name]=@n AND [tbl]=@t AND [typeid] IN (2,3,4,7)", ("@n", name), ("@t", table));
			switch (typeId == null ? 0 : Convert.ToInt32(typeId))
			{
				case 2:
					Exec("DROP INDEX " + Quote(name));
					break;
				case 3:
				case 7:
					EditTable(table, items => items.RemoveAll(it => { var t = Lex(it); return Is(t[0], "CONSTRAINT") && string.Equals(Unquote(t[Next(t, 0)].Text), name, StringComparison.OrdinalIgnoreCase); }));
					break;
				case 4:
					foreach (var suffix in new[] { "i", "u", "d" }) Exec("DROP TRIGGER IF EXISTS " + Quote("__vdb_ck_" + name + "_" + suffix));
					break;
				default:
					throw new VistaDBException($"Constraint '{name}' not found on table '{table}'.");
			}
			Exec("DELETE FROM [__vdb_objects] WHERE [name]=@n AND [tbl]=@t AND [typeid] IN (2,3,4,7)", ("@n", name), ("@t", table));
		}

		/// <summary>
		/// A DDA check constraint: triggers before the chosen events refuse the change unless the
		/// expression holds.
		/// </summary>
		internal void CreateCheck(string table, string name, string expression, bool insert, bool update, bool delete)
		{
			string condition = Translate(Lex(expression), this);
			foreach (var (on, kind, suffix) in new[] { (insert, "INSERT", "i"), (update, "UPDATE", "u"), (delete, "DELETE", "d") })
				if (on)
					Exec("CREATE TRIGGER " + Quote("__vdb_ck_" + name + "_" + suffix) + " BEFORE " + kind + " ON " + Quote(table) + " WHEN NOT (" + condition + ") BEGIN SELECT RAISE(ABORT, 'Constraint " + name + " refuses the change.'); END");
			AddObject(4, name, table, (insert ? 1 : 0) | (update ? 2 : 0) | (delete ? 4 : 0), expression);
		}

		internal void AddObject(int typeId, string name, string table, int options, string script)
		{
			Exec("INSERT INTO [__vdb_objects] ([typeid],[name],[tbl],[options],[script]) VALUES (@y,@n,@t,@o,@s)",
				("@y", typeId), ("@n", name), ("@t", table), ("@o", options), ("@s", (object)script ?? DBNull.Value));
		}

		/// <summary>
		/// An identity column: the next value is kept in __vdb_identity and set by a trigger after
		/// each insert that leaves the column empty; explicit values move the next value past them.
		/// </summary>
		void AddIdentity(string table, string column, long seed)
		{
			long next = Math.Max(seed, Convert.ToInt64(Scalar("SELECT COALESCE(MAX(" + Quote(column) + "),0)+1 FROM " + Quote(table))));
			Exec("INSERT OR REPLACE INTO [__vdb_identity] ([tbl],[col],[next]) VALUES (@t,@c,@n)", ("@t", table), ("@c", column), ("@n", next));
			string trigger = Quote("__vdb_identity_" + table), t = Quote(table), c = Quote(column), key = "'" + table.Replace("'", "''") + "'";
			Exec("DROP TRIGGER IF EXISTS " + trigger);
			Exec("CREATE TRIGGER " + trigger + " AFTER INSERT ON " + t + " BEGIN " +
				"UPDATE " + t + " SET " + c + "=(SELECT [next] FROM [__vdb_identity] WHERE [tbl]=" + key + ") WHERE rowid=NEW.rowid AND NEW." + c + " IS NULL; " +
				"UPDATE [__vdb_identity] SET [next]=CASE WHEN NEW." + c + " IS NULL THEN [next]+1 ELSE MAX([next],NEW." + c + "+1) END WHERE [tbl]=" + key + "; END");
		}

		/// <summary>
		/// Changes a table's definition in place (SQLite has no ALTER COLUMN or ADD CONSTRAINT):
		/// the stored CREATE TABLE text is rewritten, which leaves the rows as they are.
		/// </summary>
		void EditTable(string table, Action<List<string>> edit)
		{
			var row = Rows("SELECT [name], [sql] FROM sqlite_master WHERE type='table' AND name=@t COLLATE NOCASE", ("@t", table)).FirstOrDefault()
				?? throw new VistaDBException($"Table '{table}' not found.");
			string sql = (string)row[1];
			var t = Lex(sql);
			int open = t.FindIndex(x => IsSym(x, "(")), close = Close(t, open);
			var items = SplitTop(t.GetRange(open + 1, close - open - 1)).Select(Join).ToList();
			edit(items);
			string changed = string.Concat(t.Take(open + 1).Select(x => x.Text)) + string.Join(", ", items) + string.Concat(t.Skip(close).Select(x => x.Text));
			long version = Convert.ToInt64(Scalar("PRAGMA schema_version"));
			Exec("PRAGMA writable_schema=ON");
			try
			{
				Exec("UPDATE sqlite_master SET sql=@s WHERE type='table' AND name=@n", ("@s", changed), ("@n", (string)row[0]));
				Exec("PRAGMA schema_version=" + (version + 1).ToString(CultureInfo.InvariantCulture));
			}
			finally
			{
				Exec("PRAGMA writable_schema=OFF");
			}
		}

		#endregion

		#region Catalog

		/// <summary>
		/// VistaDB's [database schema] table: typeId 1 tables, 2 indexes (options 16 for key
		/// constraints, 4 unique, 0 plain; scriptValue their columns), 6 identities (name the
		/// column, foreignReference the table), 7 foreign keys, 11 CLR procedures, 12 assemblies.
		/// </summary>
		internal string CatalogSql()
		{
			const string tables = "SELECT t.rowid AS objectId, 1 AS typeId, t.name AS name, 0 AS foreignReference, 0 AS options, t.sql AS scriptValue FROM sqlite_master t WHERE t.type='table' AND t.name NOT LIKE 'sqlite!_%' ESCAPE '!' AND t.name NOT LIKE '!_!_vdb!_%' ESCAPE '!'";
			string indexes = " UNION ALL SELECT i.rowid, 2, i.name, t.rowid, " + (hasMeta ? "COALESCE((SELECT o.options FROM __vdb_objects o WHERE o.typeid=2 AND o.name=i.name), " : "(") +
				"CASE WHEN l.origin<>'c' THEN 16 WHEN l.\"unique\" THEN 4 ELSE 0 END), (SELECT group_concat(c.name, ';') FROM pragma_index_info(i.name) c) " +
				"FROM sqlite_master i JOIN sqlite_master t ON t.type='table' AND t.name=i.tbl_name JOIN pragma_index_list(i.tbl_name) l ON l.name=i.name WHERE i.type='index' AND i.tbl_name NOT LIKE '!_!_vdb!_%' ESCAPE '!'";
			if (!hasMeta) return tables + indexes;
			return tables + indexes +
				" UNION ALL SELECT 1000000+x.rowid, 6, x.col, t.rowid, 0, x.next FROM __vdb_identity x JOIN sqlite_master t ON t.type='table' AND t.name=x.tbl COLLATE NOCASE" +
				" UNION ALL SELECT 2000000+o.rowid, o.typeid, o.name, COALESCE(t.rowid, 0), o.options, o.script FROM __vdb_objects o LEFT JOIN sqlite_master t ON t.type='table' AND t.name=o.tbl COLLATE NOCASE WHERE o.typeid<>2";
		}

		/// <summary>@@IDENTITY: the identity value of the row the last INSERT on this connection added.</summary>
		internal string IdentitySql()
		{
			if (hasMeta && LastInsertTable != null && Scalar("SELECT [col] FROM [__vdb_identity] WHERE [tbl]=@t", ("@t", LastInsertTable)) is string column)
				return "(SELECT " + Quote(column) + " FROM " + Quote(LastInsertTable) + " WHERE rowid=last_insert_rowid())";
			return "last_insert_rowid()";
		}

		#endregion

		public void Dispose()
		{
			Transaction = null;
			Connection.Dispose();
		}
	}
}
