using Android.Content;
using MvvmCross.Platforms.Android.Views;

namespace BelviNix.Droid.Presenter
{
    /// <summary>
    /// The app's views container. The screens are shown by the host, so it adds nothing to the
    /// base container.
    /// </summary>
    public class TallevioViewsContainer : MvxAndroidViewsContainer
    {
        public TallevioViewsContainer(Context applicationContext) : base(applicationContext)
        {
        }
    }
}
