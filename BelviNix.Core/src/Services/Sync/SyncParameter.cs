/*
 * Carries state from one sync step to the next. The constructor fixes the staff, database
 * connection, HTTP client, settings, progress and app settings. The download and save steps later
 * fill in the payload, the worker list and the finished flag.
 */
using System.Collections.Generic;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Database;
using BelviNix.Core.Models.Network;
using BelviNix.Core.Services.Settings;

namespace BelviNix.Core.Services.Sync
{
    public class SyncParameter
    {
        public SyncParameter(
            ActiveStaff staff,
            SQLiteAsyncConnectionExt connection,
            JsonHttpClient httpClient,
            ISyncSettings syncSettings,
            SyncProgress progress,
            IAppSettingsService appSettingsService)
        {
            Staff = staff;
            Connection = connection;
            HttpClient = httpClient;
            SyncSettings = syncSettings;
            SyncProgress = progress;
            AppSettingsService = appSettingsService;
        }

        public ActiveStaff Staff { get; }

        public SQLiteAsyncConnectionExt Connection { get; }

        public JsonHttpClient HttpClient { get; }

        public ISyncSettings SyncSettings { get; }

        public SyncProgress SyncProgress { get; }

        public SyncDownload Downloaded { get; set; }

        public List<ISyncSaveToDatabaseWorker> DownloadTasks { get; set; }
        
        public IAppSettingsService AppSettingsService { get; }

        /// <summary>
        /// Only code in this assembly can set this flag; the download task sets it after a
        /// successful download.
        /// </summary>
        public bool SyncFinished { get; internal set; }
    }
}
