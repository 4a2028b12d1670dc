/*
 * Acts as the closing sync step. When the parameter reports that the sync finished, it sends an
 * empty PUT to the backend's sync URL carrying the completeness acknowledgement token from the
 * downloaded data. It then clears the downloaded data and passes the same parameter on.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Net.Http;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using BelviNix.Core.Models.Network;
using Prinonor.Common.Extensions;
using Newtonsoft.Json;

namespace BelviNix.Core.Services.Sync
{
    class SyncConfirmationTask : TaskFunction<SyncParameter, SyncParameter>
    {
        private readonly ICompanyRegistrationService _companyRegistrationService;
        private const string SyncUrl = "sync";

        public SyncConfirmationTask(ICompanyRegistrationService companyRegistrationService)
        {
            _companyRegistrationService = companyRegistrationService;
        }

        protected override async Task<SyncParameter> Execute(SyncParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            parameter.SyncProgress.UpdateProgressText("message_loading_title");
            // When the sync has not finished, no request is sent and only the progress text
            // changes.
            if (parameter.SyncFinished)
            {
                await SendSyncFinished(parameter.HttpClient, parameter.Downloaded.CompletnessAcknowledgementToken).AnyContext();
            }
            parameter.SyncProgress.UpdateProgressText("message_done");
            // Downloaded is cleared after the token has been read from it, so later steps do not
            // carry the downloaded data.
            parameter.Downloaded = null;
            return parameter;
        }

        private async Task SendSyncFinished(JsonHttpClient client, string completnessAcknowledgementToken)
        {
            // The body is empty because the token travels in the URL query.
            await client.Put(await GetSyncFinishedUrl(completnessAcknowledgementToken).AnyContext(), "").AnyContext();
        }

        private async Task<string> GetSyncFinishedUrl(string completnessAcknowledgementToken)
        {
            var backend = await _companyRegistrationService.GetLocalBackend().AnyContext();
            // The result has the shape backend Url + "?BELVINIXMobile/1_0/sync&token=" + token.
            return backend.Url + "?BELVINIXMobile/1_0/" + SyncUrl + $"&token={completnessAcknowledgementToken}";
        }
    }
}
