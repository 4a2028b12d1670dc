using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace Prinonor.Common.Sqlite.Schema
{
    public interface ISchemaManager
    {
        /// <summary>
        /// Creates the model tables and migrates the database to the target schema version.
        /// </summary>
        Task Apply(SQLiteAsyncConnectionExt connection);
    }

    /// <summary>
    /// Creates one table per model type (adding columns the model gained to existing tables) and
    /// keeps the schema version in <c>PRAGMA user_version</c>. A database that had no tables yet
    /// is created at <see cref="TargetSchemaVersion"/> without migrations; an existing one runs the
    /// <see cref="Migrator"/>'s migrations from its stored version (at least the start version) up
    /// to the target.
    /// </summary>
    public class SchemaManager : ISchemaManager
    {
        private readonly IReadOnlyList<Type> _modelTypes;

        public uint StartSchemaVersion { get; }

        public uint TargetSchemaVersion { get; set; }

        public PartialMigrator Migrator { get; set; }

        public SchemaManager(IEnumerable<Type> modelTypes, uint startVersion)
        {
            _modelTypes = modelTypes.NotNull(nameof(modelTypes)).ToList();
            StartSchemaVersion = startVersion;
            TargetSchemaVersion = startVersion;
        }

        public virtual async Task Apply(SQLiteAsyncConnectionExt connection)
        {
            connection.RequiresNotNull(nameof(connection));
            var isNew = await connection.ExecuteScalarAsync<int>("SELECT count(*) FROM sqlite_master WHERE type = ?", "table").AnyContext() == 0;
            foreach (var type in _modelTypes)
            {
                await CreateTable(connection, type).AnyContext();
            }

            var current = Math.Max(await GetUserVersion(connection).AnyContext(), StartSchemaVersion);
            if (!isNew && current >= TargetSchemaVersion)
            {
                return;
            }
            if (!isNew && Migrator != null)
            {
                await Migrator.Migrate(connection, current, TargetSchemaVersion).AnyContext();
            }
            await SetUserVersion(connection, TargetSchemaVersion).AnyContext();
        }

        internal static async Task<uint> GetUserVersion(SQLiteAsyncConnectionExt connection)
        {
            return (uint)await connection.ExecuteScalarAsync<long>("PRAGMA user_version").AnyContext();
        }

        /// <summary>
        /// PRAGMA takes no parameters; the value is an integer formatted here.
        /// </summary>
        internal static Task SetUserVersion(SQLiteAsyncConnectionExt connection, uint version)
        {
            return connection.ExecuteAsync("PRAGMA user_version = " + version.ToString(CultureInfo.InvariantCulture));
        }

        private static Task CreateTable(SQLiteAsyncConnectionExt connection, Type type)
        {
            var mapping = connection.GetMapping(type);
            var keys = mapping.Columns.Where(c => c.IsPK).ToList();
            if (keys.Count <= 1)
            {
                return connection.CreateTableAsync(type);
            }
            return connection.RunLockedAsync(c => CreateCompositeKeyTable(c, mapping, keys));
        }

        /// <summary>
        /// sqlite-net declares every key column "primary key", which SQLite rejects for more than
        /// one; this writes a table-level composite key instead.
        /// </summary>
        private static int CreateCompositeKeyTable(SQLiteConnection connection, TableMapping mapping, List<TableMapping.Column> keys)
        {
            var table = Quote(mapping.TableName);
            var existing = connection.GetTableInfo(mapping.TableName);
            if (existing.Count == 0)
            {
                var columns = mapping.Columns.Select(c => ColumnDeclaration(connection, c) + (c.IsNullable ? "" : " NOT NULL"));
                var key = string.Join(", ", keys.Select(k => Quote(k.Name)));
                return connection.Execute($"CREATE TABLE IF NOT EXISTS {table} ({string.Join(", ", columns)}, PRIMARY KEY ({key}))");
            }

            // Added columns stay nullable: SQLite cannot add a NOT NULL column without a default.
            foreach (var column in mapping.Columns.Where(c => !existing.Any(e => string.Equals(e.Name, c.Name, StringComparison.OrdinalIgnoreCase))))
            {
                connection.Execute($"ALTER TABLE {table} ADD COLUMN {ColumnDeclaration(connection, column)}");
            }
            return 0;
        }

        private static string ColumnDeclaration(SQLiteConnection connection, TableMapping.Column column)
        {
            var declaration = Quote(column.Name) + " " + Orm.SqlType(column, connection.StoreDateTimeAsTicks, connection.StoreTimeSpanAsTicks);
            return string.IsNullOrEmpty(column.Collation) ? declaration : declaration + " COLLATE " + column.Collation;
        }

        private static string Quote(string name) => "\"" + name + "\"";
    }
}
