using System;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Utils.SqlLogger
{
    /// <summary>
    /// Stores every log entry as a <see cref="SqlLogEntry"/> row. Entries are written one after
    /// another in the background; an entry that cannot be written (e.g. before the table exists)
    /// is dropped without reaching the caller.
    /// </summary>
    public class SqlLogWriter : ILogWriter
    {
        private readonly SQLiteAsyncConnectionExt _connection;
        private readonly object _lock = new object();
        private Task _last = Task.CompletedTask;

        public SqlLogWriter(SQLiteAsyncConnectionExt connection)
        {
            _connection = connection.NotNull(nameof(connection));
        }

        public void Write(LogSeverity severity, string message, DateTime timestamp)
        {
            var entry = new SqlLogEntry { Timestamp = timestamp, Severity = severity, Message = message };
            lock (_lock)
            {
                _last = _last.ContinueWith(_ => Insert(entry), TaskScheduler.Default);
            }
        }

        private void Insert(SqlLogEntry entry)
        {
            try
            {
                _connection.RunLocked(c => c.Insert(entry));
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning($"Log entry dropped: {e.Message}");
            }
        }
    }
}
