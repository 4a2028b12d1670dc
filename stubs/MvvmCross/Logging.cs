// Stand-in for MvvmCross (not served by NuGet here): only the members this project calls.
// The log provider: Serilog (writes to Serilog.Log.Logger), console (standard error) or none.
using System;
using Serilog.Events;

namespace MvvmCross.Logging
{
    public enum MvxLogProviderType
    {
        None,
        Console,
        Serilog
    }

    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public interface IMvxLog
    {
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(string name);
        IMvxLog GetLogFor<T>();
    }

    /// <summary>
    /// Serilog: writes through the global Serilog logger as it is at the time of each write.
    /// Console: standard error. None: nowhere.
    /// </summary>
    public class MvxLogProvider : IMvxLogProvider
    {
        private readonly MvxLogProviderType _type;

        public MvxLogProvider(MvxLogProviderType type)
        {
            _type = type;
        }

        public IMvxLog GetLogFor<T>() => GetLogFor(typeof(T).Name);

        public IMvxLog GetLogFor(string name) => new TypedLog(_type, name);

        private class TypedLog : IMvxLog
        {
            private readonly MvxLogProviderType _type;
            private readonly string _name;

            public TypedLog(MvxLogProviderType type, string name)
            {
                _type = type;
                _name = name;
            }

            public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
            {
                if (messageFunc == null || _type == MvxLogProviderType.None)
                {
                    return true;
                }
                var message = formatParameters != null && formatParameters.Length > 0 ? string.Format(messageFunc(), formatParameters) : messageFunc();
                if (_type == MvxLogProviderType.Console)
                {
                    Console.Error.WriteLine($"[{logLevel}] {_name}: {message}{(exception == null ? string.Empty : Environment.NewLine + exception)}");
                    return true;
                }
                var level = logLevel switch
                {
                    MvxLogLevel.Trace => LogEventLevel.Verbose,
                    MvxLogLevel.Debug => LogEventLevel.Debug,
                    MvxLogLevel.Info => LogEventLevel.Information,
                    MvxLogLevel.Warn => LogEventLevel.Warning,
                    MvxLogLevel.Error => LogEventLevel.Error,
                    _ => LogEventLevel.Fatal
                };
                Serilog.Log.Logger.Write(level, exception, "{MvxLogName:l}: {Message:l}", _name, message);
                return true;
            }
        }
    }

    /// <summary>
    /// The stand-in's own warnings: through the registered IMvxLogProvider, else to standard error.
    /// </summary>
    internal static class MvxInternalLog
    {
        public static void Warn(string message, Exception exception = null)
        {
            var provider = Mvx.IoCProvider.TryResolve<IMvxLogProvider>(out var registered) ? registered : new MvxLogProvider(MvxLogProviderType.Console);
            provider.GetLogFor("MvvmCross").Log(MvxLogLevel.Warn, () => message, exception);
        }
    }
}
