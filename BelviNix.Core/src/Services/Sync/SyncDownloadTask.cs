/*
 * Downloads the server's sync payload into the shared SyncParameter. Execute first adds the staff
 * access token to the shared HTTP client. It then chooses an incremental or a full sync from the
 * app settings and resolves the local backend URL through the company registration service.
 * Finally it fetches and parses a SyncDownload, stores it in parameter.Downloaded, and marks the
 * sync finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.ContentModel.Threading;
using ProgressState = Prinonor.ContentModel.Progress.ProgressState;
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Network;

namespace BelviNix.Core.Services.Sync
{
    internal class SyncDownloadTask : TaskFunction<SyncParameter, SyncParameter>
    {
        private const string SyncUrl = "sync";
        private readonly ICompanyRegistrationService _companyRegistrationService;

        public SyncDownloadTask(ICompanyRegistrationService companyRegistrationService)
        {
            _companyRegistrationService = companyRegistrationService;
        }

        protected override async Task<SyncParameter> Execute(
            SyncParameter parameter,
            CancellationToken ct,
            IProgress<ProgressState> progress)
        {
            using (new StopwatchUtils("Download - Sync"))
            {
                ActiveStaff staff = parameter.Staff;

                parameter.HttpClient.AddAuthHeader(staff.AccessToken);

                var httpClient = parameter.HttpClient;

                var fullSync = await parameter.AppSettingsService
                    .RequireFullSync()
                    .AnyContext();
                // The first-start flag is read here, before the call below clears it, so this run
                // still sees its value.
                var firstAppStart = await parameter.AppSettingsService
                    .IsFirstAppStart()
                    .AnyContext();

                // This call is not awaited, so the run goes on without waiting for the setting to
                // be written. The value for this run was already read above.
                parameter.AppSettingsService.SetIsFirstAppStart(false).FireAndForget();

                // Either condition forces a full sync. For example, RequireFullSync false with
                // first start true gives fullSync true and the URL with the "&full" suffix.
                fullSync |= firstAppStart;

                parameter.SyncProgress.UpdateProgressText("sync_message_download");

                parameter.Downloaded = await DownloadData(httpClient, fullSync)
                    .AnyContext();
                // This is reached only after the download has been parsed without throwing; an
                // exception leaves the flag false.
                parameter.SyncFinished = true;
                return parameter;
            }
        }

        private async Task<SyncDownload> DownloadData(JsonHttpClient client, bool fullSync)
        {
            var url = await GetSyncUrl(fullSync)
                .AnyContext();
            return await client.GetParsed<SyncDownload>(url)
                .AnyContext();
        }

        private Task<string> GetSyncUrl(bool fullSync)
            => fullSync ? GetFullSyncQueryUrl() : GetSyncQueryUrl();

        private async Task<string> GetSyncQueryUrl()
        {
            var backend = await _companyRegistrationService
                .GetLocalBackend()
                .AnyContext();
            return backend.Url + "?BELVINIXMobile/1_0/sync"; 
        }

        private async Task<string> GetFullSyncQueryUrl()
        {
           var backend = await _companyRegistrationService
               .GetLocalBackend()
               .AnyContext();
            return backend.Url + "?BELVINIXMobile/1_0/sync&full";
            
        }
    }
}
