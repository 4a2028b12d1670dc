/*
 * Adapts one ISyncSaveToDatabaseWorker to the TaskFunction pipeline. Execute runs the worker with
 * the same cancellation token and progress reporter, then returns that same worker as its result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using ProgressState = Prinonor.ContentModel.Progress.ProgressState;

namespace BelviNix.Core.Services.Sync
{
    public class SyncSaveToDatabaseTask : TaskFunction<ISyncSaveToDatabaseWorker, ISyncSaveToDatabaseWorker>
    {
        protected override async Task<ISyncSaveToDatabaseWorker> Execute(
            ISyncSaveToDatabaseWorker parameter,
            CancellationToken ct,
            IProgress<ProgressState> progress)
        {
            await parameter.Execute(ct, progress)
                .AnyContext();
            return parameter;
        }
    }
}
