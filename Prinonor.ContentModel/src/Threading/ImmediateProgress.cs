/*
 * ImmediateProgress invokes its action synchronously on the reporting thread. NoopProgress is a
 * single shared instance that discards every report, and TaskListVisitor recognises it to skip
 * progress aggregation.
 */
using System;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    public class ImmediateProgress<T> : IProgress<T>
    {
        private readonly Action<T> _action;
        public ImmediateProgress(Action<T> action)
        {
            _action = action;
        }

        public void Report(T value)
        {
            _action.Invoke(value);
        }
    }

    class NoopProgress : IProgress<ProgressState>
    {
        private static readonly NoopProgress Instance = new NoopProgress();
        public static IProgress<ProgressState> Get => Instance;
        public void Report(ProgressState value)
        {
            // no nothing
        }
    }
}
