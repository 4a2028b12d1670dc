/*
 * A dialog view model that carries a title and message set at construction and, when disposed,
 * asks the navigation service to close its own view without awaiting that before the base disposal
 * runs.
 */
using MvvmCross.Navigation;
using BelviNix.Core.ViewModels.Base;
using Prinonor.Common;
using Prinonor.Common.Extensions;

namespace BelviNix.Core.ViewModels.Dialog
{
    public class LoadingDialogViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public LoadingDialogViewModel(IMvxNavigationService navigationService, string title, string message)
        {
            _navigationService = navigationService.NotNull(nameof(navigationService));

            Title = title;
            Message = message;
        }

        public string Message { get; }
        
        public override void Dispose()
        {
            _navigationService.Close(this).FireAndForget();

            base.Dispose();
        }
    }
}
