using System;
using System.IO;

namespace Prinonor.Common.Sqlite.Configurations
{
    public interface IDatabaseConfiguration
    {
        /// <summary>
        /// The folder holding all database files.
        /// </summary>
        string DatabaseFolder { get; }

        /// <summary>
        /// The full path of the main database (no label) or of the database with the given label.
        /// </summary>
        string GetDatabasePath(string label = null);
    }

    /// <summary>
    /// Keeps the databases directly in the given folder: the main one as "main.db3", a labelled
    /// one as "user_&lt;label&gt;.db3" (label "42" gives "user_42.db3").
    /// </summary>
    public class DatabaseConfiguration : IDatabaseConfiguration
    {
        public const string MainDatabaseFileName = "main.db3";

        public string DatabaseFolder { get; }

        public DatabaseConfiguration(string baseFolder)
        {
            SimpleContracts.Requires(!string.IsNullOrWhiteSpace(baseFolder), "A database folder is required");
            DatabaseFolder = Path.GetFullPath(baseFolder);
            Directory.CreateDirectory(DatabaseFolder);
        }

        public string GetDatabasePath(string label = null)
        {
            if (label == null)
            {
                return Path.Combine(DatabaseFolder, MainDatabaseFileName);
            }

            SimpleContracts.Requires(label.Length > 0 && label.IndexOfAny(Path.GetInvalidFileNameChars()) < 0,
                $"'{label}' cannot be part of a file name");
            return Path.Combine(DatabaseFolder, $"user_{label}.db3");
        }
    }
}
