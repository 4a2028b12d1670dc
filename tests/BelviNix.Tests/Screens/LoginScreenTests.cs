/*
 * Drives the login flow through its view models: app start, then the company screen, then the
 * staff password screen, then the client list. xUnit creates this class once per test, so each
 * test gets its own harness through the field, and Dispose stops that harness afterwards.
 * RegisterAndLogIn is static and uses only the static harness accessors, so other test classes can
 * reuse it against whichever harness is current. The tests cover refused input, a sync whose view
 * is rebuilt partway through, a restart after logout, and a fresh login through a popup after the
 * backend restarts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BelviNix.Core.Services;
using BelviNix.Core.ViewModels;
using BelviNix.Tests.Support;
using MvvmCross.ViewModels;
using Xunit;

namespace BelviNix.Tests.Screens
{
    public class LoginScreenTests : IDisposable
    {
        private readonly CoreHarness _harness = new CoreHarness();

        public void Dispose() => _harness.Dispose();

        /// <summary>
        /// From the first screen through company registration and staff login to the client list.
        /// </summary>
        public static async Task<ClientSelectionViewModel> RegisterAndLogIn()
        {
            // This must run before any Screen call. Screen polls the navigation stack and throws
            // after about six seconds (300 × 20 ms) if the expected view model never reaches the
            // top.
            await CoreHarness.Get<IMvxAppStart>().StartAsync();
            var company = await CoreHarness.Screen<CompanyLoginViewModel>();
            company.CompanyId.Value = CoreHarness.Company;
            company.StaffId.Value = CoreHarness.StaffId;
            await company.LoginCommand.ExecuteAsync();
            var login = await CoreHarness.Screen<StaffLoginViewModel>();
            login.Password.Value = CoreHarness.Password;
            await login.LoginCommand.ExecuteAsync();
            return await CoreHarness.Screen<ClientSelectionViewModel>();
        }

        [Fact]
        public async Task EmptyFieldsAreRefusedWithAText()
        {
            await CoreHarness.Get<IMvxAppStart>().StartAsync();
            var company = await CoreHarness.Screen<CompanyLoginViewModel>();
            company.CompanyId.Value = CoreHarness.Company;
            // Only the company is filled in, so the login must stay on this screen and set
            // ErrorText to the expected text.
            await company.LoginCommand.ExecuteAsync();
            Assert.Equal(CoreHarness.Text("dialog_config_failure"), company.ErrorText.Value);

            company.StaffId.Value = "9999";
            await company.LoginCommand.ExecuteAsync();
            Assert.Equal(CoreHarness.Text("error_staffunknown"), company.ErrorText.Value);
            // A refused staff number must leave no backend stored locally.
            Assert.Null(await CoreHarness.Get<ICompanyRegistrationService>().GetLocalBackend());

            company.StaffId.Value = CoreHarness.StaffId;
            await company.LoginCommand.ExecuteAsync();
            var login = await CoreHarness.Screen<StaffLoginViewModel>();
            // The staff screen starts with the staff number entered on the company screen.
            Assert.Equal(CoreHarness.StaffId, login.StaffId.Value);
            // The password is still empty here, which gives the no-input text. A wrong password
            // below gives the unauthorized text instead.
            await login.LoginCommand.ExecuteAsync();
            Assert.Equal(CoreHarness.Text("login_noinput"), login.ErrorText.Value);
            login.Password.Value = "wrong";
            await login.LoginCommand.ExecuteAsync();
            Assert.Equal(CoreHarness.Text("error_unauthorized"), login.ErrorText.Value);
        }

        [Fact]
        public async Task LoginSynchronisesAndOpensTheClientListWhereSearchFilters()
        {
            // The sync screen's view is rebuilt while it synchronises, as on a rotation.
            CoreHarness.Navigation.AfterNavigate += (sender, e) =>
            {
                // Only the sync screen is torn down and recreated. This checks that a running
                // synchronisation survives the rebuild, and all other navigations pass through
                // unchanged.
                if (e.ViewModel is SyncViewModel sync)
                {
                    sync.ViewDestroy(false);
                    sync.ViewCreated();
                }
            };
            var clients = await RegisterAndLogIn();

            // The five clients come from the copied seed data.
            Assert.Equal(5, clients.Items.Count);
            clients.SearchText.Value = "beisp";
            // Filtering finishes asynchronously, so the loop polls for up to 100 × 20 ms, about
            // two seconds, until one item remains. If more remain, Single below throws.
            for (var i = 0; i < 100 && clients.Items.Count != 1; i++)
            {
                await Task.Delay(20);
            }
            Assert.Equal("Beispiel, Clara (42)", clients.Items.Single().DisplayName);
        }

        [Fact]
        public async Task AppStartOpensStaffLoginOnceACompanyIsRegistered()
        {
            await RegisterAndLogIn();
            // The list is already on top, so Screen returns at once.
            var clients = await CoreHarness.Screen<ClientSelectionViewModel>();

            await clients.LogoutCommand.ExecuteAsync();

            var login = await CoreHarness.Screen<StaffLoginViewModel>();
            // Logout clears the current user, but the staff name stays on the login screen.
            Assert.False((await CoreHarness.Get<IStaffService>().TryGetCurrentUser()).IsValid);
            Assert.Equal("Anna Meier", login.StaffName.Value);
            var start = (MvxAppStart)CoreHarness.Get<IMvxAppStart>();
            // ResetStart lets StartAsync run again, as on a new launch. With a company already
            // registered, the start must lead to staff login.
            start.ResetStart();
            await start.StartAsync();
            Assert.IsType<StaffLoginViewModel>(CoreHarness.Navigation.Stack.Last());
        }

        [Fact]
        public async Task ExpiredLoginOpensThePopupAndSynchronisesAgain()
        {
            var clients = await RegisterAndLogIn();
            // A new backend instance on the same port and data file must refuse the existing
            // login, so the next sync asks for the password again.
            _harness.RestartBackend();

            // The sync task is kept rather than awaited, because it can only finish after the
            // popup below is answered.
            var sync = clients.SyncCommand.ExecuteAsync();
            var popup = await CoreHarness.Screen<StaffLoginPopupViewModel>();
            popup.Password.Value = CoreHarness.Password;
            await popup.LoginCommand.ExecuteAsync();
            await sync;

            await CoreHarness.Screen<ClientSelectionViewModel>();
            // Once the run succeeds, neither the sync screen nor the popup may remain anywhere on
            // the stack.
            Assert.DoesNotContain(CoreHarness.Navigation.Stack, vm => vm is SyncViewModel || vm is StaffLoginPopupViewModel);
        }
    }
}
