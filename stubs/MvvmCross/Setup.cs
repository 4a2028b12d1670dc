// Stand-in for MvvmCross (not served by NuGet here): only the members this project calls.
// The platform-independent setup lifecycle that a platform setup derives from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
    /// <summary>
    /// InitializePrimary: the IoC container, then CreateLogProvider (whose base picks by
    /// GetDefaultLogProviderType) registered as IMvxLogProvider and IMvxLog.
    /// InitializeSecondary: InitializeFirstChance, the base services not yet registered
    /// (IMvxMessenger, IMvxNavigationService, IMvxValueConverterRegistry,
    /// IMvxValueCombinerRegistry), CreateApp registered as IMvxApplication, App.Initialize()
    /// (which registers IMvxAppStart), FillValueConverters, InitializeLastChance. The host then resolves IMvxAppStart and starts it.
    /// </summary>
    public abstract class MvxSetup
    {
        public IMvxApplication App { get; private set; }

        public virtual void InitializePrimary()
        {
            var ioc = MvxIoCProvider.Initialize();
            var logProvider = CreateLogProvider();
            ioc.RegisterSingleton(logProvider);
            ioc.RegisterSingleton(logProvider.GetLogFor("Default"));
        }

        public virtual void InitializeSecondary()
        {
            InitializeFirstChance();

            RegisterIfAbsent<IMvxMessenger>(() => new MvxMessenger());
            RegisterIfAbsent<IMvxNavigationService>(() => new MvxNavigationService());
            RegisterIfAbsent<IMvxValueConverterRegistry>(() => new MvxValueConverterRegistry());
            RegisterIfAbsent<IMvxValueCombinerRegistry>(() => new MvxValueCombinerRegistry());

            App = CreateApp();
            Mvx.IoCProvider.RegisterSingleton(App);
            App.Initialize();

            FillValueConverters(Mvx.IoCProvider.Resolve<IMvxValueConverterRegistry>());

            InitializeLastChance();
        }

        public virtual MvxLogProviderType GetDefaultLogProviderType() => MvxLogProviderType.Console;

        /// <summary>
        /// The view-model assemblies: by default the application's. The base FillValueConverters
        /// registers their converters.
        /// </summary>
        public virtual IEnumerable<Assembly> GetViewModelAssemblies() => new[] { App.GetType().Assembly };

        protected virtual IMvxLogProvider CreateLogProvider() => new MvxLogProvider(GetDefaultLogProviderType());

        protected virtual void InitializeFirstChance()
        {
        }

        protected abstract IMvxApplication CreateApp();

        /// <summary>
        /// Registers every public concrete IMvxValueConverter with a parameterless constructor found
        /// in GetViewModelAssemblies(), named after its class without a "ValueConverter" or
        /// "Converter" suffix.
        /// </summary>
        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            var converterTypes = GetViewModelAssemblies()
                .Distinct()
                .SelectMany(a => a.GetExportedTypes())
                .Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                    && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in converterTypes)
            {
                var name = type.Name;
                foreach (var suffix in new[] { "ValueConverter", "Converter" })
                {
                    if (name.EndsWith(suffix, StringComparison.Ordinal) && name.Length > suffix.Length)
                    {
                        name = name.Substring(0, name.Length - suffix.Length);
                        break;
                    }
                }
                registry.AddOrOverwrite(name, (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }

        protected virtual void InitializeLastChance()
        {
        }

        private static void RegisterIfAbsent<T>(Func<T> create) where T : class
        {
            if (!Mvx.IoCProvider.CanResolve<T>())
            {
                Mvx.IoCProvider.RegisterSingleton(create());
            }
        }
    }
}
