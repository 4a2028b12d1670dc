using System;
using System.Diagnostics;

namespace Prinonor.Common.Debugging
{
    /// <summary>
    /// Measures the time until Dispose and logs it at Debug level: <c>using (new StopwatchUtils("Load")) { ... }</c>.
    /// </summary>
    public sealed class StopwatchUtils : IDisposable
    {
        private readonly string _label;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private bool _disposed;

        public StopwatchUtils(string label)
        {
            _label = label;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _stopwatch.Stop();
            _stopwatch.TraceStopwatch(_label);
        }
    }

    public static class StopwatchExtensions
    {
        /// <summary>
        /// Logs the label with the stopwatch's elapsed time at Debug level; the stopwatch keeps
        /// running.
        /// </summary>
        public static void TraceStopwatch(this Stopwatch stopwatch, string label)
        {
            stopwatch.RequiresNotNull(nameof(stopwatch));
            Logger.Debug($"{label}: {stopwatch.ElapsedMilliseconds} ms");
        }
    }
}
