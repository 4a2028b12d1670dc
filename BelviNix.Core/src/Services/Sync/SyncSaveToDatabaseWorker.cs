/*
 * Writes one downloaded list of transfer entities into SQLite. Execute routes each entity by its
 * Codtr: entities whose code equals the deletion code are queued for deletion, and all others for
 * insert-or-replace. Both streams are then flushed, deletes first. Progress is reported in three
 * steps: one after routing and one after each flush.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Utils.Batch;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using ProgressState = Prinonor.ContentModel.Progress.ProgressState;

namespace BelviNix.Core.Services.Sync
{
    public class SyncSaveToDatabaseWorker<T, TId> : ISyncSaveToDatabaseWorker
        where T : ITransferEntity<TId>
    {
        private readonly System.Collections.Generic.List<T> _data;
        private readonly string _deletionCode;
        private readonly SyncParameter _syncParameter;

        public SyncSaveToDatabaseWorker(
            SyncParameter syncParameter,
            System.Collections.Generic.List<T> data,
            string deletionCode)
        {
            _syncParameter = syncParameter.NotNull();
            _data = data.NotNull();
            _deletionCode = deletionCode.NotNull();
        }

        public async Task Execute(CancellationToken ct, IProgress<ProgressState> progress)
        {
            // Three steps, matching the three Next calls below.
            var steps = new SteppedProgress(3, progress);
            steps.Start();

            IStreamedSqlOperation<T> delete = CreateDeleteCommand();
            var save = new SqlStreamedInsert<T>(_syncParameter.Connection, InsertType.InsertOrReplace);

            foreach (T entity in _data)
            {
                // ReSharper disable once PossibleNullReferenceException
                await (entity.Codtr == _deletionCode
                            ? delete
                            : save)
                    .Push(entity)
                    .AnyContext();
            }

            steps.Next();
            // Flushing writes whatever the stream still holds. Deletes go first, then the
            // insert-or-replace rows.
            await delete.Flush()
                .AnyContext();

            steps.Next();
            await save.Flush()
                .AnyContext();

            steps.Next();
        }

        /// <summary>
        /// Picks the delete strategy from the table mapping. A table with two key columns gives a
        /// count of 2 and a composite-key delete, while a table with one key column uses the plain
        /// delete.
        /// </summary>
        private IStreamedSqlOperation<T> CreateDeleteCommand()
        {
            var primaryKeyCount = _syncParameter.Connection.GetMapping<T>()
                .Columns.Count(c => c.IsPK);

            if (primaryKeyCount > 1)
            {
                return new SqlStreamedDeleteCompositePrimaryKey<T>(_syncParameter.Connection);
            }

            return new SqlStreamedDelete<T>(_syncParameter.Connection);
        }
    }
}
