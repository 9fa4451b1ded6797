// Stand-in for the VistaDB engine: carries the T-SQL the callers send over to SQLite.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace VistaDB
{
	internal enum K { Space, Word, Name, Str, Num, Var, Sym }

	internal sealed class Tok
	{
		public K Kind;
		public string Text;
		public Tok(K kind, string text) { Kind = kind; Text = text; }
		public override string ToString() => Text;
	}

	internal static class Sql
	{
		internal static List<Tok> Lex(string s)
		{
			var list = new List<Tok>();
			int i = 0;
			while (i < s.Length)
			{
				char c = s[i];
				char n = i + 1 < s.Length ? s[i + 1] : '\0';
				int st = i;
				K kind;
				if (char.IsWhiteSpace(c)) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; kind = K.Space; }
				else if (c == '-' && n == '-') { while (i < s.Length && s[i] != '\n') i++; list.Add(new Tok(K.Space, " ")); continue; }
				else if (c == '/' && n == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? s.Length : e + 2; list.Add(new Tok(K.Space, " ")); continue; }
				else if (c == '[' || c == '"') { int e = s.IndexOf(c == '[' ? ']' : '"', i + 1); i = e < 0 ? s.Length : e + 1; kind = K.Name; }
				else if (c == '\'' || ((c == 'N' || c == 'n') && n == '\'' && (list.Count == 0 || list[list.Count - 1].Kind != K.Word)))
				{
					if (c != '\'') { i++; st = i; }
					i++;
					while (i < s.Length) { if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') i += 2; else { i++; break; } } else i++; }
					kind = K.Str;
				}
				else if (c == '@') { i++; if (i < s.Length && s[i] == '@') i++; while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++; kind = K.Var; }
				else if (char.IsLetter(c) || c == '_' || c == '#') { while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '#')) i++; kind = K.Word; }
				else if (char.IsDigit(c)) { while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++; kind = K.Num; }
				else { i += (c == '<' && (n == '>' || n == '=')) || (c == '>' && n == '=') || (c == '!' && n == '=') || (c == '|' && n == '|') ? 2 : 1; kind = K.Sym; }
				list.Add(new Tok(kind, s.Substring(st, i - st)));
			}
			return list;
		}

		internal static bool Is(Tok t, string word) => t != null && t.Kind == K.Word && string.Equals(t.Text, word, StringComparison.OrdinalIgnoreCase);
		internal static bool IsSym(Tok t, string sym) => t != null && t.Kind == K.Sym && t.Text == sym;
		internal static int Next(List<Tok> t, int i) { i++; while (i < t.Count && t[i].Kind == K.Space) i++; return i; }
		internal static Tok At(List<Tok> t, int i) => i >= 0 && i < t.Count ? t[i] : null;
		internal static string Join(IEnumerable<Tok> t) => string.Concat(t.Select(x => x.Text)).Trim();
		internal static string Unquote(string name) => name.Length > 1 && (name[0] == '[' || name[0] == '"') ? name.Substring(1, name.Length - 2) : name;
		internal static string Quote(string name) => "[" + name + "]";

		internal static int Close(List<Tok> t, int open)
		{
			int depth = 0;
			for (int i = open; i < t.Count; i++)
			{
				if (IsSym(t[i], "(")) depth++;
				else if (IsSym(t[i], ")") && --depth == 0) return i;
			}
			return t.Count - 1;
		}

		/// <summary>Splits at commas outside parentheses.</summary>
		internal static List<List<Tok>> SplitTop(List<Tok> t)
		{
			var items = new List<List<Tok>> { new() };
			int depth = 0;
			foreach (var x in t)
			{
				if (IsSym(x, "(")) depth++;
				else if (IsSym(x, ")")) depth--;
				else if (depth == 0 && IsSym(x, ",")) { items.Add(new()); continue; }
				items[items.Count - 1].Add(x);
			}
			return items.Select(Trim).Where(item => item.Count > 0).ToList();
		}

		internal static List<Tok> Trim(List<Tok> t)
		{
			int a = 0, b = t.Count;
			while (a < b && t[a].Kind == K.Space) a++;
			while (b > a && t[b - 1].Kind == K.Space) b--;
			return t.GetRange(a, b - a);
		}

		/// <summary>T-SQL batches: statements end at ';' or where a 'SET @variable' begins.</summary>
		internal static List<List<Tok>> Split(string text)
		{
			var t = Lex(text);
			var result = new List<List<Tok>>();
			var cur = new List<Tok>();
			int depth = 0;
			for (int i = 0; i < t.Count; i++)
			{
				if (IsSym(t[i], "(")) depth++;
				else if (IsSym(t[i], ")")) depth--;
				bool cut = depth == 0 && (IsSym(t[i], ";") || (Is(t[i], "SET") && At(t, Next(t, i))?.Kind == K.Var && cur.Any(x => x.Kind != K.Space))
					|| (Is(t[i], "SELECT") && StartsNew(cur)));
				if (cut) { result.Add(cur); cur = new(); if (IsSym(t[i], ";")) continue; }
				cur.Add(t[i]);
			}
			result.Add(cur);
			return result.Select(Trim).Where(s => s.Count > 0).ToList();
		}

		/// <summary>A SELECT at the top level after an INSERT … VALUES, UPDATE, DELETE or SELECT begins a new statement.</summary>
		static bool StartsNew(List<Tok> cur)
		{
			var words = cur.Where(x => x.Kind != K.Space).ToList();
			if (words.Count == 0) return false;
			var last = words[words.Count - 1];
			if (Is(last, "UNION") || Is(last, "ALL") || Is(last, "EXCEPT") || Is(last, "INTERSECT") || Is(last, "AS") || IsSym(last, "(")) return false;
			int depth = 0;
			bool values = false;
			foreach (var x in words)
			{
				if (IsSym(x, "(")) depth++;
				else if (IsSym(x, ")")) depth--;
				else if (depth == 0 && Is(x, "VALUES")) values = true;
			}
			return Is(words[0], "UPDATE") || Is(words[0], "DELETE") || Is(words[0], "SELECT") || (Is(words[0], "INSERT") && values);
		}

		/// <summary>Rewrites one statement's T-SQL into SQLite's dialect.</summary>
		internal static string Translate(List<Tok> t, Session session)
		{
			t = new List<Tok>(t);
			MoveTop(t);
			UnqualifySetTargets(t);
			DropTargetJoin(t);
			var sb = new StringBuilder();
			for (int i = 0; i < t.Count; i++)
			{
				var x = t[i];
				int nx = Next(t, i);
				if ((Is(x, "dbo") || (x.Kind == K.Name && string.Equals(x.Text, "[dbo]", StringComparison.OrdinalIgnoreCase))) && IsSym(At(t, i + 1), "."))
				{ i++; continue; }
				if (x.Kind == K.Name && string.Equals(Unquote(x.Text), "database schema", StringComparison.OrdinalIgnoreCase))
				{ sb.Append('(').Append(session.CatalogSql()).Append(')'); continue; }
				if (Is(x, "ISNULL") && IsSym(At(t, nx), "(")) { sb.Append("IFNULL"); continue; }
				if (Is(x, "CLUSTERED") || Is(x, "NONCLUSTERED")) continue;
				if (x.Kind == K.Var && string.Equals(x.Text, "@@IDENTITY", StringComparison.OrdinalIgnoreCase)) { sb.Append(session.IdentitySql()); continue; }
				if (Is(x, "SCOPE_IDENTITY") && IsSym(At(t, nx), "(")) { sb.Append(session.IdentitySql()); i = Close(t, nx); continue; }
				if (Is(x, "CONVERT") && IsSym(At(t, nx), "("))
				{
					int end = Close(t, nx);
					var args = SplitTop(t.GetRange(nx + 1, end - nx - 1));
					t.RemoveRange(i, end - i + 1);
					t.InsertRange(i, Lex("CAST(" + Join(args[1]) + " AS " + Join(args[0]) + ")"));
					i--;
					continue;
				}
				if (IsSym(x, "(") && Is(At(t, nx), "MAX") && IsSym(At(t, Next(t, nx)), ")") && (Is(At(t, i - 1), "NVARCHAR") || Is(At(t, i - 1), "VARCHAR") || Is(At(t, i - 1), "VARBINARY")))
				{ i = Next(t, nx); continue; }
				// The plus sign becomes SQLite's concatenation only when a string literal stands
				// right beside it. Two text columns or parameters joined with the plus sign stay
				// an arithmetic addition in SQLite, where T-SQL would join the two strings.
				if (IsSym(x, "+") && (At(t, Prev(t, i))?.Kind == K.Str || At(t, nx)?.Kind == K.Str)) { sb.Append("||"); continue; }
				// Date-time literals ('yyyy-MM-ddTHH:mm:ss') compare with the stored text form.
				if (x.Kind == K.Str && DateLiteral.IsMatch(x.Text)) { sb.Append(x.Text.Replace('T', ' ')); continue; }
				// VistaDB takes a default given as a string holding a call ('newid()') as that expression.
				if (x.Kind == K.Str && Is(At(t, Prev(t, i)), "DEFAULT") && CallLiteral.IsMatch(x.Text)) { sb.Append('(').Append(x.Text, 1, x.Text.Length - 2).Append(')'); continue; }
				sb.Append(x.Text);
			}
			return sb.ToString();
		}

		static readonly Regex DateLiteral = new(@"^'\d{4}-\d{2}-\d{2}T\d{2}:\d{2}(:\d{2}(\.\d+)?)?'$");
		static readonly Regex CallLiteral = new(@"^'\w+\(\)'$");

		static int Prev(List<Tok> t, int i) { i--; while (i >= 0 && t[i].Kind == K.Space) i--; return i; }

		/// <summary>UPDATE [T] SET [T].[Col]=… : SQLite takes the assigned columns unqualified.</summary>
		static void UnqualifySetTargets(List<Tok> t)
		{
			int i = Next(t, -1);
			if (!Is(At(t, i), "UPDATE")) return;
			while (i < t.Count && !Is(t[i], "SET")) i++;
			for (int depth = 0; i < t.Count; i++)
			{
				if (IsSym(t[i], "(")) depth++;
				else if (IsSym(t[i], ")")) depth--;
				else if (depth == 0 && (Is(t[i], "WHERE") || Is(t[i], "FROM"))) return;
				else if (depth == 0 && (Is(t[i], "SET") || IsSym(t[i], ",")))
				{
					int name = Next(t, i);
					if (At(t, name)?.Kind is K.Name or K.Word && IsSym(At(t, name + 1), ".")) { t[name] = new Tok(K.Space, ""); t[name + 1] = new Tok(K.Space, ""); }
				}
			}
		}

		/// <summary>
		/// UPDATE [T] SET … FROM A [INNER] JOIN [T] ON c [WHERE w]: T-SQL's join names the target itself, which SQLite's
		/// UPDATE … FROM refuses; the join's condition moves into the WHERE.
		/// </summary>
		static void DropTargetJoin(List<Tok> t)
		{
			int i = Next(t, -1);
			if (!Is(At(t, i), "UPDATE")) return;
			string target = Unquote(At(t, Next(t, i))?.Text ?? "");
			int from = -1, join = -1, where = -1;
			for (int k = Next(t, i), depth = 0; k < t.Count; k++)
			{
				if (IsSym(t[k], "(")) depth++;
				else if (IsSym(t[k], ")")) depth--;
				else if (depth != 0) continue;
				else if (Is(t[k], "FROM") && from < 0) from = k;
				else if (from >= 0 && join < 0 && Is(t[k], "JOIN") && string.Equals(Unquote(At(t, Next(t, k))?.Text ?? ""), target, StringComparison.OrdinalIgnoreCase)
					&& Is(At(t, Next(t, Next(t, k))), "ON")) join = k;
				else if (Is(t[k], "WHERE")) { where = k; break; }
			}
			if (join < 0) return;
			int on = Next(t, Next(t, join)), end = where < 0 ? t.Count : where, start = Is(At(t, Prev(t, join)), "INNER") ? Prev(t, join) : join;
			string condition = Join(t.GetRange(on + 1, end - on - 1));
			string rest = where < 0 ? "" : " AND (" + Join(t.GetRange(where + 1, t.Count - where - 1)) + ")";
			t.RemoveRange(start, t.Count - start);
			t.AddRange(Lex(" WHERE (" + condition + ")" + rest));
		}

		/// <summary>SELECT [DISTINCT] TOP n … becomes SELECT [DISTINCT] … LIMIT n at the end of that SELECT.</summary>
		static void MoveTop(List<Tok> t)
		{
			for (int i = 0; i < t.Count; i++)
			{
				if (!Is(t[i], "SELECT")) continue;
				int j = Next(t, i);
				if (Is(At(t, j), "DISTINCT") || Is(At(t, j), "ALL")) j = Next(t, j);
				if (!Is(At(t, j), "TOP")) continue;
				int k = Next(t, j), end = k;
				string n;
				if (IsSym(At(t, k), "(")) { end = Close(t, k); n = Join(t.GetRange(k + 1, end - k - 1)); }
				else n = At(t, k)?.Text ?? "1";
				for (int r = j; r <= end && r < t.Count; r++) t[r] = new Tok(K.Space, " ");
				int depth = 0, at = t.Count;
				for (int r = end + 1; r < t.Count; r++)
				{
					if (IsSym(t[r], "(")) depth++;
					else if (IsSym(t[r], ")") && depth-- == 0) { at = r; break; }
					else if (depth == 0 && IsSym(t[r], ";")) { at = r; break; }
				}
				t.InsertRange(at, new[] { new Tok(K.Space, " "), new Tok(K.Word, "LIMIT"), new Tok(K.Space, " "), new Tok(K.Num, n), new Tok(K.Space, " ") });
			}
		}

		static readonly HashSet<string> TextTypes = new(StringComparer.OrdinalIgnoreCase) { "NVARCHAR", "VARCHAR", "NCHAR", "CHAR", "NTEXT", "TEXT", "UNIQUEIDENTIFIER", "XML", "SYSNAME" };

		/// <summary>
		/// One column definition: INTEGER becomes INT (no rowid alias, so every table keeps its own
		/// key index), text columns compare case-insensitively as in VistaDB, IDENTITY is taken out
		/// (with its NOT NULL, the identity trigger fills the value after the insert).
		/// </summary>
		internal static string ColumnDef(List<Tok> item, out string column, out long? identitySeed)
		{
			item = Trim(item);
			column = Unquote(item[0].Text);
			identitySeed = null;
			bool identity = item.Any(x => Is(x, "IDENTITY"));
			var sb = new StringBuilder(item[0].Text);
			bool typeDone = false, collate = item.Any(x => Is(x, "COLLATE"));
			for (int i = 1; i < item.Count; i++)
			{
				var x = item[i];
				if (!typeDone && (x.Kind == K.Word || x.Kind == K.Name))
				{
					typeDone = true;
					string type = Unquote(x.Text);
					sb.Append(' ').Append(string.Equals(type, "INTEGER", StringComparison.OrdinalIgnoreCase) ? "INT" : type);
					int p = Next(item, i);
					if (IsSym(At(item, p), "("))
					{
						int e = Close(item, p);
						if (!Is(At(item, Next(item, p)), "MAX")) sb.Append(Join(item.GetRange(p, e - p + 1)));
						i = e;
					}
					if (TextTypes.Contains(type) && !collate) sb.Append(" COLLATE NOCASE");
					continue;
				}
				if (Is(x, "IDENTITY"))
				{
					long seed = 1;
					int p = Next(item, i);
					if (IsSym(At(item, p), "("))
					{
						int e = Close(item, p);
						var args = SplitTop(item.GetRange(p + 1, e - p - 1));
						if (args.Count > 0) long.TryParse(Join(args[0]).Replace(" ", ""), out seed);
						i = e;
					}
					identitySeed = seed;
					continue;
				}
				if (identity && Is(x, "NOT") && Is(At(item, Next(item, i)), "NULL")) { i = Next(item, i); continue; }
				if (Is(x, "ROWGUIDCOL")) continue;
				sb.Append(x.Text);
			}
			return sb.ToString();
		}

		internal static Type Map(string declared)
		{
			if (string.IsNullOrEmpty(declared)) return null;
			string t = Unquote(declared.Trim());
			int p = t.IndexOf('(');
			if (p >= 0) t = t.Substring(0, p);
			switch (t.Trim().ToUpperInvariant())
			{
				case "INT": case "INTEGER": return typeof(int);
				case "BIGINT": return typeof(long);
				case "SMALLINT": return typeof(short);
				case "TINYINT": return typeof(byte);
				case "BIT": return typeof(bool);
				case "DATETIME": case "DATETIME2": case "SMALLDATETIME": case "DATE": return typeof(DateTime);
				case "UNIQUEIDENTIFIER": return typeof(Guid);
				case "FLOAT": case "REAL": case "DOUBLE": return typeof(double);
				case "DECIMAL": case "NUMERIC": case "MONEY": case "SMALLMONEY": return typeof(decimal);
				case "IMAGE": case "VARBINARY": case "BINARY": case "BLOB": case "TIMESTAMP": case "ROWVERSION": return typeof(byte[]);
				case "NVARCHAR": case "VARCHAR": case "NCHAR": case "CHAR": case "NTEXT": case "TEXT": case "XML": case "SYSNAME": return typeof(string);
				default: return null;
			}
		}

		/// <summary>Turns a stored SQLite value into the type the column was declared with.</summary>
		internal static object Read(object v, Type type)
		{
			if (v == null || v is DBNull || type == null || v.GetType() == type) return v;
			try
			{
				if (type == typeof(Guid)) return v is byte[] b && b.Length == 16 ? new Guid(b) : Guid.Parse(Convert.ToString(v, CultureInfo.InvariantCulture));
				if (type == typeof(DateTime)) return v is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture) : v is long l ? new DateTime(l) : DateTime.FromOADate(Convert.ToDouble(v, CultureInfo.InvariantCulture));
				if (type == typeof(bool)) return v is string s2 ? s2 == "1" || string.Equals(s2, "true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0;
				if (type == typeof(byte[])) return v is string s3 ? Encoding.UTF8.GetBytes(s3) : v;
				if (type == typeof(string)) return v is byte[] b2 ? Encoding.UTF8.GetString(b2) : Convert.ToString(v, CultureInfo.InvariantCulture);
				return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException)
			{
				return v;
			}
		}

		/// <summary>Values as they are stored: Guids as text, enums as numbers.</summary>
		internal static object Write(object v)
		{
			switch (v)
			{
				case null: return DBNull.Value;
				case Guid g: return g.ToString("D");
				case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture);
				case char c: return c.ToString();
				default: return v;
			}
		}
	}
}
