/*
 * Adds bulk-delete helpers to an SQLite connection that work on objects, a predicate, primary
 * keys, or a raw column IN list. Each returns a count, and the predicate overload runs the table
 * query and hands the matching rows to the object overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;

namespace GallaVel.Extensions
{
    public static class SQLiteConnectionExtensions
    {
        /// <summary>
        /// The count is how many items were passed to Delete, not how many rows the database
        /// reports as removed.
        /// </summary>
        public static int RemoveRange<T>(this SQLiteConnection conn, IEnumerable<T> objects)
        {
            int count = 0;
            foreach (T item in objects)
            {
                conn.Delete(item);
                count++;
            }

            return count;
        }

        public static int RemoveRange<T>(this SQLiteConnection conn, Expression<Func<T, bool>> predExpr)
            where T : class, new()
        {
            var query = conn.Table<T>().Where(predExpr);
            return RemoveRange(conn, query);
        }

        public static int RemoveRange<T>(this SQLiteConnection conn, IEnumerable<long> pks)
        {
            int count = 0;
            foreach (long pk in pks)
            {
                // Deletes by primary key from the table mapped to T, one statement per key.
                conn.Delete<T>(pk);
                count++;
            }

            return count;
        }

        public static int RemoveRange(this SQLiteConnection conn, string entityName, string columnName, List<long> columnValues)
        {
            int count = 0;
            // An empty list runs no SQL and returns 0.
            if (columnValues.Any())
            {
                // Values are sent in batches of at most 1000 per statement. For example, 2500 ids
                // give three DELETEs of 1000, 1000 and 500, and count sums the affected rows that
                // Execute reports.
                foreach (List<long> sub in SplitList(columnValues, 1000))
                {
                    string strValues = string.Join(", ", sub);
                    string query = $@"DELETE FROM {entityName} WHERE {columnName} IN ({strValues})";
                    count += conn.Execute(query);
                }
            }

            return count;
        }
        /// <summary>
        /// Yields consecutive slices of nSize, with the remainder in the last slice; for example, 7
        /// items with nSize 3 give 3, 3 and 1, and an empty list yields nothing.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(List<T> items, int nSize = 30)
        {
            for (int i = 0; i < items.Count; i += nSize)
            {
                yield return items.GetRange(i, Math.Min(nSize, items.Count - i));
            }
        }
    }
}
