/*
 * Untyped base for task functions, which lets a chain hold stages with different input and output
 * types in one list.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    public abstract class TaskFunction
    {
        internal abstract Task<object> RunUnsafe(object parameter, CancellationToken ct, IProgress<ProgressState> progress);
    }
}
