/*
 * Drives a staff login screen. An optional staff ID arrives through Prepare, the known staff are
 * loaded in InitViewModelAsync, and every change of StaffId refreshes StaffName from that loaded
 * dictionary. Login checks the inputs, authenticates through IStaffService, stores the password,
 * records the login and then opens SyncViewModel in its OnLogin state; on failure it shows a
 * localized error. Subclasses can replace the success and failure steps.
 */
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Types.DeviceInfo;
using MoreLinq;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using BelviNix.Core.Commands;
using BelviNix.Core.Exceptions;
using BelviNix.Core.Models.Database.Main;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Password;
using BelviNix.Core.Services.Settings;
using BelviNix.Core.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelviNix.Core.ViewModels
{
    public class StaffLoginViewModel : BaseViewModel, IMvxViewModel<string>
    {
        protected readonly IMvxNavigationService _navigationService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ICompanyRegistrationService _companyRegistrationService;
        private readonly IStaffService _staffService;
        protected readonly IPasswordService _passwordService;
        private readonly IAppSettingsService _appSettingsService;

        /// <summary>
        /// Staff keyed by numeric staff ID; null until LoadLoginData has returned.
        /// </summary>
        private Dictionary<long, DbActiveStaff> _staffData;

        public readonly INC<string> StaffId = new NC<string>();
        public readonly INC<bool> StaffIdVisible = new NC<bool>(true);

        public readonly INC<string> StaffName = new NC<string>();
        public readonly INC<string> Password = new NC<string>();
        public readonly INC<string> ErrorText = new NC<string>();
        public readonly INC<bool> IsLoading = new NC<bool>();

        public StaffLoginViewModel(
            IMvxNavigationService navigationService,
            IDeviceInfoProvider deviceInfoProvider,
            ICompanyRegistrationService companyRegistrationService,
            IStaffService staffService,
            IPasswordService passwordService,
            IAppSettingsService appSettingsService)
        {
            _navigationService = navigationService.NotNull(nameof(navigationService));
            _deviceInfoProvider = deviceInfoProvider.NotNull(nameof(deviceInfoProvider));
            _companyRegistrationService = companyRegistrationService.NotNull(nameof(companyRegistrationService));
            _staffService = staffService.NotNull(nameof(staffService));
            _passwordService = passwordService.NotNull(nameof(passwordService));
            _appSettingsService = appSettingsService.NotNull(nameof(appSettingsService));

            // Subscribed in the constructor, so the value set in Prepare already updates
            // StaffName.
            StaffId.Changed += StaffId_Changed;
        }

        public string StaffIdHint => TextSource.GetText("login_userid_hint");
        public string StaffNameHint => TextSource.GetText("login_username_hint");


        public string PasswordHint => TextSource.GetText("login_password_hint");
        public string LoginText => TextSource.GetText("login_loginbutton");

        /// <summary>
        /// If the device reports no version, the text ends with the label and a trailing space.
        /// </summary>
        public string VersionText => TextSource.GetText("login_version") + " " + _deviceInfoProvider.Version?.ToString();

        /// <summary>
        /// Builds a new command object on each read of the property.
        /// </summary>
        public IMvxAsyncCommand LoginCommand => new TallevioAsyncCommand(Login);
        
        protected override async Task InitViewModelAsync()
        {
            await base.InitViewModelAsync().AnyContext();
            // The field is only assigned once loading has finished, so until then GetStaffName
            // reports every ID as unknown.
            _staffData = await _staffService.LoadLoginData().AnyContext();

            DbActiveStaff lastStaff = GetLastLogin();

            // Runs after Prepare; the last login is only a prefill when no ID was passed in as the
            // navigation parameter.
            if (lastStaff != null && string.IsNullOrEmpty(StaffId.Value))
                StaffId.Value = lastStaff.StaffId.ToString();
        }

        public void Prepare(string staffId)
        {
            StaffId.Value = staffId;
        }

        private DbActiveStaff GetLastLogin()
        {
            // An empty dictionary yields null, which leaves StaffId untouched in
            // InitViewModelAsync.
            if (_staffData.Values.Count == 0)
                return null;

            // Picks the staff entry with the latest LastLogin value.
            return _staffData.Values.MaxBy(staff => staff.LastLogin);
        }

        private void StaffId_Changed(object sender, EventArgs e)
        {
            StaffName.Value = GetStaffName(StaffId.Value);
        }

        private string GetStaffName(string staffIdString)
        {
            // Every failing case falls through to the unknown text: for example "42" with staff 42
            // loaded returns that entry's DisplayName, while "abc", "42" before loading, or an ID
            // missing from the dictionary all return login_idunknown.
            if (long.TryParse(staffIdString, out long staffId) && _staffData != null && _staffData.TryGetValue(staffId, out DbActiveStaff staff))
                return staff.DisplayName;

            return TextSource.GetText("login_idunknown");
        }

        private async Task Login()
        {
            if (!AreAllFieldsFilled())
            {
                ErrorText.Value = TextSource.GetText("login_noinput");
                return;
            }

            // Inputs are captured before the first await, so edits made while authenticating do
            // not change what is sent.
            string password = Password.Value;
            string staffId = StaffId.Value;
            
            ErrorText.Value = string.Empty;
            IsLoading.Value = true;

            try
            {
                DbActiveStaff activeStaff = await LoginStaff(staffId, password).AnyContext();

                await OnLoginSuccessful(activeStaff).AnyContext();
            }
            catch (Exception e)
            {
                // The error text is set first and the exception is then rethrown to the command,
                // while finally still clears IsLoading.
                OnLoginFailed(e);
                throw;
            }
            finally
            {
                IsLoading.Value = false;
            }
        }

        public bool AreAllFieldsFilled()
        {
            // Whitespace-only input counts as empty; StaffName is not checked, so an unknown ID
            // still reaches Authenticate.
            return !string.IsNullOrWhiteSpace(Password.Value) && !string.IsNullOrWhiteSpace(StaffId.Value);
        }

        private async Task<DbActiveStaff> LoginStaff(string staffId, string password)
        {
            Logger.Info($"Authenticating {staffId}...");
            var activeStaff = await _staffService.Authenticate(staffId, password).AnyContext();

            // Reached only when Authenticate returned without throwing, so a rejected password is
            // not stored here.
            _passwordService.StorePassword(password, staffId);

            Logger.Info($"{staffId} authenticated as {activeStaff.DisplayName}.");

            return activeStaff;
        }

        protected virtual async Task OnLoginSuccessful(DbActiveStaff activeStaff)
        {
            // Stores the authentication before navigating, so SyncViewModel opens only after
            // IStaffService.Login has completed.
            await StoreAuthentication(activeStaff).AnyContext();

            var parameter = new SyncViewModel.Parameter() { State = SyncViewModel.State.OnLogin };
            await _navigationService.Navigate<SyncViewModel, SyncViewModel.Parameter>(parameter).AnyContext();
        }

        protected virtual void OnLoginFailed(Exception e)
        {
            // ErrorLogger maps the exception to a text key, which is then localized.
            ErrorText.Value = TextSource.GetText(ErrorLogger.GetErrorKey(e));
        }

        protected async Task StoreAuthentication(DbActiveStaff activeStaff)
        {
            Logger.Info($"Storing authenticating for {activeStaff.StaffId}...");
            // Any failure here propagates through OnLoginSuccessful into the catch in Login.
            await _staffService.Login(activeStaff).AnyContext();
            Logger.Info("Authentication stored.");
        }
    }
}
