/*
 * Contract for staff handling. It covers checking that a staff id exists at a backend,
 * authenticating online or offline into a DbActiveStaff, and logging that record in or out. It
 * also reads the current user or a staff row, and loads stored login data keyed by staff id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database.Main;
using BelviNix.Core.Models.Network;

namespace BelviNix.Core.Services
{
    public interface IStaffService
    {
        Task<bool> CheckForStaff(BackendData backend, string staffId);

        Task<DbActiveStaff> AuthenticateOnline(string staffId, string password);

        Task<DbActiveStaff> AuthenticateOffline(string staffId, string password);

        /// <summary>
        /// Online with internet access, else against the stored password.
        /// </summary>
        Task<DbActiveStaff> Authenticate(string staffId, string password);

        Task Login(DbActiveStaff activeStaff);

        Task Logout();

        Task<ActiveStaff> GetCurrentUser();

        Task<ActiveStaff> TryGetCurrentUser();

        Task<Models.Database.Staff> GetStaffById(long id);

        Task<Dictionary<long, DbActiveStaff>> LoadLoginData();
    }
}
