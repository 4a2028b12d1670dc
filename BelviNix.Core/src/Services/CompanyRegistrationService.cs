/*
 * Looks up a company's backend through the portal and keeps it as the single backend row in the
 * main database. AppStart reads that row to choose the first screen. GetLocalBackend returns null
 * until StoreBackendLocally has run.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using BelviNix.Core.Models.Database.Main;
using BelviNix.Core.Models.Network;
using BelviNix.Core.Services.Database;

namespace BelviNix.Core.Services
{
    public class CompanyRegistrationService : ICompanyRegistrationService
    {
        /// <summary>
        /// Overrides Constants.Network.PortalUrl.
        /// </summary>
        public const string PortalUrlVariable = "BELVINIX_PORTAL_URL";

        private readonly JsonHttpClient _httpClient;
        private readonly IDatabaseService _databaseService;

        public CompanyRegistrationService(ITallevioHttpProvider tallevioHttpProvider, IDatabaseService databaseService)
        {
            _httpClient = tallevioHttpProvider.NotNull().GetClient();
            _databaseService = databaseService.NotNull();
        }

        /// <summary>
        /// Read on every access, so a changed variable applies to the next request.
        /// </summary>
        public static string PortalUrl => Environment.GetEnvironmentVariable(PortalUrlVariable) ?? Constants.Network.PortalUrl;

        public Task<BackendData> QueryBackendForCompany(string companyId)
        {
            // For example, " ab c " becomes "?company=ab%20c", because trimming happens before
            // escaping.
            return _httpClient.GetParsed<BackendData>(PortalUrl + "?company=" + Uri.EscapeDataString(companyId.Trim()));
        }

        public Task StoreBackendLocally(BackendData backend)
        {
            // The fixed key with InsertOrReplace keeps at most one backend, so storing again
            // overwrites the earlier one.
            var row = new DbBackendData(backend) { Id = DbBackendData.DefaultPrimaryKey };
            return _databaseService.RunInMainTransaction(c => c.InsertOrReplaceAsync(row));
        }

        public async Task<BackendData> GetLocalBackend()
        {
            var row = await _databaseService.RunInMainTransaction(c => c.FindAsync<DbBackendData>(DbBackendData.DefaultPrimaryKey)).AnyContext();
            // Only the backend id and URL are copied back into the returned object.
            return row == null ? null : new BackendData { Id = row.BackendId, Url = row.Url };
        }
    }
}
