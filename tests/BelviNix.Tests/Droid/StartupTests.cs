/*
 * Boots the Android app the way the device does, and does it in the constructor so every test
 * starts from the same container. The boot clears the singletons, points HOME at a temporary
 * directory, runs the application's OnCreate, then runs both Setup initialization phases. The
 * first test checks that the core services, a preparer and every public view model with
 * interface-only constructors resolve. It then starts the app and expects the company login screen
 * alone on the navigation stack and a database file under the temporary home. The second test
 * looks converters and a value combiner up by name and checks what they produce under the de-CH
 * texts.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Preparer;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Popup;
using BelviNix.Core.Services.Questionnaire;
using BelviNix.Core.Services.Sync;
using BelviNix.Core.ViewModels;
using BelviNix.Droid;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.Navigation;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.ViewModels;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.Validation;
using Xunit;

namespace BelviNix.Tests.Droid
{
    /// <summary>
    /// The Android start-up as the phone runs it: application, Setup's lifecycle, app start.
    /// </summary>
    public class StartupTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own temporary
        /// directory and never sees another test's database files.
        /// </summary>
        private readonly string _home = Directory.CreateTempSubdirectory("belvinix-phone").FullName;
        /// <summary>
        /// Saved before the constructor overrides HOME so that Dispose can put it back; it is null
        /// when HOME was unset, and restoring null removes the variable again.
        /// </summary>
        private readonly string _previousHome = Environment.GetEnvironmentVariable("HOME");

        public StartupTests()
        {
            // Clears the MvvmCross singletons left by another test so that this setup builds a
            // fresh IoC container instead of meeting an existing one.
            MvxSingleton.ClearAllSingletons();
            // HOME is set before the application object is created, so anything derived from it
            // points into the temporary directory; the first test expects its database file there.
            Environment.SetEnvironmentVariable("HOME", _home);
            // IntPtr.Zero with DoNotTransfer gives the application no native handle to own;
            // OnCreate runs before Setup, as on the device.
            new BelviNixApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            var setup = new Setup();
            // The primary phase must come first, since the secondary phase works on the container
            // that the primary phase builds.
            setup.InitializePrimary();
            setup.InitializeSecondary();
        }

        public void Dispose()
        {
            // Restores HOME and clears the singletons so that later tests in the same process
            // start from scratch.
            Environment.SetEnvironmentVariable("HOME", _previousHome);
            MvxSingleton.ClearAllSingletons();
        }

        [Fact]
        public async Task EveryServiceAndScreenResolvesAndTheAppStartsWithCompanyRegistration()
        {
            var ioc = Mvx.IoCProvider;
            Assert.NotNull(ioc.Resolve<IPopupService>());
            Assert.NotNull(ioc.Resolve<ISyncService>());
            Assert.NotNull(ioc.Resolve<IQuestionnaireService>());
            Assert.NotNull(ioc.Resolve<IPatientService>());
            // Resolving the factory alone would not show that its preparers are wired, so it is
            // asked for the Mh preparer of version 1.
            Assert.NotNull(ioc.Resolve<IQuestionnairePreparerFactory>().Get((QuestionnaireType.Mh, 1)));
            // Screens are the public, concrete view models of the core assembly that have a
            // constructor taking only interfaces, which IoCConstruct can fill from the container
            // alone; view models that need other parameters are left out.
            var screens = typeof(SyncViewModel).Assembly.GetTypes().Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract && t.IsPublic && t.GetConstructors().Any(c => c.GetParameters().All(p => p.ParameterType.IsInterface)));
            // Each screen is built with its dependencies, so a missing registration fails here,
            // and Assert.All names the screen type that failed.
            Assert.All(screens, screen => Assert.NotNull(ioc.IoCConstruct(screen)));

            await ioc.Resolve<IMvxAppStart>().StartAsync();

            // The cast reaches the concrete service's Stack; Single fails if start-up left more or
            // fewer than one screen on it.
            var first = ((MvxNavigationService)ioc.Resolve<IMvxNavigationService>()).Stack.Single();
            Assert.IsType<CompanyLoginViewModel>(first);
            // The search recurses because the database file may sit in a subfolder of HOME.
            Assert.True(Directory.EnumerateFiles(_home, "*.db3", SearchOption.AllDirectories).Any());
        }

        [Fact]
        public void ConvertersFollowTheirRules()
        {
            // Loads the de-CH texts first, so converters that look up text, such as the severity
            // and validation ones, return the German strings asserted below.
            Mvx.IoCProvider.Resolve<IMvxTextProviderBuilder>().LoadResources("de-CH");
            var registry = Mvx.IoCProvider.Resolve<IMvxValueConverterRegistry>();
            // Looks a converter up by its registered name and converts with the invariant culture,
            // so any German formatting must come from the converter or the loaded texts.
            object Convert(string name, object value, object parameter = null) => registry.Find(name).Convert(value, typeof(string), parameter, CultureInfo.InvariantCulture);
            var date = new DateTime(2024, 3, 5, 14, 7, 0);
            var dateInput = new QuestionnaireDateInput(new RaiHwFrage(), new RaiAbklaerungHw(), AnswerSource.Wert, () => { }, null);

            Assert.Equal(false, Convert("BooleanInverter", true));
            // 5 March 2024 at 14:07 becomes 05.3.2024 14:07: a two-digit day, an unpadded month
            // and a 24-hour time.
            Assert.Equal("05.3.2024 14:07", Convert("DateTimeToString", date));
            // The date input passes its Format as the parameter: with IsDateTime false the output
            // is the date alone, and after setting it the same date includes the time.
            Assert.Equal("05.3.2024", Convert("NullableDateTimeToString", (DateTime?)date, dateInput.Format));
            dateInput.IsDateTime = true;
            Assert.Equal("05.3.2024 14:07", Convert("NullableDateTimeToString", (DateTime?)date, dateInput.Format));
            // A null date gives an empty string, not null.
            Assert.Equal(string.Empty, Convert("NullableDateTimeToString", null));
            Assert.Equal("Warnung", Convert("LogSeverityToString", LogSeverity.Warning));
            Assert.Equal("ic_questionnaire_locked", Convert("QuestionnaireStateToIcon", QuestionnaireState.Locked));
            // Counts like lower-case spreadsheet columns: 0 gives an empty string, 1 to 26 give a
            // to z, and 27 starts over at aa.
            Assert.Equal(new[] { "", "a", "z", "aa" }, new[] { 0, 1, 26, 27 }.Select(n => Convert("SubSequentialNumber", n)));
            // The error's argument 80 is put into the localized text.
            Assert.Equal("Höchstens 80 Zeichen.", Convert("ValidationErrorToString", new ValidationError("questionnaire_validation_maxlength", 80)));
            Assert.Equal(string.Empty, Convert("ValidationErrorToString", null));
            // The result is compared through ToString, so only its name is checked; false gives
            // Collapsed.
            Assert.Equal("Collapsed", Convert("Visibility", false).ToString());

            var error = new ValidationError("questionnaire_validation_novalue");
            // The combiner yields the first non-null error: the null is skipped and the later
            // error ignored, so combined must be the very instance passed second.
            Assert.True(Mvx.IoCProvider.Resolve<IMvxValueCombinerRegistry>().Find("CombineValidationErrors").TryGetValue(new object[] { null, error, new ValidationError("x") }, out var combined));
            Assert.Same(error, combined);
        }
    }
}
