/*
 * Authenticates staff either against the locally registered backend or against stored credentials.
 * It keeps the signed-in staff member in memory together with a per-user database connection, and
 * persists login records in the main database. Authenticate chooses the online or offline path
 * from network access; the online path posts the credentials, stores the settings the server
 * returns, and maps the response to a DbActiveStaff. Login stores such a record and opens that
 * staff member's connection. The _activeStaff field is shared state: EnsureActiveStaff restores it
 * lazily from the last stored login, and Logout closes the user connection and resets it.
 */
using Prinonor.Common;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Database;
using Newtonsoft.Json.Linq;
using BelviNix.Core.Exceptions;
using BelviNix.Core.Models;
using BelviNix.Core.Models.Network;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Database;
using BelviNix.Core.Services.Password;
using BelviNix.Core.Services.Settings;
using Xamarin.Essentials;
using System;
using System.Linq;
using System.Threading.Tasks;
using TALLEVIOMobile.Core.Models.Auth;
using System.Collections.Generic;
using BelviNix.Core.Models.Database;
using System.Net;
using Prinonor.Common.Extensions;
using BelviNix.Core.Models.Database.Main;

namespace BelviNix.Core.Services
{
    public class StaffService : IStaffService
    {
        /// <summary>
        /// Both suffixes are appended to the backend Url after the fixed "?BELVINIXMobile/1_0/"
        /// segment, giving for example Url + "?BELVINIXMobile/1_0/auth".
        /// </summary>
        private const string AuthUrl = "auth";

        private const string CheckUserUrl = "auth&check_user";

        private readonly JsonHttpClient _httpClient;
        private readonly IDatabaseService _databaseService;
        private readonly ICompanyRegistrationService _companyRegistrationService;
        private readonly IPasswordService _passwordService;
        private readonly IAppSettingsService _appSettingsService;

        /// <summary>
        /// A null value means the field has not yet been loaded from the database; an empty
        /// ActiveStaff means it was loaded with nobody found, or after a logout.
        /// </summary>
        private ActiveStaff _activeStaff;

        public StaffService(
            ITallevioHttpProvider tallevioHttpProvider,
            IDatabaseService databaseService,
            ICompanyRegistrationService companyRegistrationService,
            IPasswordService passwordService,
            IAppSettingsService appSettingsService)
        {
            _httpClient = tallevioHttpProvider.GetClient();
            _databaseService = databaseService.NotNull();
            _companyRegistrationService = companyRegistrationService.NotNull();
            _passwordService = passwordService.NotNull();
            _appSettingsService = appSettingsService;
        }

        /// <summary>
        /// Queries the backend passed in, not the locally registered one, for whether the staff id
        /// exists.
        /// </summary>
        public async Task<bool> CheckForStaff(BackendData backend, string staffId)
        {
            var url = backend.Url + "?BELVINIXMobile/1_0/" + CheckUserUrl;
            var user = new UserExistsRequest { UserId = staffId };
            var response = await _httpClient.PostParsed<UserExistsResponse>(url, user).AnyContext();
            return response.UserExists;
        }

        public async Task<DbActiveStaff> AuthenticateOnline(string staffId, string password)
        {
            var backend = await _companyRegistrationService.GetLocalBackend().AnyContext();
            var url = backend.Url + "?BELVINIXMobile/1_0/" + AuthUrl;
            var login = new AuthRequest { UserId = staffId, Password = password };
            var response = await _httpClient.PostParsed<AuthResponse>(url, login).AnyContext();

            // Settings are saved before the id is parsed, so a non-numeric staffId still leaves
            // the server settings stored before the parse throws.
            await SaveSettings(response).AnyContext();
            return AuthResponseToDbActiveStuff(response, staffId);
        }

        private DbActiveStaff AuthResponseToDbActiveStuff(AuthResponse response, string staffId)
        {
            return new DbActiveStaff
            {
                DisplayName = response.Displayname,
                AccessToken = response.Accesstoken,
                LastLogin = DateTime.Now,
                StaffId = long.Parse(staffId)
            };
        }

        public Task<DbActiveStaff> AuthenticateOffline(string staffId, string password)
        {
            // The password check runs before any database read, and a failed check ends the call
            // with OfflineLoginFailedException.
            if (_passwordService.CheckPasswordAndStaffId(password, staffId) == false)
            {
                throw new OfflineLoginFailedException("could not load active staff from db");
            }

            return _databaseService.RunInMainTransaction(conn => conn.FindAsync<DbActiveStaff>(staffId));
        }

        public Task<DbActiveStaff> Authenticate(string staffId, string password)
        {
            // Only full Internet access takes the online path; every other NetworkAccess value
            // falls back to the offline check.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return AuthenticateOffline(staffId, password);
            }

            return AuthenticateOnline(staffId, password);
        }

        public async Task Login(DbActiveStaff activeStaff)
        {
            // On a first login (_activeStaff is null) or a switch to a different id, the previous
            // user connection is closed first; for the same id, Logout is skipped and the held
            // instance is replaced with a fresh connection.
            if (_activeStaff?.StaffId != activeStaff.StaffId)
            {
                await Logout().AnyContext();
            }
            // InsertOrReplace means that logging in again as the same staff member overwrites that
            // member's row rather than adding a second one.
            await _databaseService.RunInMainTransaction(c => StoreActiveStaff(c, activeStaff)).AnyContext();

            var connection = await _databaseService.UserConnection(activeStaff.StaffId).AnyContext();
            _activeStaff = new ActiveStaff(activeStaff.StaffId, activeStaff.DisplayName, activeStaff.AccessToken, connection);
        }

        private Task StoreActiveStaff(SQLiteAsyncConnectionExt connection, DbActiveStaff activeStaff)
        {
            return connection.InsertOrReplaceAsync(activeStaff);
        }

        public async Task Logout()
        {
            // The field is reset to an empty object rather than null, so EnsureActiveStaff will
            // not restore the last stored login after a logout.
            if (_activeStaff?.IsValid == true)
            {
                await _databaseService.CloseUserConnection(_activeStaff.StaffId.Value).AnyContext();
                _activeStaff = new ActiveStaff();
            }
        }

        public async Task<ActiveStaff> GetCurrentUser()
        {
            await EnsureActiveStaff().AnyContext();
            if (_activeStaff?.IsValid != true )
            {
                throw new NoUserLoggedInException();

            }

            return _activeStaff;
        }

        // tries to get the user without throwing an exception.
        public async Task<ActiveStaff> TryGetCurrentUser()
        {
            await EnsureActiveStaff().AnyContext();
            return _activeStaff;
        }

        private async Task EnsureActiveStaff()
        {
            // The restore runs at most once per service instance, because every branch leaves the
            // field non-null.
            if (_activeStaff == null)
            {
                var query = new ActiveStaffQuery();
                var lastLoggedIn = await _databaseService.RunInMainTransaction(c => query.Execute(c)).AnyContext();

                if (lastLoggedIn != null)
                {
                    var connection = await _databaseService.UserConnection(lastLoggedIn.StaffId).AnyContext();
                    _activeStaff = new ActiveStaff(lastLoggedIn.StaffId, lastLoggedIn.DisplayName, lastLoggedIn.AccessToken, connection);
                }
                else
                {
                    _activeStaff = new ActiveStaff();
                }
            }
        }

        public async Task<Models.Database.Staff> GetStaffById(long id)
        {
            // Reads from the current user's own connection, so this throws NoUserLoggedInException
            // when no valid staff member is held.
            var activeStaff = await GetCurrentUser();
            return await activeStaff.Connection.RunInTransaction(conn => conn.GetAsync<Models.Database.Staff>(id));
        }

        public Task<Dictionary<long, DbActiveStaff>> LoadLoginData()
        {
            return _databaseService.RunInMainTransaction(LoadLoginDataInternal);
        }

        private async Task<Dictionary<long, DbActiveStaff>> LoadLoginDataInternal(SQLiteAsyncConnectionExt connection)
        {
            var loginData = await connection.Table<DbActiveStaff>().ToListAsync().AnyContext();
            // Keyed by StaffId; ToDictionary throws if two rows share the same StaffId.
            return loginData.ToDictionary(item => item.StaffId);
        }

        private async Task SaveSettings(AuthResponse auth)
        {
            await _appSettingsService.SetLogRetainTimespan(auth.LogRetainTimespan).AnyContext();
            await _appSettingsService.SetNetworkTimeout(auth.NetworkTimeout).AnyContext();
            await _appSettingsService.SetRequireFullSync(auth.Rmforcefullsync).AnyContext();
        }
    }
}
