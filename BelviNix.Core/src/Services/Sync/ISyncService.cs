/*
 * Declares how synchronization is started and reported: RequestSynchronization hands back a
 * SyncProgress at once rather than a task, and the delegates and the worker contract report
 * progress as ProgressState values or text keys.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;

namespace BelviNix.Core.Services.Sync
{
    public interface ISyncService
    {
        SyncProgress RequestSynchronization();
    }

    public delegate void ProgressChangedEvent(ProgressState progress);

    public delegate void ProgressTextKeyChangedEvent(string textKey);

    public interface ISyncSettings
    {
    }

    /// <summary>
    /// Saves one downloaded list to the staff database.
    /// </summary>
    public interface ISyncSaveToDatabaseWorker
    {
        Task Execute(CancellationToken ct, IProgress<ProgressState> progress);
    }
}
