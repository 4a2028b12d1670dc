// Stand-in for the Serilog sink that writes to the Android log: each event becomes one
// Android-log-like line on standard error, "D/<SourceContext>: message [exception]".
using System;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    /// <summary>
    /// Registered through LoggerSinkConfiguration.Sink; Emit writes under one static lock so lines
    /// from concurrent events of this sink do not interleave, with line breaks turned into spaces.
    /// </summary>
    public static class AndroidLogExtensions
    {
        public static LoggerConfiguration AndroidLog(this LoggerSinkConfiguration sinkConfiguration)
        {
            return sinkConfiguration.Sink(new AndroidLogSink());
        }

        private class AndroidLogSink : ILogEventSink
        {
            private static readonly object _lock = new object();

            public void Emit(LogEvent logEvent)
            {
                var tag = logEvent.Properties.TryGetValue("SourceContext", out var value) && value is ScalarValue scalar
                    ? scalar.Value?.ToString()
                    : "Serilog";
                var line = $"{"VDIWEF"[(int)logEvent.Level]}/{tag}: {logEvent.RenderMessage()}";
                if (logEvent.Exception != null)
                {
                    line += $" [{logEvent.Exception.GetType().Name}: {logEvent.Exception.Message}]";
                }
                lock (_lock)
                {
                    Console.Error.WriteLine(line.Replace("\r", "").Replace("\n", " "));
                }
            }
        }
    }
}
