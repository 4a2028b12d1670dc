/*
 * Opens the main database lazily and keeps at most one staff user database open at a time,
 * applying the matching schema whenever it sets up a new connection. MainConnection sets up the
 * connection on first use. It creates the transaction wrapper, applies the main schema and then
 * adds a SQL log writer. The RunInMainTransaction overloads call it first so the wrapper exists
 * before they use it. UserConnection swaps the open user database when a different staff id is
 * requested. DbConnection bundles a staff id with its connection and transaction wrapper, so
 * callers run work without touching the provider.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Services;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using Prinonor.EntityModel.Sqlite.Transactional;
using Nito.AsyncEx;

namespace BelviNix.Core.Services.Database
{
    public class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Separate locks let main-database setup and user-database switching proceed without
        /// blocking each other.
        /// </summary>
        private readonly AsyncLock _mainConnectionLock = new AsyncLock();
        private readonly AsyncLock _activeUserConnectionLock = new AsyncLock();
        private readonly IDatabaseConnectionService _databaseProvider;
        private readonly IAppSchemaManager _appSchemaManager;

        /// <summary>
        /// Created only when MainConnection sets up a fresh main connection; both
        /// RunInMainTransaction overloads read it.
        /// </summary>
        private SqliteTransactionable _mainTransactionable;
        private DbConnection _userConnection;

        public DatabaseService([Asserted] IDatabaseConnectionService databaseProvider, [Asserted] IAppSchemaManager appSchemaManager)
        {
            _databaseProvider = databaseProvider;
            _appSchemaManager = appSchemaManager;
        }

        public async Task<SQLiteAsyncConnectionExt> MainConnection()
        {
            // The lock makes concurrent first callers wait, so only one of them sets up the
            // connection and schema.
            using (await _mainConnectionLock.LockAsync())
            {
                var connection = _databaseProvider.MainConnection;
                if (connection == null)
                {
                    connection = _databaseProvider.SetupConnection();
                    _mainTransactionable = new SqliteTransactionable(connection);
                    // The schema is applied before the log writer is added, so the log table
                    // exists before anything is written to it.
                    await _databaseProvider.ApplySchema(_appSchemaManager.MainManager).AnyContext();
                    // From now on log entries also go to the main database's log table.
                    Logger.AddWriter(new SqlLogWriter(connection));
                }

                return connection;
            }
        }

        public async Task RunInMainTransaction(Func<SQLiteAsyncConnectionExt, Task> action)
        {
            // MainConnection is awaited first so setup has run before the transaction wrapper is
            // used.
            var connection = await MainConnection().AnyContext();
            await _mainTransactionable.RunInTransaction(() => action(connection)).AnyContext();
        }

        public async Task<T> RunInMainTransaction<T>(Func<SQLiteAsyncConnectionExt, Task<T>> action)
        {
            var connection = await MainConnection().AnyContext();
            return await _mainTransactionable.RunInTransaction(() => action(connection)).AnyContext();
        }

        /// <summary>
        /// Returns the cached DbConnection when the staff id matches. Otherwise it closes the
        /// current one and opens the database labelled with the id's decimal text, for example
        /// staff 42 uses label "42".
        /// </summary>
        public async Task<DbConnection> UserConnection(long staffId)
        {
            SimpleContracts.RequiresNotNull(staffId, nameof(staffId));
            using (await _activeUserConnectionLock.LockAsync())
            {
                if (_userConnection?.StaffId == staffId)
                {
                    return _userConnection;
                }

                if (_userConnection != null)
                {
                    // The previous staff's database is closed by its own label, so only one user
                    // database stays open through this service.
                    _databaseProvider.CloseConnection(_userConnection.StaffId.ToString());
                }

                var sLabel = staffId.ToString();
                var connection = _databaseProvider.GetConnectionByLabel(sLabel);
                // A connection the provider already holds for this label is taken as it is.
                if (connection == null)
                {
                    connection = _databaseProvider.SetupConnection(sLabel);
                    await _databaseProvider.ApplySchema(_appSchemaManager.UserManager, sLabel).AnyContext();
                }
                // A new transaction wrapper is built even when the provider already held the
                // connection for this label.
                var transactionable = new SqliteTransactionable(connection);
                _userConnection = new DbConnection(staffId, connection, transactionable);

                return _userConnection;
            }
        }

        /// <summary>
        /// Closes the connection only when it belongs to the given staff id; for any other id
        /// nothing changes. Returns an already completed task.
        /// </summary>
        public Task CloseUserConnection(long staffId)
        {
            if (_userConnection != null && _userConnection.StaffId == staffId)
            {
                _databaseProvider.CloseConnection(staffId.ToString());
                _userConnection = null;
            }

            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Immutable bundle of a staff id, that staff's connection and the transaction wrapper created
    /// for it in UserConnection.
    /// </summary>
    public sealed class DbConnection
    {
        public long StaffId { get; }
        public SQLiteAsyncConnectionExt Connection { get; }
        public SqliteTransactionable Transactionable { get; }

        public DbConnection(long staffId, SQLiteAsyncConnectionExt connection, SqliteTransactionable userTransactionable)
        {
            StaffId = staffId;
            Connection = connection;
            Transactionable = userTransactionable;
        }

        /// <summary>
        /// Runs the action inside this connection's transaction wrapper, passing in the bundled
        /// connection.
        /// </summary>
        public Task RunInTransaction(Func<SQLiteAsyncConnectionExt, Task> action)
        {
            return Transactionable.RunInTransaction(() => action(Connection));
        }

        public Task<T> RunInTransaction<T>(Func<SQLiteAsyncConnectionExt, Task<T>> action)
        {
            return Transactionable.RunInTransaction(() => action(Connection));
        }
    }
}
