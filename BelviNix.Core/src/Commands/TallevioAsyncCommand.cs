/*
 * Wraps the MvvmCross async commands so that any exception thrown by the executed delegate is
 * caught and logged. The plain and generic commands share RunLogged, so the returned task never
 * faults.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;

namespace BelviNix.Core.Commands
{
    /// <summary>
    /// Async command whose failure is written to the log instead of ending the app.
    /// </summary>
    public class TallevioAsyncCommand : MvxAsyncCommand
    {
        public TallevioAsyncCommand(Func<Task> execute) : base(() => RunLogged(execute))
        {
        }

        internal static async Task RunLogged(Func<Task> execute)
        {
            try
            {
                await execute().AnyContext();
            }
            catch (Exception e)
            {
                // e.ToString() keeps type, message and stack trace. After logging, the task
                // completes normally, and this includes cancellation exceptions.
                Logger.Error($"Command failed: {e}");
            }
        }
    }

    public class TallevioAsyncCommand<T> : MvxAsyncCommand<T>
    {
        public TallevioAsyncCommand(Func<T, Task> execute) : base(parameter => TallevioAsyncCommand.RunLogged(() => execute(parameter)))
        {
        }
    }
}
