/*
 * Checks company registration, online login and offline login against the backend the harness
 * serves on a local port. Registration looks the company up, stores the backend locally and checks
 * staff numbers against it. The login tests go through CoreHarness.LogIn and then inspect the
 * stored user, the settings and the database files. The offline test needs an online login to have
 * stored the password first, and Connectivity to report no network afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using BelviNix.Core.Exceptions;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Password;
using BelviNix.Core.Services.Settings;
using BelviNix.Tests.Support;
using Prinonor.Common.Net.Http;
using Xamarin.Essentials;
using Xunit;

namespace BelviNix.Tests.Core
{
    public class RegistrationAndLoginTests : IDisposable
    {
        private readonly CoreHarness _harness = new CoreHarness();

        public void Dispose() => _harness.Dispose();

        /// <summary>
        /// Nothing is stored until StoreBackendLocally runs. The stored copy keeps the id and a URL
        /// on the harness port under /backend/{id}. A known staff number is found and "9999" is
        /// not. An unknown company throws an ApiException carrying 404 rather than returning null.
        /// </summary>
        [Fact]
        public async Task RegistersACompanyAndChecksStaffNumbers()
        {
            var registration = CoreHarness.Get<ICompanyRegistrationService>();
            Assert.Null(await registration.GetLocalBackend());

            var backend = await registration.QueryBackendForCompany(CoreHarness.Company);
            await registration.StoreBackendLocally(backend);

            var stored = await registration.GetLocalBackend();
            Assert.Equal(backend.Id, stored.Id);
            Assert.Equal($"http://localhost:{_harness.Port}/backend/{backend.Id}", stored.Url);
            var staff = CoreHarness.Get<IStaffService>();
            Assert.True(await staff.CheckForStaff(stored, CoreHarness.StaffId));
            Assert.False(await staff.CheckForStaff(stored, "9999"));
            var unknown = await Assert.ThrowsAsync<ApiException>(() => registration.QueryBackendForCompany("nobody"));
            Assert.Equal(HttpStatusCode.NotFound, unknown.Response.StatusCode);
        }

        /// <summary>
        /// RequireFullSync is set beforehand, so the check after login shows that login cleared it.
        /// </summary>
        [Fact]
        public async Task OnlineLoginStoresSettingsAndOpensTheStaffDatabase()
        {
            await CoreHarness.Get<IAppSettingsService>().SetRequireFullSync(true);
            await CoreHarness.LogIn();

            // After login the stored user has an access token and the network timeout reads 30 s.
            // Exactly one file in the db folder names staff id 1001.
            var user = await CoreHarness.Get<IStaffService>().GetCurrentUser();
            Assert.Equal(1001, user.StaffId);
            Assert.Equal("Anna Meier", user.DisplayName);
            Assert.False(string.IsNullOrEmpty(user.AccessToken));
            Assert.False(await CoreHarness.Get<IAppSettingsService>().RequireFullSync());
            Assert.Equal(TimeSpan.FromSeconds(30), await CoreHarness.Get<IAppSettingsService>().NetworkTimeout());
            Assert.Single(Directory.GetFiles(Path.Combine(_harness.Folder, "db"), "*1001*"));

            // Online, a wrong password fails with 401.
            var wrong = await Assert.ThrowsAsync<ApiException>(() => CoreHarness.Get<IStaffService>().Authenticate(CoreHarness.StaffId, "wrong"));
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.Response.StatusCode);
        }

        /// <summary>
        /// Logout clears the current user, so GetCurrentUser throws until the next login. With the
        /// network off, Authenticate compares against the password kept from the earlier online
        /// login. The right one returns the stored display name and a wrong one fails. After
        /// ClearPassword even the right one fails, because no stored password is left to compare
        /// against.
        /// </summary>
        [Fact]
        public async Task OfflineLoginTakesOnlyTheStoredPassword()
        {
            await CoreHarness.LogIn();
            var staff = CoreHarness.Get<IStaffService>();
            await staff.Logout();
            await Assert.ThrowsAsync<NoUserLoggedInException>(() => staff.GetCurrentUser());
            Connectivity.SetNetworkAccess(NetworkAccess.None);

            var login = await staff.Authenticate(CoreHarness.StaffId, CoreHarness.Password);
            Assert.Equal("Anna Meier", login.DisplayName);
            await Assert.ThrowsAsync<OfflineLoginFailedException>(() => staff.Authenticate(CoreHarness.StaffId, "wrong"));
            CoreHarness.Get<IPasswordService>().ClearPassword();
            await Assert.ThrowsAsync<OfflineLoginFailedException>(() => staff.Authenticate(CoreHarness.StaffId, CoreHarness.Password));
        }
    }
}
