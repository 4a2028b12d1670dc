using System;
using Prinonor.Common.Debugging;
using SQLite;

namespace Prinonor.Common.Sqlite.Utils.SqlLogger
{
    /// <summary>
    /// One log entry stored in the database by <see cref="SqlLogWriter"/>.
    /// </summary>
    public class SqlLogEntry
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public DateTime Timestamp { get; set; }

        public LogSeverity Severity { get; set; }

        public string Message { get; set; }
    }
}
