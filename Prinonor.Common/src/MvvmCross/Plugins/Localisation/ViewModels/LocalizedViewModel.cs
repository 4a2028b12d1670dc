using System;
using MvvmCross.Localization;
using MvvmCross.ViewModels;

namespace Prinonor.MvvmCross.Plugins.Localisation.ViewModels
{
    /// <summary>
    /// A view model with a title and the texts of the current language.
    /// </summary>
    public abstract class LocalizedViewModel : MvxViewModel, IDisposable
    {
        private string _title;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public IMvxLanguageBinder TextSource => EventedLanguageBinder.Default;

        public virtual void Dispose()
        {
        }
    }
}
