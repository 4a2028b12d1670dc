using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Schema;

namespace Prinonor.Common.Sqlite.Services
{
    public interface IDatabaseConnectionService
    {
        /// <summary>
        /// The main database's connection, null until <see cref="SetupConnection"/> opened it.
        /// </summary>
        SQLiteAsyncConnectionExt MainConnection { get; }

        /// <summary>
        /// Opens (creating the file if needed) the main database, or the labelled one; an already
        /// open connection is returned as it is.
        /// </summary>
        SQLiteAsyncConnectionExt SetupConnection(string label = null);

        /// <summary>
        /// The open connection with this label, or null.
        /// </summary>
        SQLiteAsyncConnectionExt GetConnectionByLabel(string label);

        /// <summary>
        /// Closes the labelled connection and forgets it; an unknown label is ignored.
        /// </summary>
        void CloseConnection(string label);

        /// <summary>
        /// Applies the schema to the open main (no label) or labelled connection.
        /// </summary>
        Task ApplySchema(ISchemaManager schemaManager, string label = null);
    }

    public class DatabaseConnectionService : IDatabaseConnectionService
    {
        private const string MainKey = "";

        private readonly IDatabaseConfiguration _configuration;
        private readonly Dictionary<string, SQLiteAsyncConnectionExt> _connections = new Dictionary<string, SQLiteAsyncConnectionExt>();

        public DatabaseConnectionService(IDatabaseConfiguration configuration)
        {
            _configuration = configuration.NotNull(nameof(configuration));
        }

        public SQLiteAsyncConnectionExt MainConnection => GetConnectionByLabel(null);

        public SQLiteAsyncConnectionExt SetupConnection(string label = null)
        {
            lock (_connections)
            {
                if (!_connections.TryGetValue(label ?? MainKey, out var connection))
                {
                    connection = new SQLiteAsyncConnectionExt(_configuration.GetDatabasePath(label));
                    _connections[label ?? MainKey] = connection;
                }
                return connection;
            }
        }

        public SQLiteAsyncConnectionExt GetConnectionByLabel(string label)
        {
            lock (_connections)
            {
                return _connections.TryGetValue(label ?? MainKey, out var connection) ? connection : null;
            }
        }

        public void CloseConnection(string label)
        {
            SQLiteAsyncConnectionExt connection;
            lock (_connections)
            {
                if (!_connections.Remove(label ?? MainKey, out connection))
                {
                    return;
                }
            }
            // Waited for, so reopening the same file right after gets a fresh connection.
            connection.CloseAsync().GetAwaiter().GetResult();
        }

        public async Task ApplySchema(ISchemaManager schemaManager, string label = null)
        {
            schemaManager.RequiresNotNull(nameof(schemaManager));
            var connection = GetConnectionByLabel(label)
                ?? throw new InvalidOperationException($"No open connection for database '{label ?? "main"}'");
            await schemaManager.Apply(connection).AnyContext();
        }
    }
}
