/*
 * Configures the Android MvvmCross host. It chooses the App class, sends Serilog logging to the
 * Android log and registers platform services in the Mvx IoC container. The database
 * configuration, popup service, device info and HTTP client provider are registered in
 * InitializeFirstChance, before the core app is created, so the app can resolve them. The text
 * provider is registered in InitializeLastChance, after base initialization. Value converters, the
 * view presenter, a custom views container and the view-model assembly list come from base-class
 * overrides, and each setup phase is timed with stopwatch traces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Net.Http;
using Android.Content;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Converters;
using MvvmCross.Localization;
using MvvmCross.Binding.Combiners;
using MvvmCross.ViewModels;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Droid.Support.V7.AppCompat;
using ModernHttpClient;
using Serilog;
using BelviNix.Core;
using BelviNix.Core.Services.Popup;
using BelviNix.Droid.Converter;
using BelviNix.Droid.Service.Popup;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.Common.Types.DeviceInfo;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Debugging;
using Prinonor.Common.MvvmCross;
using Prinonor.Common.MvvmCross.Droid.Providers;
using BelviNix.Droid.Presenter;

namespace BelviNix.Droid
{
    public class Setup : MvxAppCompatSetup
    {
        public Setup()
        {
            // Records the elapsed time on the shared application stopwatch once the constructor
            // finishes, so it can be compared with the later phase traces.
            BelviNixApplication.Stopwatch.TraceStopwatch("Setup - Constructor Total");
        }

        protected override void InitializeFirstChance()
        {
            // The using block times only the work inside it, while the trace after the block
            // reports the cumulative application stopwatch.
            using (new StopwatchUtils("Setup - InitializeFirstChance"))
            {
                // Base initialization runs first so the IoC container is ready for the
                // registrations that follow.
                base.InitializeFirstChance();

                // On Android the Personal folder resolves to the app's private files directory,
                // which becomes the root for the database configuration.
                var baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                Mvx.IoCProvider.RegisterSingleton<IDatabaseConfiguration>(new DatabaseConfiguration(baseFolder));

                //Register the 'PopupService'.
                Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPopupService, DroidPopupService>();

                // This instance is created eagerly, unlike the popup service above, which is
                // constructed only when it is first resolved.
                Mvx.IoCProvider.RegisterSingleton<IDeviceInfoProvider>(new DeviceInfoProvider());
                
                //Register the HttpClientProvider.
                InitializeHttpClient();    
            }

            BelviNixApplication.Stopwatch.TraceStopwatch("Setup - InitializeFirstChance Total");
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override void InitializeLastChance()
        {
            using (new StopwatchUtils("Setup - InitializeLastChance"))
            {
                base.InitializeLastChance();

                //Register the Text Provider Builder.
                InitializeTextProvider();

                InitializeFFImageLoading();
            }
            
            BelviNixApplication.Stopwatch.TraceStopwatch("Setup - InitializeLastChance Total");
        }

        public override MvxLogProviderType GetDefaultLogProviderType() => MvxLogProviderType.Serilog;

        protected override IMvxLogProvider CreateLogProvider()
        {
            // The static Serilog logger must be configured before the base provider is built,
            // because GetDefaultLogProviderType selects Serilog. Events at Debug level and above
            // go to the Android log, each tagged with a fixed SourceContext.
            Log.Logger = new LoggerConfiguration()
             .MinimumLevel.Debug()
             .WriteTo.AndroidLog()
             .Enrich.WithProperty("SourceContext", "BELVINIX-Mobile")
             .CreateLogger();
            return base.CreateLogProvider();
        }

        /// <summary>
        /// Register the Http Client.
        /// </summary>
        private static void InitializeHttpClient()
        {
            // NativeMessageHandler from ModernHttpClient sends requests through the platform's
            // native networking stack instead of the managed handler.
            var httpClientProvider = new HttpClientProvider
            {
                MessageHandler = new NativeMessageHandler()
            };

            // Registered under its concrete type, so consumers resolve HttpClientProvider itself
            // rather than an interface.
            Mvx.IoCProvider.RegisterSingleton(httpClientProvider);
        }

        /// <summary>
        /// Register the Text Provider Builder.
        /// </summary>
        private void InitializeTextProvider()
        {
            // IoCConstruct builds the builder and fills its constructor dependencies from the
            // container. Both registrations below share this one instance, so the builder and the
            // provider it exposes stay consistent.
            var textProviderBuilder = Mvx.IoCProvider.IoCConstruct<TextProviderBuilder>();

            //Register the MvxTextProviderBuilder
            Mvx.IoCProvider.RegisterSingleton<MvvmCross.Plugin.JsonLocalization.IMvxTextProviderBuilder>(textProviderBuilder);

            //Register the MvxTextProvider
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(textProviderBuilder.TextProvider);
        }

        private void InitializeFFImageLoading()
        {
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // AndroidViewAssemblies supplies the assemblies that are scanned for views.
            return new MvxAppCompatViewPresenter(AndroidViewAssemblies);
        }

        protected override IMvxAndroidViewsContainer CreateViewsContainer(Context applicationContext)
        {
            // The custom container replaces the default one that maps view models to Android
            // views.
            return new TallevioViewsContainer(applicationContext);
        }

        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            //Register the value combiners. This must be done first so the 'ValidationErrorToString'.
            //converter can be registered
            Mvx.IoCProvider.CallbackWhenRegistered<IMvxValueCombinerRegistry>(reg => {
                // The callback defers adding the combiner until the combiner registry has been
                // registered.
                reg.AddOrOverwrite("CombineValidationErrors", new ValidationErrorCombiner());
            });

            //Register the base value converters.
            base.FillValueConverters(registry);

            //Register the 'Visibility' value converter.
            registry.AddOrOverwrite(ConverterNames.Visibility, new MvvmCross.Plugin.Visibility.MvxVisibilityValueConverter());
            //Register the 'BooleanInverter' value converter.
            registry.AddOrOverwrite(ConverterNames.BooleanInverter, new BooleanInverterValueConverter());

            // Each converter is keyed by a string name used in bindings. AddOrOverwrite replaces
            // any converter already registered under the same name, including those added by
            // base.FillValueConverters.
            registry.AddOrOverwrite("DateTimeToString", new DateTimeToStringConverter());
            registry.AddOrOverwrite("NullableDateTimeToString", new NullableDateTimeToStringConverter());
            registry.AddOrOverwrite("LogSeverityToString", new LogSeverityToStringConverter());
            registry.AddOrOverwrite("QuestionnaireStateToIcon", new QuestionnaireStateToIconConverter());
            registry.AddOrOverwrite("SubSequentialNumber", new SubSequentialNumberConverter());
            // This converter gets the default language binder, so the error text it produces
            // follows the current localisation.
            registry.AddOrOverwrite("ValidationErrorToString", new ValidationErrorToStringConverter(EventedLanguageBinder.Default));
        }

        public override IEnumerable<Assembly> GetViewModelAssemblies()
        {
            // Adding the platform assembly lets view models defined in the Droid project be found
            // alongside those returned by the base method.
            var coreAssemblies = new List<Assembly>
            {
                typeof(Setup).Assembly
            };

            return base.GetViewModelAssemblies().Concat(coreAssemblies);
        }
    }
}
