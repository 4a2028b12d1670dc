// Stand-in for Xamarin.Essentials (its Connectivity throws off-device): only the members this project calls.
using System.Threading;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    /// <summary>
    /// The device's network state: Internet until a run or test sets another one.
    /// </summary>
    public static class Connectivity
    {
        private static int _networkAccess = (int)NetworkAccess.Internet;

        public static NetworkAccess NetworkAccess => (NetworkAccess)Volatile.Read(ref _networkAccess);

        public static void SetNetworkAccess(NetworkAccess networkAccess)
        {
            Volatile.Write(ref _networkAccess, (int)networkAccess);
        }
    }
}
