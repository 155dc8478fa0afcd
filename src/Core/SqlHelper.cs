/*
 * Runs every parameterized SQL call against SQLite. Each call opens its own connection, except
 * under an ambient TransactionScope: there, all calls in that transaction with the same connection
 * string share one connection and one SqliteTransaction. Run chooses the connection and hands it
 * to a work delegate, and Command binds the arguments. Table, Execute and Scalar build on these
 * two, and Query and Insert build on Table and Execute. ScopeEnlistment clears the shared
 * connection from the static dictionary when the transaction ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Transactions;
using Mono.Data.Sqlite;
using MyLibrary;

namespace Core
{
    /// <summary>
    /// 所有 SQL 的共用入口：在 TransactionScope 內共用一條連線（隨 scope 提交或還原），否則每次呼叫各開一條
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// The key is the transaction's local identifier plus the connection string. The dictionary
        /// is static and shared across requests, so every access takes a lock on it.
        /// </summary>
        private static readonly Dictionary<string, SqliteConnection> scopeConnections = new Dictionary<string, SqliteConnection>();

        /// <summary>
        /// A volatile enlistment that commits or rolls back the SQLite transaction when the ambient
        /// transaction finishes.
        /// </summary>
        private class ScopeEnlistment : IEnlistmentNotification
        {
            public string Key;
            public SqliteConnection Connection;
            public SqliteTransaction Transaction;

            /// <summary>
            /// This always votes prepared, so the outcome is decided only at Commit or Rollback.
            /// </summary>
            public void Prepare(PreparingEnlistment enlistment) { enlistment.Prepared(); }
            public void Commit(Enlistment enlistment) { End(true); enlistment.Done(); }
            public void Rollback(Enlistment enlistment) { End(false); enlistment.Done(); }
            /// <summary>
            /// An in-doubt outcome is treated as a rollback.
            /// </summary>
            public void InDoubt(Enlistment enlistment) { End(false); enlistment.Done(); }

            /// <summary>
            /// Closes the connection and drops its key, so a finished transaction leaves no entry
            /// behind.
            /// </summary>
            private void End(bool commit)
            {
                if (commit) Transaction.Commit(); else Transaction.Rollback();
                Connection.Close();
                lock (scopeConnections) scopeConnections.Remove(Key);
            }
        }

        private static T Run<T>(string connStr, Func<SqliteConnection, T> work)
        {
            // A null connection string means the configured SqlDbConnStr.
            connStr = connStr ?? ConfigExt.GetConnectionString("SqlDbConnStr");
            Transaction ambient = System.Transactions.Transaction.Current;
            if (ambient == null)
            {
                // With no scope, the connection is disposed on return, so work must finish reading
                // first; Table copies every row into memory inside work for this.
                using (var conn = new SqliteConnection(connStr))
                {
                    conn.Open();
                    return work(conn);
                }
            }
            // The same transaction with a different connection string gets a separate connection.
            string key = ambient.TransactionInformation.LocalIdentifier + "|" + connStr;
            SqliteConnection scoped;
            lock (scopeConnections)
            {
                if (!scopeConnections.TryGetValue(key, out scoped))
                {
                    // The first call in a transaction opens the connection, begins a transaction
                    // and enlists it, all under the lock, so two threads cannot open two
                    // connections for one key.
                    scoped = new SqliteConnection(connStr + ";Enlist=N");
                    scoped.Open();
                    ambient.EnlistVolatile(new ScopeEnlistment { Key = key, Connection = scoped, Transaction = scoped.BeginTransaction() }, EnlistmentOptions.None);
                    scopeConnections[key] = scoped;
                }
            }
            // Later calls reuse the shared connection, and the work itself runs outside the lock.
            return work(scoped);
        }

        private static SqliteCommand Command(SqliteConnection conn, string sql, object[] args)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>參數依序為 @p0, @p1 ...</summary>
        public static DataTable Table(string sql, params object[] args)
        {
            return Run(null, conn =>
            {
                var table = new DataTable();
                using (var reader = Command(conn, sql, args).ExecuteReader())
                {
                    // Columns are added by name only; no type is taken from the reader.
                    for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i));
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                }
                return table;
            });
        }

        public static int Execute(string sql, params object[] args)
        {
            // Returns the affected row count from ExecuteNonQuery.
            return Run(null, conn => Command(conn, sql, args).ExecuteNonQuery());
        }

        public static object Scalar(string connStr, string sql, params object[] args)
        {
            return Run(connStr, conn => Command(conn, sql, args).ExecuteScalar());
        }

        public static List<T> Query<T>(string sql, params object[] args) where T : new()
        {
            return ToList<T>(Table(sql, args));
        }

        /// <summary>以物件的屬性為欄位新增一筆</summary>
        public static int Insert(string table, object row)
        {
            var props = row.GetType().GetProperties();
            // Every public property becomes a column. For example, properties A and B give INSERT
            // INTO t (A, B) VALUES (@p0, @p1) with their values.
            return Execute("INSERT INTO " + table + " (" + string.Join(", ", props.Select(p => p.Name)) + ") VALUES ("
                + string.Join(", ", props.Select((p, i) => "@p" + i)) + ")", props.Select(p => p.GetValue(row)).ToArray());
        }

        /// <summary>欄位依名稱對應到屬性</summary>
        public static List<T> ToList<T>(DataTable table) where T : new()
        {
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                foreach (var prop in typeof(T).GetProperties())
                {
                    // A property with no matching column, or whose value is NULL, keeps its
                    // default.
                    if (!table.Columns.Contains(prop.Name) || row[prop.Name] == DBNull.Value) continue;
                    Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    // Nullable properties convert to their underlying type, using invariant
                    // culture, so 2024 read from a column lands in a short acmYear as 2024.
                    prop.SetValue(item, Convert.ChangeType(row[prop.Name], type, CultureInfo.InvariantCulture));
                }
                list.Add(item);
            }
            return list;
        }
    }
}
