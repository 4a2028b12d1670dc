using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Prinonor.Common.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Awaits without returning to the captured context.
        /// </summary>
        public static ConfiguredTaskAwaitable AnyContext(this Task task)
        {
            return task.ConfigureAwait(false);
        }

        public static ConfiguredTaskAwaitable<T> AnyContext<T>(this Task<T> task)
        {
            return task.ConfigureAwait(false);
        }

        public static ConfiguredValueTaskAwaitable<T> AnyContext<T>(this ValueTask<T> task)
        {
            return task.ConfigureAwait(false);
        }

        /// <summary>
        /// Lets the task run on without awaiting it; a failure is written to the trace instead of
        /// going unobserved.
        /// </summary>
        public static async void FireAndForget(this Task task)
        {
            try
            {
                await task.AnyContext();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.ToString());
            }
        }
    }
}
