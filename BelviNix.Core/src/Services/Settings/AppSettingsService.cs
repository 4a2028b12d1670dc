/*
 * Reads and writes typed application settings and prunes old log rows, all inside the main
 * database transaction. Each getter pairs a Setting from AppSettings with Read, which looks up the
 * row by key and lets the Setting parse the stored string or fall back to its default. Each setter
 * builds a row from the Setting, overwrites its value with the new one as text, and inserts or
 * replaces it. CleanupLogs reads the retain setting first and then deletes log entries older than
 * that limit.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using BelviNix.Core.Models.Database.Main;
using BelviNix.Core.Services.Database;
using BelviNix.Core.Extensions;

namespace BelviNix.Core.Services.Settings {
    public class AppSettingsService : IAppSettingsService {
        private readonly IDatabaseService _databaseService;
        
        public AppSettingsService(IDatabaseService databaseService) {
            _databaseService = databaseService.NotNull();
        }

        public async Task CleanupLogs() {
            var now = DateTime.Now;
            var retainTimespan = await LogRetainTimespan().AnyContext();
            // With the default of 7 days and a call at noon on some day, entries timestamped
            // before noon seven days earlier are deleted.
            var dateLimit = now - retainTimespan;
            
            var deletedCount = await _databaseService.RunInMainTransaction(connection =>
                CleanupLogsInternal(connection, dateLimit)).AnyContext();
            
            Logger.Info($"Deleted {deletedCount} old log messages.");
        }

        private Task<int> CleanupLogsInternal(SQLiteAsyncConnectionExt connection, DateTime dateLimit) {
            var table = connection.GetMapping<SqlLogEntry>();
            // Table and column names come from the SqlLogEntry mapping, so only the cutoff is
            // passed as a parameter. ExecuteAsync returns the number of deleted rows, which is
            // what gets logged.
            var sql = $"delete from {table.TableName} where {table.PropertyToColumnName(nameof(SqlLogEntry.Timestamp))} < ?";
            
            return connection.ExecuteAsync(sql, dateLimit);
        }        
        
        public async Task<TimeSpan> LogRetainTimespan() {
            return TimeSpan.FromDays(await Read<double>(AppSettings.Log.RetainTimespan).AnyContext());
        }

        public Task SetLogRetainTimespan(int timespan) {
            var dbSetting = AppSettings.Log.RetainTimespan.ToDbAppSettings();
            // The whole number of days is stored as text and read back as a double by the
            // DoubleSetting.
            dbSetting.Value = timespan.ToString();

            return Write(dbSetting);
        }

        public async Task<TimeSpan> NetworkTimeout() {
            return TimeSpan.FromSeconds(await Read<double>(AppSettings.Network.Timeout).AnyContext());
        }
        
        public Task SetNetworkTimeout(int timout) {
            var dbSetting = AppSettings.Network.Timeout.ToDbAppSettings();
            dbSetting.Value = timout.ToString();

            return Write(dbSetting);
        }

        public Task<bool> RequireFullSync() {
            return Read<bool>(AppSettings.Storage.FullSync);
        }

        public Task SetRequireFullSync(bool requireFullSync) {
            var dbSetting = AppSettings.Storage.FullSync.ToDbAppSettings();
            dbSetting.Value = requireFullSync.ToString();
            
            return Write(dbSetting);
        }


        private Task Write(DbAppSettings setting) {
            return _databaseService.RunInMainTransaction(c => c.InsertOrReplaceAsync(setting));
        }

        private Task<T> Read<T>(Setting setting) {
            return _databaseService.RunInMainTransaction(async c => {
                var dbSetting = await c.FindAsync<DbAppSettings>(setting.Key).AnyContext();
                // A missing row gives null here, which the Setting turns into its default. The
                // unboxing cast throws unless T is exactly the type the Setting returns, so
                // double, bool and int must match DoubleSetting, BoolSetting and IntSetting.
                return (T) setting.Get(dbSetting?.Value);
            });
        }

        public async Task<int> GetAbklaerungsIdCounter() {
            return await Read<int>(AppSettings.Storage.AbklaerungsIdCounter).AnyContext();
        }
        
        public Task SetLastAbklaerungsCounter(int count) {
            var dbSetting = AppSettings.Storage.AbklaerungsIdCounter.ToDbAppSettings();
            dbSetting.Value = count.ToString();

            return Write(dbSetting);
        }

        public async Task<bool> IsFirstAppStart() {
            return await Read<bool>(AppSettings.General.IsFirstAppStart).AnyContext();
        }
        
        public Task SetIsFirstAppStart(bool isFirstAppStart) {
            var dbSetting = AppSettings.General.IsFirstAppStart.ToDbAppSettings();
            dbSetting.Value = isFirstAppStart.ToString();

            return Write(dbSetting);
        }
    }
}
