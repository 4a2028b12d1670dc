/*
 * Builds the app core for one test in a fixed order: it clears all singletons, reports internet
 * access, creates a temp folder with a copy of the seed data, starts a local BackendServer on a
 * free port, and points the portal URL at it. It then registers infrastructure services and runs
 * the app's own initialization. Every static accessor reads the process-wide Mvx.IoCProvider, so
 * only one harness can be live at a time, and constructing a new one discards the previous
 * container. The polling helpers Eventually and Screen, along with LogIn and Synchronise, let
 * tests drive screens or call services directly. The instance members own the backend and restart
 * or stop it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BelviNix.Backend;
using BelviNix.Core;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Password;
using BelviNix.Core.Services.Sync;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Types.DeviceInfo;
using Prinonor.MvvmCross.Plugins.Localisation;
using Xamarin.Essentials;

namespace BelviNix.Tests.Support
{
    /// <summary>
    /// The app's services on a fresh IoC container, a temporary database folder and the backend
    /// stand-in on a free port with a copy of its seed data.
    /// </summary>
    public sealed class CoreHarness : IDisposable
    {
        public const string Company = "demo";
        public const string StaffId = "1001";
        public const string Password = "pflege1001";

        /// <summary>
        /// This is the backend's copy of the seed data. RestartBackend reuses the same file.
        /// </summary>
        private readonly string _dataFile;

        public CoreHarness()
        {
            // Clears any registrations left by an earlier harness so that none leak into this
            // test.
            MvxSingleton.ClearAllSingletons();
            // Code that reads Connectivity sees the device as online.
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            Folder = Directory.CreateTempSubdirectory("belvinix").FullName;
            _dataFile = Path.Combine(Folder, "backend.json");
            // Copying keeps data.json in the output folder untouched whatever the backend does to
            // its file.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data.json"), _dataFile);
            Port = FreePort();
            Backend = new BackendServer(_dataFile, Port);
            Backend.Start();
            // The environment variable is process-wide and must be set before any company query,
            // because CompanyRegistrationService reads its portal URL from it.
            Environment.SetEnvironmentVariable(CompanyRegistrationService.PortalUrlVariable, $"http://localhost:{Port}/portal");

            var ioc = Mvx.IoCProvider;
            // The app's database lives under the temp folder, so every test starts empty.
            ioc.RegisterSingleton<IDatabaseConfiguration>(new DatabaseConfiguration(Path.Combine(Folder, "db")));
            ioc.RegisterSingleton(new HttpClientProvider());
            ioc.RegisterSingleton<IDeviceInfoProvider>(new TestDevice());
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessenger());
            // App.Initialize and IoCConstruct resolve from this same container, so everything
            // registered above is available to them.
            InitializeApp();
        }

        public string Folder { get; }
        public int Port { get; }
        public BackendServer Backend { get; private set; }

        public static T Get<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>
        /// The cast to the concrete type gives tests Stack and AfterNavigate. It throws
        /// InvalidCastException if another implementation is registered.
        /// </summary>
        public static MvxNavigationService Navigation => (MvxNavigationService)Get<IMvxNavigationService>();

        /// <summary>
        /// What Setup registers around App.Initialize: the navigation service and the texts.
        /// </summary>
        private static void InitializeApp()
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            var app = new App();
            ioc.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
            // IoCConstruct fills the builder's constructor from the container. Text below always
            // reads the de-CH resources with a null namespace and type name.
            var texts = ioc.IoCConstruct<TextProviderBuilder>();
            texts.LoadResources("de-CH");
            ioc.RegisterSingleton<IMvxTextProviderBuilder>(texts);
            ioc.RegisterSingleton<IMvxTextProvider>(texts.TextProvider);
        }

        public static string Text(string key) => Get<IMvxTextProvider>().GetText(null, null, key);

        /// <summary>
        /// Waits up to ten seconds for work the app finishes in the background.
        /// </summary>
        public static async Task Eventually(Func<Task<bool>> condition)
        {
            // The limit is 500 × 20 ms, which is ten seconds. The condition is checked before each
            // delay, so an already-true condition returns at once, and on timeout the method
            // returns without throwing.
            for (var i = 0; i < 500 && !await condition(); i++)
            {
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// Waits until a screen of the given type is on top and returns it.
        /// </summary>
        public static async Task<T> Screen<T>() where T : class
        {
            // Only the top of the stack counts, so a matching screen further down is ignored.
            // After 300 × 20 ms, about six seconds, it throws, naming the type that is on top.
            for (var i = 0; i < 300; i++)
            {
                if (Navigation.Stack.LastOrDefault() is T screen)
                {
                    return screen;
                }
                await Task.Delay(20);
            }
            throw new TimeoutException($"{typeof(T).Name} did not open; on top: {Navigation.Stack.LastOrDefault()?.GetType().Name}");
        }

        /// <summary>
        /// Registers the company and logs the staff member in, as the first two screens do.
        /// </summary>
        public static async Task LogIn(string staffId = StaffId, string password = Password)
        {
            var registration = Get<ICompanyRegistrationService>();
            // The company is queried and stored first, then the staff credentials are
            // authenticated. The password is stored before Login is called with the authentication
            // result.
            await registration.StoreBackendLocally(await registration.QueryBackendForCompany(Company));
            var staff = Get<IStaffService>();
            var login = await staff.Authenticate(staffId, password);
            Get<IPasswordService>().StorePassword(password, staffId);
            await staff.Login(login);
        }

        /// <summary>
        /// Runs one synchronisation and returns its finished progress.
        /// </summary>
        public static async Task<SyncProgress> Synchronise()
        {
            // RunContinuationsAsynchronously keeps the awaiting test from continuing on the thread
            // that publishes the event. Subscribing before the request means a fast finish cannot
            // be missed.
            var finished = new TaskCompletionSource<SyncProgress>(TaskCreationOptions.RunContinuationsAsynchronously);
            using (Get<IMvxMessenger>().Subscribe<SyncFinishedEvent>(e => finished.TrySetResult(e.Progress)))
            {
                Get<ISyncService>().RequestSynchronization();
                // WaitAsync throws TimeoutException after 30 seconds. Leaving the using block
                // removes the subscription either way.
                return await finished.Task.WaitAsync(TimeSpan.FromSeconds(30));
            }
        }

        public void RestartBackend()
        {
            // The old server is stopped before the new one binds the same port.
            Backend.Stop();
            Backend = new BackendServer(_dataFile, Port);
            Backend.Start();
        }

        public void Dispose()
        {
            // Singletons are cleared here as well, so no later test can resolve this harness's
            // services.
            Backend.Stop();
            MvxSingleton.ClearAllSingletons();
        }

        private static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped so the
            // backend can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Gives a fixed device id and version 1.0, so device data is the same in every run.
        /// </summary>
        private class TestDevice : IDeviceInfoProvider
        {
            public string UniqueDeviceId => "test-device";
            public Version Version => new Version(1, 0);
        }
    }
}
