/*
 * Provides static logging: each call takes the local time, sends the message to Serilog's global
 * logger and then to every writer registered through AddWriter. The writer list is an array that
 * is replaced as a whole under a lock, so Write reads it without locking and walks a snapshot that
 * later adds or removes don't disturb. The log view compares LogSeverity values as ints, so the
 * enum's order matters.
 */
using System;
using System.Linq;
using System.Threading;
using Serilog.Events;

namespace Prinonor.Common.Debugging
{
    public enum LogSeverity
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Receives every entry written through <see cref="Logger"/>.
    /// </summary>
    public interface ILogWriter
    {
        void Write(LogSeverity severity, string message, DateTime timestamp);
    }

    /// <summary>
    /// Writes each entry to Serilog's global logger and to every registered writer. A failing
    /// writer never reaches the caller.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// Never changed in place, only replaced, which lets Write read it without the lock.
        /// </summary>
        private static ILogWriter[] _writers = new ILogWriter[0];

        public static void AddWriter(ILogWriter writer)
        {
            writer.RequiresNotNull(nameof(writer));
            lock (_lock)
            {
                // Adding the same writer twice means it is written to twice.
                _writers = _writers.Append(writer).ToArray();
            }
        }

        public static void RemoveWriter(ILogWriter writer)
        {
            lock (_lock)
            {
                // Removes every occurrence of that instance; a writer that was never added leaves
                // the list as it is.
                _writers = _writers.Where(w => !ReferenceEquals(w, writer)).ToArray();
            }
        }

        public static void Trace(string message) => Write(LogSeverity.Trace, message);

        public static void Debug(string message) => Write(LogSeverity.Debug, message);

        public static void Info(string message) => Write(LogSeverity.Info, message);

        public static void Warning(string message) => Write(LogSeverity.Warning, message);

        public static void Error(string message) => Write(LogSeverity.Error, message);

        private static void Write(LogSeverity severity, string message)
        {
            // Taken once, so every writer gets the same timestamp however slow the earlier ones
            // are.
            var timestamp = DateTime.Now;
            // The message is passed as a property so braces in it are not read as a template.
            Serilog.Log.Logger.Write(ToLevel(severity), "{Message:l}", message);
            foreach (var writer in Volatile.Read(ref _writers))
            {
                try
                {
                    writer.Write(severity, message, timestamp);
                }
                catch (Exception e)
                {
                    // Reported through System.Diagnostics rather than Logger, and the loop goes on
                    // with the next writer.
                    System.Diagnostics.Trace.TraceError($"Log writer {writer.GetType().Name} failed: {e}");
                }
            }
        }

        private static LogEventLevel ToLevel(LogSeverity severity)
        {
            switch (severity)
            {
                case LogSeverity.Trace:
                    return LogEventLevel.Verbose;
                case LogSeverity.Debug:
                    return LogEventLevel.Debug;
                case LogSeverity.Info:
                    return LogEventLevel.Information;
                case LogSeverity.Warning:
                    return LogEventLevel.Warning;
                // Error, and any value outside the enum, maps to Error.
                default:
                    return LogEventLevel.Error;
            }
        }
    }
}
