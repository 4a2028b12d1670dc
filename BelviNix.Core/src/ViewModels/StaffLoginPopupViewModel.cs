/*
 * Reuses the whole login flow of StaffLoginViewModel and changes only what happens on success: the
 * authentication is stored and the popup closes with LoggedIn, so the caller awaiting the
 * navigation learns the outcome. Cancel closes with Cancelled instead. HeaderText and CancelText
 * come from the text source.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Prinonor.Common.Extensions;
using Prinonor.Common.Types.DeviceInfo;
using BelviNix.Core.Commands;
using BelviNix.Core.Models.Database.Main;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Password;
using BelviNix.Core.Services.Settings;

namespace BelviNix.Core.ViewModels
{
    /// <summary>
    /// The staff login shown over the sync screen when the login has expired: a successful login
    /// is stored and closes the popup with LoggedIn.
    /// </summary>
    public class StaffLoginPopupViewModel : StaffLoginViewModel, IMvxViewModelResult<StaffLoginPopupViewModel.Result>
    {
        public StaffLoginPopupViewModel(
            IMvxNavigationService navigationService,
            IDeviceInfoProvider deviceInfoProvider,
            ICompanyRegistrationService companyRegistrationService,
            IStaffService staffService,
            IPasswordService passwordService,
            IAppSettingsService appSettingsService)
            : base(navigationService, deviceInfoProvider, companyRegistrationService, staffService, passwordService, appSettingsService)
        {
        }

        /// <summary>
        /// Required by IMvxViewModelResult; MvvmCross navigation sets it and completes it with the
        /// result passed to Close.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public string HeaderText => TextSource.GetText("login_expired");

        public string CancelText => TextSource.GetText("sync_cancel");

        public IMvxAsyncCommand CancelCommand => new TallevioAsyncCommand(() => _navigationService.Close(this, Result.Cancelled));

        protected override async Task OnLoginSuccessful(DbActiveStaff activeStaff)
        {
            // Stored before closing, so the caller already has the new login when it receives
            // LoggedIn.
            await StoreAuthentication(activeStaff).AnyContext();
            await _navigationService.Close(this, Result.LoggedIn).AnyContext();
        }

        public enum Result
        {
            Cancelled,
            LoggedIn
        }
    }
}
