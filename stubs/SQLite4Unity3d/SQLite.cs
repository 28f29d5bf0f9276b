// Stand-in for SQLite4Unity3d (sqlite-net ORM): connection, table mapping and LINQ table queries, built on Microsoft.Data.Sqlite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SQLite4Unity3d
{
	[Flags] public enum SQLiteOpenFlags { ReadOnly = 1, ReadWrite = 2, Create = 4 }
	[Flags] public enum CreateFlags { None = 0 }

	[AttributeUsage(AttributeTargets.Property)] public class PrimaryKeyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Property)] public class AutoIncrementAttribute : Attribute { }

	public class TableMapping
	{
		static readonly Dictionary<Type, TableMapping> s_maps = new Dictionary<Type, TableMapping>();
		public readonly string TableName;
		public readonly PropertyInfo[] Columns;
		public readonly PropertyInfo PK;
		public readonly bool AutoInc;

		TableMapping(Type t)
		{
			// The table is named after the type and every public read/write property becomes a
			// column; sqlite-net also honours [Table], [Column] and [Ignore], which are not read
			// here.
			TableName = t.Name;
			Columns = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToArray();
			PK = Columns.FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute), true));
			AutoInc = PK != null && PK.IsDefined(typeof(AutoIncrementAttribute), true);
		}

		public static TableMapping Get(Type t)
		{
			lock(s_maps) {
				TableMapping m;
				if(!s_maps.TryGetValue(t, out m)) s_maps[t] = m = new TableMapping(t);
				return m;
			}
		}

		public static string Quote(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

		public string ColumnDecl(PropertyInfo p)
		{
			var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
			string type;
			// Only strings, byte arrays, floating-point types, other primitives and enums map;
			// DateTime, TimeSpan and Guid, which sqlite-net stores, throw NotSupportedException
			// here.
			if(t == typeof(string)) type = "varchar";
			else if(t == typeof(byte[])) type = "blob";
			else if(t == typeof(float) || t == typeof(double) || t == typeof(decimal)) type = "float";
			else if(t.IsPrimitive || t.IsEnum) type = "integer";
			else throw new NotSupportedException("Don't know about " + t);
			var decl = Quote(p.Name) + " " + type;
			if(p == PK) decl += " primary key" + (AutoInc ? " autoincrement" : "") + " not null";
			return decl;
		}
	}

	public class SQLiteConnection : IDisposable
	{
		readonly SqliteConnection m_conn;
		SqliteTransaction m_tx;

		public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = false)
		{
			var mode = (openFlags & SQLiteOpenFlags.ReadWrite) == 0 ? SqliteOpenMode.ReadOnly
				: (openFlags & SQLiteOpenFlags.Create) != 0 ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite;
			var csb = new SqliteConnectionStringBuilder { DataSource = databasePath, Mode = mode, Pooling = false };
			m_conn = new SqliteConnection(csb.ToString());
			m_conn.Open();
		}

		internal SqliteCommand Command(string sql, IList<object> args)
		{
			var cmd = m_conn.CreateCommand();
			cmd.CommandText = sql;
			cmd.Transaction = m_tx;
			if(args != null)
				for(int i = 0; i < args.Count; i++)
					cmd.Parameters.AddWithValue("@p" + i, ToDb(args[i]));
			return cmd;
		}

		static object ToDb(object v)
		{
			if(v == null) return DBNull.Value;
			if(v is ulong) return unchecked((long)(ulong)v);
			return v;
		}

		internal static object FromDb(object v, Type t)
		{
			if(v == null || v is DBNull) return t.IsValueType ? Activator.CreateInstance(t) : null;
			var u = Nullable.GetUnderlyingType(t) ?? t;
			if(u.IsInstanceOfType(v)) return v;
			if(u.IsEnum) return Enum.ToObject(u, v);
			if(u == typeof(ulong) && v is long) return unchecked((ulong)(long)v);
			return Convert.ChangeType(v, u, System.Globalization.CultureInfo.InvariantCulture);
		}

		internal int Execute(string sql, params object[] args)
		{
			using(var cmd = Command(sql, args)) return cmd.ExecuteNonQuery();
		}

		internal T ExecuteScalar<T>(string sql, params object[] args)
		{
			using(var cmd = Command(sql, args)) return (T)FromDb(cmd.ExecuteScalar(), typeof(T));
		}

		public void CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
		{
			var map = TableMapping.Get(typeof(T));
			var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			using(var cmd = Command("select name from pragma_table_info(@p0)", new object[] { map.TableName }))
			using(var r = cmd.ExecuteReader())
				while(r.Read()) existing.Add(r.GetString(0));
			// An existing table is left as it is, whereas sqlite-net would add any missing columns
			// to it.
			if(existing.Count == 0)
				Execute("create table if not exists " + TableMapping.Quote(map.TableName) + " (" + string.Join(", ", map.Columns.Select(map.ColumnDecl)) + ")");
		}

		public TableQuery<T> Table<T>() where T : new()
		{
			return new TableQuery<T>(this);
		}

		public int Insert(object obj)
		{
			if(obj == null) return 0;
			var map = TableMapping.Get(obj.GetType());
			var cols = map.Columns.Where(p => !(map.AutoInc && p == map.PK)).ToArray();
			var sql = "insert into " + TableMapping.Quote(map.TableName) + " (" + string.Join(", ", cols.Select(p => TableMapping.Quote(p.Name)))
				+ ") values (" + string.Join(", ", cols.Select((p, i) => "@p" + i)) + ")";
			int n;
			using(var cmd = Command(sql, cols.Select(p => p.GetValue(obj)).ToArray())) n = cmd.ExecuteNonQuery();
			if(map.AutoInc)
				map.PK.SetValue(obj, FromDb(ExecuteScalar<long>("select last_insert_rowid()"), map.PK.PropertyType));
			return n;
		}

		public int InsertAll(IEnumerable objects)
		{
			int count = 0;
			RunInTransaction(() => { foreach(var o in objects) count += Insert(o); });
			return count;
		}

		public void RunInTransaction(Action action)
		{
			// A nested call runs inside the open transaction without a savepoint, unlike
			// sqlite-net, so its failure can only be undone by the outer rollback.
			if(m_tx != null) { action(); return; }
			m_tx = m_conn.BeginTransaction();
			try { action(); m_tx.Commit(); }
			catch { m_tx.Rollback(); throw; }
			finally { m_tx.Dispose(); m_tx = null; }
		}

		public void Dispose() { m_conn.Dispose(); }
	}

	public class TableQuery<T> : IEnumerable<T> where T : new()
	{
		readonly SQLiteConnection m_conn;
		readonly List<LambdaExpression> m_wheres = new List<LambdaExpression>();
		readonly List<LambdaExpression> m_orders = new List<LambdaExpression>();

		internal TableQuery(SQLiteConnection conn) { m_conn = conn; }

		TableQuery<T> With(LambdaExpression where, LambdaExpression order)
		{
			var q = new TableQuery<T>(m_conn);
			q.m_wheres.AddRange(m_wheres);
			q.m_orders.AddRange(m_orders);
			if(where != null) q.m_wheres.Add(where);
			if(order != null) q.m_orders.Add(order);
			return q;
		}

		public TableQuery<T> Where(Expression<Func<T, bool>> predicate) { return With(predicate, null); }

		public TableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> key) { return With(null, key); }

		public IEnumerator<T> GetEnumerator()
		{
			var map = TableMapping.Get(typeof(T));
			var args = new List<object>();
			var sql = new StringBuilder("select * from " + TableMapping.Quote(map.TableName));
			if(m_wheres.Count > 0) sql.Append(" where ").Append(string.Join(" and ", m_wheres.Select(w => Sql(w.Body, args))));
			if(m_orders.Count > 0) sql.Append(" order by ").Append(string.Join(", ", m_orders.Select(o => Sql(o.Body, args))));
			var props = map.Columns.ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
			using(var cmd = m_conn.Command(sql.ToString(), args))
			using(var r = cmd.ExecuteReader()) {
				while(r.Read()) {
					var obj = new T();
					for(int i = 0; i < r.FieldCount; i++) {
						PropertyInfo p;
						if(props.TryGetValue(r.GetName(i), out p)) p.SetValue(obj, SQLiteConnection.FromDb(r.GetValue(i), p.PropertyType));
					}
					yield return obj;
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		class ParamFinder : ExpressionVisitor
		{
			public bool Found;
			protected override Expression VisitParameter(ParameterExpression node) { Found = true; return node; }
		}

		static bool UsesRow(Expression e)
		{
			var f = new ParamFinder();
			f.Visit(e);
			return f.Found;
		}

		static string Sql(Expression e, List<object> args)
		{
			if(!UsesRow(e)) {
				args.Add(Expression.Lambda<Func<object>>(Expression.Convert(e, typeof(object))).Compile(true)());
				return "@p" + (args.Count - 1);
			}
			var b = e as BinaryExpression;
			if(b != null) {
				// A comparison with null becomes "= NULL", which never matches, whereas sqlite-net
				// writes "is null" for it.
				return "(" + Sql(b.Left, args) + " " + Op(e.NodeType) + " " + Sql(b.Right, args) + ")";
			}
			var m = e as MemberExpression;
			if(m != null && m.Expression is ParameterExpression) return TableMapping.Quote(m.Member.Name);
			var c = e as MethodCallExpression;
			if(c != null && c.Object != null) {
				switch(c.Method.Name) {
				case "ToLower": return "lower(" + Sql(c.Object, args) + ")";
				case "EndsWith":
					var s = Sql(c.Object, args);
					var a = Sql(c.Arguments[0], args);
					return "(length(" + a + ") = 0 or substr(" + s + ", -length(" + a + ")) = " + a + ")";
				}
			}
			// Only ==, &&, row members, ToLower and EndsWith translate; other operators and
			// methods sqlite-net supports, such as <, !=, || and StartsWith, throw
			// NotSupportedException here.
			throw new NotSupportedException("Cannot translate expression: " + e);
		}

		static string Op(ExpressionType t)
		{
			switch(t) {
			case ExpressionType.Equal: return "=";
			case ExpressionType.AndAlso: return "and";
			}
			throw new NotSupportedException("Cannot translate operator " + t);
		}
	}
}
