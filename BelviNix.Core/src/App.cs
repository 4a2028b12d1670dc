/*
 * Registers the app's services with the MvvmCross IoC container and sets the custom start object,
 * all inside Initialize. Database types are registered first, then the password, settings,
 * company, staff, patient, sync and questionnaire services, then the questionnaire preparers, and
 * last the HTTP provider and AppStart. Most registrations are lazy, so a type is built the first
 * time it is resolved. The few eager ones are built during Initialize itself, so anything their
 * constructors resolve must already be registered.
 */
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite.Services;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Database;
using BelviNix.Core.Services.Password;
using BelviNix.Core.Services.Questionnaire;
using BelviNix.Core.Services.Settings;
using BelviNix.Core.Services.Sync;
using BelviNix.Core.Preparer;
using Mvx = MvvmCross.Mvx;

namespace BelviNix.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // The whole registration runs inside one using block, so the StopwatchUtils instance
            // is disposed only after the last registration and RegisterCustomAppStart have
            // returned.
            using (new StopwatchUtils("App Initialize"))
            {
                RegisterDatabase();
                RegisterServices();
                RegisterPreparer();

                // HttpProvider:
                Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITallevioHttpProvider, TallevioHttpProvider>();

                // Company registration while no backend is stored, staff login after that.
                RegisterCustomAppStart<AppStart>();
            }
        }

        private static void RegisterDatabase()
        {
            // Eager: AppSchemaManager is constructed here, before any other type in this method is
            // registered, so its constructor cannot rely on them.
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IAppSchemaManager, AppSchemaManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDatabaseConnectionService, DatabaseConnectionService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDatabaseService, DatabaseService>();
        }

        private static void RegisterServices()
        {
            // Also eager, and it is built while only the database types are registered.
            Mvx.IoCProvider.ConstructAndRegisterSingleton<ICryptService, AESThenHMACCryptService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPasswordService, PasswordService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppSettingsService, AppSettingsService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICompanyRegistrationService, CompanyRegistrationService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IStaffService, StaffService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPatientService, PatientService>();

            // Sync
            Mvx.IoCProvider.ConstructAndRegisterSingleton<ISyncSettings, SyncSettings>();
            // SyncSettings on the previous line is constructed eagerly, while SyncService waits
            // until it is first resolved.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISyncService, SyncService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IQuestionnaireService, QuestionnaireService>();
        }

        private static void RegisterPreparer()
        {
            // The concrete preparer classes below are registered under their own type rather than
            // an interface, so they are resolved by class; the factory registered here is lazy
            // like them.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IQuestionnairePreparerFactory, QuestionnairePreparerFactory>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<QuestionnaireAdminPreparer, QuestionnaireAdminPreparer>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<QuestionnaireAdminPreparerV3, QuestionnaireAdminPreparerV3>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<QuestionnaireMdsPreparer, QuestionnaireMdsPreparer>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<QuestionnaireMdsPreparerV3, QuestionnaireMdsPreparerV3>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<QuestionnaireHwPreparer, QuestionnaireHwPreparer>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<QuestionnaireMhPreparer, QuestionnaireMhPreparer>();
        }
    }
}
