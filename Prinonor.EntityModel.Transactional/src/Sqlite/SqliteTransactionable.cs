using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.Transactional;

namespace Prinonor.EntityModel.Sqlite.Transactional
{
    /// <summary>
    /// Runs work in SQLite transactions (BEGIN, COMMIT or ROLLBACK), one at a time per database
    /// file: connections to the same file share one SQLite connection and so one transaction.
    /// A <see cref="RunInTransaction{T}"/> call made from inside a running transaction on the same
    /// async flow runs inline in that transaction.
    /// </summary>
    public class SqliteTransactionable : ITransactionable
    {
        private static readonly ConcurrentDictionary<string, Gate> _gates = new ConcurrentDictionary<string, Gate>(StringComparer.Ordinal);

        private readonly SQLiteAsyncConnectionExt _connection;
        private readonly Gate _gate;

        public SqliteTransactionable(SQLiteAsyncConnectionExt connection)
        {
            _connection = connection.NotNull(nameof(connection));
            _gate = _gates.GetOrAdd(connection.DatabasePath, _ => new Gate());
        }

        /// <summary>
        /// Waits until no other transaction runs on this database, then begins one. The returned
        /// transaction must be committed, rolled back or disposed (disposing rolls back).
        /// </summary>
        public async Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken = default)
        {
            var releaser = await _gate.Lock.LockAsync(cancellationToken).AsTask().AnyContext();
            try
            {
                await _connection.ExecuteAsync("BEGIN").AnyContext();
            }
            catch
            {
                releaser.Dispose();
                throw;
            }
            return new SqliteTransaction(_connection, releaser);
        }

        public Task RunInTransaction(Func<Task> action)
        {
            action.RequiresNotNull(nameof(action));
            return RunInTransaction(async () =>
            {
                await action().AnyContext();
                return true;
            });
        }

        /// <summary>
        /// Commits when the action completes and rolls back when it throws, rethrowing its exception.
        /// </summary>
        public async Task<T> RunInTransaction<T>(Func<Task<T>> action)
        {
            action.RequiresNotNull(nameof(action));
            if (_gate.Current.Value?.IsActive == true)
            {
                return await action().AnyContext();
            }

            using (var transaction = (SqliteTransaction)await BeginTransactionAsync().AnyContext())
            {
                _gate.Current.Value = transaction;
                T result;
                try
                {
                    result = await action().AnyContext();
                }
                catch
                {
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception rollbackError)
                    {
                        Logger.Warning($"Rollback on {_connection.DatabasePath} failed: {rollbackError.Message}");
                    }
                    throw;
                }
                transaction.Commit();
                return result;
            }
        }

        private sealed class Gate
        {
            public readonly AsyncLock Lock = new AsyncLock();
            public readonly AsyncLocal<SqliteTransaction> Current = new AsyncLocal<SqliteTransaction>();
        }

        private sealed class SqliteTransaction : BaseTransaction
        {
            private readonly SQLiteAsyncConnectionExt _connection;
            private IDisposable _releaser;

            public SqliteTransaction(SQLiteAsyncConnectionExt connection, IDisposable releaser)
            {
                _connection = connection;
                _releaser = releaser;
            }

            public bool IsActive => Volatile.Read(ref _releaser) != null;

            protected override void DoCommit() => Finish("COMMIT");

            protected override void DoRollback() => Finish("ROLLBACK");

            private void Finish(string statement)
            {
                try
                {
                    _connection.RunLocked(c => c.Execute(statement));
                }
                catch when (statement == "COMMIT")
                {
                    // A failed COMMIT leaves the transaction open; end it so the connection is usable.
                    try
                    {
                        _connection.RunLocked(c => c.Execute("ROLLBACK"));
                    }
                    catch (Exception e)
                    {
                        Logger.Warning($"Rollback after failed commit on {_connection.DatabasePath} failed: {e.Message}");
                    }
                    throw;
                }
                finally
                {
                    Interlocked.Exchange(ref _releaser, null)?.Dispose();
                }
            }
        }
    }
}
