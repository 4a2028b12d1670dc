// Stand-in for MvvmCross's Android platform and its AppCompat support package: only the members
// this project calls. There are no activities: screens are the navigation stack of the
// MvvmCross stand-in, shown by the phone host (stubs/Device).
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter
    {
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidViewsContainer
    {
    }

    public class MvxAndroidViewsContainer : IMvxAndroidViewsContainer
    {
        public MvxAndroidViewsContainer(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        protected Context ApplicationContext { get; }
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>
    /// The host calls PlatformInitialize with the application before InitializePrimary. In the
    /// first-chance step the views container and the view presenter are created and registered
    /// as IMvxAndroidViewsContainer and IMvxAndroidViewPresenter.
    /// </summary>
    public abstract class MvxAndroidSetup : MvvmCross.Core.MvxSetup
    {
        private Context _applicationContext;

        public void PlatformInitialize(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        /// <summary>
        /// The assemblies holding the app's views: the setup's own.
        /// </summary>
        protected IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();
            Mvx.IoCProvider.RegisterSingleton(CreateViewsContainer(_applicationContext));
            Mvx.IoCProvider.RegisterSingleton(CreateViewPresenter());
        }

        protected abstract IMvxAndroidViewPresenter CreateViewPresenter();

        protected virtual IMvxAndroidViewsContainer CreateViewsContainer(Context applicationContext)
        {
            return new MvxAndroidViewsContainer(applicationContext);
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public class MvxAppCompatViewPresenter : IMvxAndroidViewPresenter
    {
        public MvxAppCompatViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
        }
    }

    public abstract class MvxAppCompatSetup : MvvmCross.Platforms.Android.Core.MvxAndroidSetup
    {
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MvxAppCompatViewPresenter(AndroidViewAssemblies);
        }
    }
}
