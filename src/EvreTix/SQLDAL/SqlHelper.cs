/*
 * Runs every query against one SQLite file whose path comes from the "Connection String" entry.
 * Each call opens its own connection through Open and builds a command, turning each
 * SqlParameter's name and value into a SQLite parameter. Both are disposed when the call ends.
 * GetModel fills an entity from ExecuteTable by matching column names to properties. Insert and
 * Update work the other way, using a cached column list per table to choose which properties to
 * write.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Web;
using Mono.Data.Sqlite;

namespace EvreTix.SQLDAL
{
    /// <summary>
    /// 数据访问:所有SQL经此执行。数据存于SQLite(代替SQL Server),调用方的SqlParameter转为SQLite参数;
    /// 数据库文件不存在时先执行App_Data下的*.sql建表并写入初始数据。
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// Guards the check-then-create of the database file in Open, so two first requests cannot
        /// both run the setup scripts.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Holds the column names of each table, filled on first use and kept for the life of the
        /// process; schema changes made after that are not seen.
        /// </summary>
        private static readonly Dictionary<string, List<string>> columns = new Dictionary<string, List<string>>();

        public static string ConnectionString
        {
            get
            {
                string conn = ConfigurationManager.ConnectionStrings["Connection String"].ConnectionString;
                // For example, "Data Source=|DataDirectory|site.db" becomes the application's
                // App_Data folder path followed by site.db; the config entry is read again on
                // every access.
                return conn.Replace("|DataDirectory|", Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data") + Path.DirectorySeparatorChar);
            }
        }

        private static SqliteConnection Open()
        {
            SqliteConnectionStringBuilder csb = new SqliteConnectionStringBuilder(ConnectionString);
            lock (locker)
            {
                // The existence test must come before conn.Open, because opening a SQLite
                // connection creates a missing file.
                bool create = !File.Exists(csb.DataSource);
                SqliteConnection conn = new SqliteConnection(csb.ConnectionString);
                conn.Open();
                if (create)
                {
                    string[] files = Directory.GetFiles(Path.GetDirectoryName(csb.DataSource), "*.sql");
                    // The .sql files beside the database file run in ordinal name order, so a name
                    // beginning with 1 runs before one beginning with 2.
                    Array.Sort(files, StringComparer.Ordinal);
                    foreach (string file in files)
                    {
                        using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(file), conn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                return conn;
            }
        }

        private static SqliteCommand Command(SqliteConnection conn, string sql, SqlParameter[] sp)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            if (sp != null)
            {
                foreach (SqlParameter p in sp)
                {
                    // A name without @ gets one, so ID becomes @ID. Only the name and value are
                    // carried over, so any type, size or direction set on the SqlParameter is
                    // dropped. A null value is sent as DBNull.
                    string name = p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName;
                    cmd.Parameters.Add(new SqliteParameter(name, p.Value ?? DBNull.Value));
                }
            }
            return cmd;
        }

        /// <summary>查询,返回结果表(无数据时为空表)</summary>
        public static DataTable ExecuteTable(string sql, params SqlParameter[] sp)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = Command(conn, sql, sp))
            using (SqliteDataAdapter da = new SqliteDataAdapter(cmd))
            {
                DataTable dt = new DataTable();
                da.Fill(dt);
                // SQLite的整数读出为Int64,按SQL Server的int列改为Int32
                DataTable result = dt.Clone();
                foreach (DataColumn col in result.Columns)
                {
                    if (col.DataType == typeof(long))
                        col.DataType = typeof(int);
                }
                foreach (DataRow dr in dt.Rows)
                    result.ImportRow(dr);
                return result;
            }
        }

        /// <summary>执行SQL,返回受影响的行数</summary>
        public static int ExecuteSql(string sql, params SqlParameter[] sp)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = Command(conn, sql, sp))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string sql, params SqlParameter[] sp)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = Command(conn, sql, sp))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>查询第一行并按列名填充实体,无数据时返回空实体</summary>
        public static T GetModel<T>(string sql, params SqlParameter[] sp) where T : new()
        {
            DataTable dt = ExecuteTable(sql, sp);
            // The entity is built before the row check, so a missing row yields default field
            // values (0, null, DateTime.MinValue) rather than null.
            T info = new T();
            if (dt.Rows.Count == 0)
                return info;
            foreach (DataColumn col in dt.Columns)
            {
                PropertyInfo pi = Property(typeof(T), col.ColumnName);
                object value = dt.Rows[0][col];
                // Columns with no matching property, read-only properties and NULL values are
                // skipped, and the property keeps its default.
                if (pi == null || !pi.CanWrite || value == DBNull.Value)
                    continue;
                // Convert.ChangeType adapts the value's runtime type, turning for example an Int32
                // into a double property, or a nonzero int into true for a bool.
                pi.SetValue(info, Convert.ChangeType(value, pi.PropertyType), null);
            }
            return info;
        }

        /// <summary>实体的同名属性(不分大小写),派生类隐藏的属性优先</summary>
        private static PropertyInfo Property(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                // DeclaredOnly checks one class level at a time, so a property hidden with new in
                // a derived class is found before the base one, and a lookup never meets two
                // matches.
                PropertyInfo pi = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly);
                if (pi != null)
                    return pi;
            }
            return null;
        }

        private static List<string> Columns(string table)
        {
            // Holds the dictionary lock while querying; Open takes only its own lock and never
            // this one, so the two locks are always taken in this order.
            lock (columns)
            {
                if (!columns.ContainsKey(table))
                {
                    List<string> list = new List<string>();
                    foreach (DataRow dr in ExecuteTable("PRAGMA table_info(" + table + ")").Rows)
                        list.Add(dr["name"].ToString());
                    columns[table] = list;
                }
                return columns[table];
            }
        }

        private static List<SqlParameter> Parameters(string table, object info, string key)
        {
            List<SqlParameter> list = new List<SqlParameter>();
            foreach (string col in Columns(table))
            {
                PropertyInfo pi = Property(info.GetType(), col);
                // The key column is left out, so Insert lets the database assign it and Update
                // uses it only in WHERE.
                if (pi == null || string.Equals(col, key, StringComparison.OrdinalIgnoreCase))
                    continue;
                list.Add(new SqlParameter("@" + col, pi.GetValue(info, null)));
            }
            return list;
        }

        /// <summary>按实体中与表同名的属性插入一行(值为null的列取其默认值),返回新行的主键</summary>
        public static int Insert(string table, object info, string key)
        {
            // Value types are never null, so only null reference values such as strings are
            // dropped and those columns take their defaults; an unset DateTime is still sent as
            // DateTime.MinValue.
            List<SqlParameter> sp = Parameters(table, info, key).FindAll(p => p.Value != null);
            List<string> names = sp.ConvertAll(p => p.ParameterName.Substring(1));
            // Both statements run on one connection, which last_insert_rowid needs because it
            // reports the last insert made on that same connection.
            string sql = "INSERT INTO " + table + " (" + string.Join(",", names) + ") VALUES (@" + string.Join(",@", names) + "); SELECT last_insert_rowid();";
            return Convert.ToInt32(ExecuteScalar(sql, sp.ToArray()));
        }

        /// <summary>按主键以实体中与表同名的属性更新一行</summary>
        public static bool Update(string table, object info, string key)
        {
            // Unlike Insert, this keeps null values and writes them as NULL.
            List<SqlParameter> sp = Parameters(table, info, key);
            List<string> sets = sp.ConvertAll(p => p.ParameterName.Substring(1) + "=" + p.ParameterName);
            // key must name a property on info; its value becomes the WHERE parameter.
            sp.Add(new SqlParameter("@" + key, Property(info.GetType(), key).GetValue(info, null)));
            return ExecuteSql("UPDATE " + table + " SET " + string.Join(",", sets) + " WHERE " + key + "=@" + key, sp.ToArray()) > 0;
        }
    }
}
