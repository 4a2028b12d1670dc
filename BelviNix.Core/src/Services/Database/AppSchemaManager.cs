/*
 * Builds the two schema managers the app applies to its databases: one for the shared main
 * database (settings, SQL log entries, backend data, active staff) and one for each staff member's
 * user database (assessments, clients, staff). Both managers are created once in the constructor
 * and are exposed as read-only properties. Each targets its own schema version and gets a
 * PartialMigrator that scans this assembly.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Schema;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using BelviNix.Core.DatabaseMigration.Staff;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.Main;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Services.Database
{
    public class AppSchemaManager : IAppSchemaManager
    {
        /// <summary>
        /// Main and user schema versions are independent; each is set only on its own manager as
        /// TargetSchemaVersion.
        /// </summary>
        private const uint MainSchemaVersion = 1;
        private const uint UserSchemaVersion = 1;

        public ISchemaManager MainManager { get; }
        public ISchemaManager UserManager { get; }

        public AppSchemaManager()
        {
            MainManager = CreateMainManager();
            UserManager = CreateUserManager();
        }

        private ISchemaManager CreateMainManager()
        {
            return new SchemaManager(GetMainModelTypes(), 0)
            {
                Migrator = new PartialMigrator(typeof(AppSchemaManager).Assembly),
                TargetSchemaVersion = MainSchemaVersion
            };
        }

        private static IEnumerable<Type> GetMainModelTypes()
        {
            return new List<Type>
            {
                typeof(DbAppSettings),
                typeof(SqlLogEntry),
                typeof(DbBackendData),
                typeof(DbActiveStaff)
            };
        }

        private ISchemaManager CreateUserManager()
        {
            // User databases use StaffSchemaManager instead of the plain SchemaManager but share
            // the same assembly-scanning migrator type.
            return new StaffSchemaManager(GetUserModelTypes(), 0)
            {
                Migrator = new PartialMigrator(typeof(AppSchemaManager).Assembly),
                TargetSchemaVersion = UserSchemaVersion
            };
        }

        private static IEnumerable<Type> GetUserModelTypes()
        {
            return new List<Type>
            {
                typeof(RaiAssessment),
                typeof(Client),
                typeof(Staff)
            };
        }
    }
}
