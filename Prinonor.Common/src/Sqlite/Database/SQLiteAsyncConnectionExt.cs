using System;
using System.Threading.Tasks;
using SQLite;

namespace Prinonor.Common.Sqlite.Database
{
    /// <summary>
    /// An async connection with synchronous mapping look-ups and a way to run several synchronous
    /// statements under the connection's lock. Connections to the same file share one underlying
    /// SQLite connection, so statements of all of them see the same transaction.
    /// </summary>
    public class SQLiteAsyncConnectionExt : SQLiteAsyncConnection
    {
        public SQLiteAsyncConnectionExt(string databasePath, bool storeDateTimeAsTicks = true)
            : base(databasePath, storeDateTimeAsTicks)
        {
        }

        public TableMapping GetMapping<T>()
        {
            return GetMapping(typeof(T));
        }

        public TableMapping GetMapping(Type type)
        {
            type.RequiresNotNull(nameof(type));
            return GetConnection().GetMapping(type);
        }

        /// <summary>
        /// Runs the action on the calling thread while holding the connection's lock, so no other
        /// statement runs in between.
        /// </summary>
        public T RunLocked<T>(Func<SQLiteConnection, T> action)
        {
            var connection = GetConnection();
            using (connection.Lock())
            {
                return action(connection);
            }
        }

        /// <summary>
        /// Like <see cref="RunLocked{T}"/>, on a thread-pool thread.
        /// </summary>
        public Task<T> RunLockedAsync<T>(Func<SQLiteConnection, T> action)
        {
            return Task.Run(() => RunLocked(action));
        }
    }
}
