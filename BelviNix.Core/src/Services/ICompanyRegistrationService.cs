using System.Threading.Tasks;
using BelviNix.Core.Models.Network;

namespace BelviNix.Core.Services
{
    public interface ICompanyRegistrationService
    {
        /// <summary>
        /// Asks the portal for the company's backend; an unknown company throws ApiException (404).
        /// </summary>
        Task<BackendData> QueryBackendForCompany(string companyId);

        Task StoreBackendLocally(BackendData backend);

        /// <summary>
        /// The stored backend, or null before a company was registered.
        /// </summary>
        Task<BackendData> GetLocalBackend();
    }
}
