/*
 * Runs shared start-up for every view model derived from it: the sealed Initialize loads the
 * translation resources for the current culture once per process, then awaits the subclass hook
 * InitViewModelAsync. Failures in that hook are logged and passed to OnError instead of reaching
 * the caller.
 */
using System.Globalization;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.MvvmCross.Plugins.Localisation.ViewModels;
using MvvmCross;
using MvvmCross.Plugin.JsonLocalization;

namespace BelviNix.Core.ViewModels.Base
{
    public abstract class BaseViewModel : LocalizedViewModel
    {
        /// <summary>
        /// Static, so one load covers all subclasses; it is set only after LoadResources has
        /// returned.
        /// </summary>
        private static bool _languageInitialized = false;

        public sealed override async Task Initialize()
        {
            UpdateTranslationLanguage();

            Logger.Debug("Initializing " + GetType().Name);

            try
            {
                await InitViewModelAsync().AnyContext();
            }
            catch (System.Exception e)
            {
                Logger.Error("Could not initialize " + GetType().Name + "! " + e);
                OnError(e);
            }
            
        }

        protected virtual void OnError(System.Exception e)
        {
            
        }

        protected virtual Task InitViewModelAsync()
        {
            return Task.CompletedTask;
        }

        private void UpdateTranslationLanguage()
        {
            if (!_languageInitialized)
            {
                Mvx.IoCProvider.Resolve<IMvxTextProviderBuilder>().LoadResources(CultureInfo.CurrentCulture.Name);
                _languageInitialized = true;
            }
        }
    }
}
