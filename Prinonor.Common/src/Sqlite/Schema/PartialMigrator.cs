using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Schema
{
    /// <summary>
    /// One migration step, bringing the schema from the previous version to <see cref="TargetVersion"/>.
    /// Implementations need a public parameterless constructor.
    /// </summary>
    public interface IPartialMigration
    {
        uint TargetVersion { get; }

        Task Migrate(SQLiteAsyncConnectionExt connection);
    }

    /// <summary>
    /// Runs the <see cref="IPartialMigration"/> classes found in an assembly in the order of their
    /// target versions, storing the schema version after each.
    /// </summary>
    public class PartialMigrator
    {
        private readonly IReadOnlyList<IPartialMigration> _migrations;

        public PartialMigrator(Assembly assembly)
        {
            assembly.RequiresNotNull(nameof(assembly));
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            _migrations = types
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IPartialMigration).IsAssignableFrom(t))
                .Select(t => (IPartialMigration)Activator.CreateInstance(t))
                .OrderBy(m => m.TargetVersion)
                .ToList();
        }

        /// <summary>
        /// Runs the migrations with currentVersion &lt; TargetVersion &lt;= targetVersion.
        /// </summary>
        public async Task Migrate(SQLiteAsyncConnectionExt connection, uint currentVersion, uint targetVersion)
        {
            foreach (var migration in _migrations.Where(m => m.TargetVersion > currentVersion && m.TargetVersion <= targetVersion))
            {
                Logger.Info($"Migrating {connection.DatabasePath} to schema version {migration.TargetVersion} ({migration.GetType().Name})");
                await migration.Migrate(connection).AnyContext();
                await SchemaManager.SetUserVersion(connection, migration.TargetVersion).AnyContext();
            }
        }
    }
}
