/*
 * Takes a company id and a staff id and turns them into a stored backend before moving on to
 * StaffLoginViewModel. RegisterCompany holds the whole flow and calls QueryBackendForCompany,
 * CheckForStaff and StoreBackend as logged steps in that order. IsLoading and ErrorText are the
 * observable state it sets around those steps. The remaining properties return localized texts
 * from TextSource.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common.Types.DeviceInfo;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using BelviNix.Core.Commands;
using BelviNix.Core.Exceptions;
using Prinonor.Common.Debugging;
using static Prinonor.Common.SimpleContracts;
using Prinonor.Common.Extensions;
using BelviNix.Core.Models.Network;
using BelviNix.Core.Services;
using Prinonor.Common.Mono;
using BelviNix.Core.ViewModels.Base;

namespace BelviNix.Core.ViewModels
{
	[ Preserve( AllMembers = true ) ]
	public class CompanyLoginViewModel : BaseViewModel
	{
		private readonly IMvxNavigationService _navigationService;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly ICompanyRegistrationService _companyRegistrationService;
		private readonly IStaffService _staffService;

		/// <summary>
		/// Raw input; RegisterCompany reads both values once at the start, so edits made during a
		/// running login do not affect it.
		/// </summary>
		public readonly INC<string> CompanyId = new NC<string>();
		public readonly INC<string> StaffId = new NC<string>();
		public readonly INC<string> ErrorText = new NC<string>();
		public readonly INC<bool> IsLoading = new NC<bool>();

		public CompanyLoginViewModel( IMvxNavigationService navigationService, IDeviceInfoProvider deviceInfoProvider, 
			ICompanyRegistrationService companyRegistrationService, IStaffService staffService )
		{
			_navigationService = navigationService.NotNull();
			_deviceInfoProvider = deviceInfoProvider.NotNull();
			_companyRegistrationService = companyRegistrationService.NotNull();
			_staffService = staffService.NotNull();
		}


		public string CompanyIdHint
		{
			get
			{
				return TextSource.GetText("dialog_config_companyhint");
			}
		}

		public string StaffIdHint
		{
			get
			{
                return TextSource.GetText("dialog_config_staffhint");
			}
		}
 
		public string HeaderText
		{
			get
			{
				return TextSource.GetText( "dialog_config_title" );
			}
		}

		public string SubHeaderText
		{
			get
			{
				return TextSource.GetText( "dialog_config_message" );
			}
		}

        public string VersionText
        {
            get
            {
                // With no version, ?. yields null and the text ends with the label plus a trailing
                // space.
                return TextSource.GetText("login_version") + " " + _deviceInfoProvider.Version?.ToString();
            }
        }

		public string LoginText
		{
			get
			{
				return TextSource.GetText("login_loginbutton");
			}
		}


		public IMvxAsyncCommand OpenLoggingViewCommand
		{
			get
			{
				return new TallevioAsyncCommand(
					() => _navigationService.Navigate<LogDisplayViewModel>() );
			}
		}

		/// <summary>
		/// The click on the login button first checks for the validity of the backend for the given company.
		/// If this is given it checks whether a user for the given staff id exists.
		/// These two steps throw already known errors. If they succeed the backend is store locally, afterwards the next view is displayed.
		/// </summary>
		public IMvxAsyncCommand LoginCommand
		{
			get
			{
				return new TallevioAsyncCommand( RegisterCompany );
			}
		}


		private async Task RegisterCompany()
		{
			var companyId = CompanyId.Value;
			var staffId = StaffId.Value;

            // Blank or whitespace ids stop here with an error text, before IsLoading is set or any
            // service is called.
            if (string.IsNullOrWhiteSpace(companyId) || string.IsNullOrWhiteSpace(staffId))
			{
				ErrorText.Value = TextSource.GetText( "dialog_config_failure" );
				return;
			}
				
			// Clears an error left by a previous attempt before the new one starts.
			ErrorText.Value = string.Empty;
			IsLoading.Value = true;
			try
			{
				BackendData backend = await QueryBackendForCompany(companyId).AnyContext();
                await CheckForStaff(backend, staffId).AnyContext();
				// Runs only after CheckForStaff has passed, so a backend is never stored for an
				// unknown staff id.
				await StoreBackend(backend).AnyContext();
				
				await _navigationService.Navigate<StaffLoginViewModel, string>(staffId).AnyContext();
			}
			catch( Exception exception )
			{
				// Shows a localized message keyed by the exception, then rethrows so the command
				// still sees the failure; a failure during navigation also lands here.
				ErrorText.Value = TextSource.GetText( ErrorLogger.GetErrorKey( exception ) );
				throw;
			}
			finally
			{
				// Runs even when the catch rethrows, so the loading state never stays on.
				IsLoading.Value = false;
			}
		}


		private async Task<BackendData> QueryBackendForCompany(string companyId)
		{
			Logger.Info("Retrieving Backend for " + companyId);
			BackendData backend = await _companyRegistrationService.QueryBackendForCompany( companyId ).AnyContext();
			Logger.Info( $"Backend retrieved: {backend}" );
			return backend;
		}

        private async Task CheckForStaff(BackendData backend, string staffId)
        {
            Logger.Info($"Checking Backend {backend} for staffId {staffId}");
            bool staffExists = await _staffService.CheckForStaff(backend, staffId).AnyContext();
            if (!staffExists)
            {
                // A false answer from the staff service becomes an exception, so it reaches the
                // same catch in RegisterCompany as service errors.
                throw new UnknownStaffException($"StaffId {staffId} does not exist on backend {backend}!");
            }
            Logger.Info($"StaffId {staffId} exists on backend {backend}");
        }

        private async Task StoreBackend(BackendData backend)
        {
			Logger.Info($"Storing backend {backend} locally");
			await _companyRegistrationService.StoreBackendLocally( backend ).AnyContext();
			Logger.Info("Backend stored");
        }
    }
}
