/*
 * Builds SQL text for counting, existence, maximum and select queries on a SQLiteConnection, using
 * the generic type's class name as the table name and running the text through ExecuteScalar or
 * Query.
 */
using System.Collections.Generic;
using SQLite;

namespace Lantetec.Domain.Services.Database.Extensions
{
    public static class SqliteConnectionExtensions
    {
        public static long CountLong<T>(this SQLiteConnection connection, string id)
        {
            // The id argument goes into the SQL text as is, so it must be a valid column
            // expression such as a column name or *.
            return connection.ExecuteScalar<long>($"Select Count({id}) FROM {typeof(T).Name}");
        }

        public static int CountInt<T>(this SQLiteConnection connection, string id)
        {
            return connection.ExecuteScalar<int>($"Select Count({id}) FROM {typeof(T).Name}");
        }

        public static bool Any<T>(this SQLiteConnection connection, string id, string value)
        {
            // Only the compared value is passed as a bound ? parameter; the table and column names
            // come from the text.
            return connection.ExecuteScalar<int>($"Select Count({id}) FROM {typeof(T).Name} WHERE {id} = ?", value) > 0;
        }

        public static bool Any<T>(this SQLiteConnection connection, string id)
        {
            return connection.ExecuteScalar<int>($"Select Count({id}) FROM {typeof(T).Name}") > 0;
        }

        public static int MaxInt<T>(this SQLiteConnection connection, string id)
        {
            return connection.ExecuteScalar<int>($"Select Max({id}) FROM {typeof(T).Name}");
        }

        public static long MaxLong<T>(this SQLiteConnection connection, string id)
        {
            return connection.ExecuteScalar<long>($"Select Max({id}) FROM {typeof(T).Name}");
        }

        public static IEnumerable<T> GetAll<T>(
            this SQLiteConnection connection,
            string condition = null,
            string orderBy = null,
            params string[] columns)
            where T : class, new()
        {
            var whereClause = condition != null ? "WHERE " + condition : string.Empty;
            // No ORDER BY keyword is added here, so orderBy must carry it, e.g. "ORDER BY Name";
            // condition, by contrast, gets WHERE prepended.
            var orderByClause = orderBy ?? string.Empty;
            var query = $"Select {string.Join(",", columns)} FROM {typeof(T).Name} {whereClause} {orderByClause}";

            return connection.Query<T>(query);
        }
    }
}
