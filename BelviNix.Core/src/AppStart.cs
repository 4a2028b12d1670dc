/*
 * Picks the first screen at startup. While no backend record is stored it opens company login, and
 * after that it opens staff login. MvvmCross calls NavigateToFirstViewModel once the application
 * is ready, and the registration service is the only state it consults.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using BelviNix.Core.Services;
using BelviNix.Core.ViewModels;

namespace BelviNix.Core
{
    /// <summary>
    /// Opens company registration while no backend is stored, staff login after that.
    /// </summary>
    public class AppStart : MvxAppStart
    {
        private readonly ICompanyRegistrationService _companyRegistrationService;

        public AppStart(IMvxApplication application, IMvxNavigationService navigationService, ICompanyRegistrationService companyRegistrationService)
            : base(application, navigationService)
        {
            _companyRegistrationService = companyRegistrationService.NotNull();
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            // GetLocalBackend returns null only while no backend row exists, so every device that
            // has stored a backend always lands on staff login.
            if (await _companyRegistrationService.GetLocalBackend().AnyContext() == null)
            {
                await NavigationService.Navigate<CompanyLoginViewModel>().AnyContext();
            }
            else
            {
                await NavigationService.Navigate<StaffLoginViewModel>().AnyContext();
            }
        }
    }
}
