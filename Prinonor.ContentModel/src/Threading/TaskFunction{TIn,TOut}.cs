/*
 * Subclasses implement Execute. Run substitutes the no-op sink for a null progress, so Execute
 * never receives null. The sealed RunUnsafe casts the object input to TIn and returns the result
 * as an object for untyped callers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    public abstract class TaskFunction<TIn, TOut> : TaskFunction
    {
        protected abstract Task<TOut> Execute(TIn parameter, CancellationToken ct, IProgress<ProgressState> progress);

        public Task<TOut> Run(TIn parameter, CancellationToken ct = default(CancellationToken), IProgress<ProgressState> progress = null)
            => Execute(parameter, ct, progress ?? NoopProgress.Get);

        internal sealed override async Task<object> RunUnsafe(object parameter, CancellationToken ct, IProgress<ProgressState> progress)
            => await Run((TIn) parameter, ct, progress);
    }
}
