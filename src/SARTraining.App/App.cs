/*
 * Starts the desktop application through a gated sequence. It first builds a dependency-injection
 * container in which every SQLite repository shares one database path, initializing that database
 * before anything is registered. Startup then passes through license activation (only when the
 * license is not usable), terms acceptance (only when not yet accepted) and login, each shown as a
 * modal dialog. The signed-in account's name and e-mail are copied onto the shared data store's
 * current user, and only then is the main window shown. Crashes from the dispatcher, the AppDomain
 * and unobserved tasks are appended to a log file beside the executable.
 */
using System;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;
using SARTraining.App.Views;
using SARTraining.App.Views.Pages;
using SARTraining.Core.Services;
using SARTraining.Core.Services.Mock;
using SARTraining.Data;

namespace SARTraining.App
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Assigned only inside OnStartup once ConfigureServices has returned. If ConfigureServices
        /// throws, the field stays null for the rest of the process.
        /// </summary>
        private IServiceProvider? _services;

        /// <summary>
        /// Only valid after OnStartup has built the provider. Before that the field is
        /// null despite the null-forgiving operator.
        /// </summary>
        public static IServiceProvider Services =>
            ((App)System.Windows.Application.Current)._services!;

        /// <summary>
        /// The order matters. Exception handlers are hooked first and the shutdown mode is set
        /// before any dialog opens. The provider is then built, and license, terms and login must
        /// each succeed in turn before the main window is created. Any exception thrown on this
        /// path lands in the catch block, which logs it and exits with code -1.
        /// </summary>
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            // Calling the base first keeps the standard Startup event firing before the custom
            // sequence below.
            base.OnStartup(e);

            // Handles exceptions thrown on the UI thread. The user sees only the exception's
            // Message, while the full exception text, including the stack trace, goes to the log
            // file.
            DispatcherUnhandledException += (_, args) =>
            {
                LogFatal("Dispatcher", args.Exception);
                System.Windows.MessageBox.Show(
                    "An unexpected error occurred:\n\n" + args.Exception.Message,
                    "Rescue 712",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
                // Marking the exception handled stops WPF from terminating the process. The
                // application keeps running after the user dismisses the message box.
                args.Handled = true;
            };
            // This handler only logs. ExceptionObject is typed as object, so a thrown value that
            // is not an Exception becomes null through the cast, and only the source header is
            // written.
            AppDomain.CurrentDomain.UnhandledException += (_, args) =>
                LogFatal("AppDomain", args.ExceptionObject as Exception);
            // Faulted tasks whose exception was never observed are logged here. The exception is
            // not marked observed, so the runtime's default handling still applies.
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (_, args) =>
                LogFatal("Task", args.Exception);

            // Each dialog below (activation, terms, login) is the only open window while it runs.
            // Under the default mode, closing it would end the application before the main window
            // exists. Explicit shutdown keeps the process alive until the mode is switched below.
            ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            try
            {
                // ConfigureServices also creates or initializes the database file, so a database
                // failure surfaces in the catch block below rather than later in a page.
                var services = new ServiceCollection();
                ConfigureServices(services);
                _services = services.BuildServiceProvider();

                // The license is refreshed before IsUsable is read, so the check sees the
                // refreshed state rather than whatever was loaded at construction.
                var license = _services.GetRequiredService<SARTraining.Core.Services.ILicenseService>();
                license.RefreshIfDue();
                if (!license.IsUsable)
                {
                    var activation = _services.GetRequiredService<Views.ActivationWindow>();
                    // ShowDialog returns a nullable bool, so both false and null count as not
                    // activated. Shutdown followed by return skips terms, login and the main
                    // window entirely.
                    if (activation.ShowDialog() != true)
                    {
                        Shutdown();
                        return;
                    }
                }

                // EULA acceptance — after license, before login.
                if (!EulaAcceptance.IsAccepted())
                {
                    // Resolved only when terms are not yet accepted, which means an accepted
                    // installation never constructs the window.
                    var eula = _services.GetRequiredService<Views.EulaWindow>();
                    if (eula.ShowDialog() != true)
                    {
                        Shutdown();
                        return;
                    }
                }

                // Login is shown on every start regardless of the license and terms outcome. The
                // main window is reached only when this dialog returns true.
                var login = _services.GetRequiredService<LoginWindow>();
                if (login.ShowDialog() != true)
                {
                    Shutdown();
                    return;
                }

                // Must follow a successful login so the account service has a current account to
                // copy, and it runs before the main window is resolved and shown.
                ApplyIdentity();
                var main = _services.GetRequiredService<MainWindow>();
                // Setting MainWindow before switching the mode is what lets OnMainWindowClose know
                // which window ends the application.
                MainWindow = main;
                ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;

                main.Show();
            }
            catch (Exception ex)
            {
                // The failure is logged before the message box opens, so the record exists even if
                // showing the box itself fails.
                LogFatal("Startup", ex);
                System.Windows.MessageBox.Show(
                    $"The application failed to start:\n\n{ex}",
                    "Rescue 712",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
                // Sets the process exit code to -1, which distinguishes a failed start from the
                // code 0 used when a dialog is cancelled.
                Shutdown(-1);
            }
        }

        /// <summary>
        /// Copies the signed-in account's name and e-mail onto the data store's
        /// current-user record.
        /// </summary>
        private void ApplyIdentity()
        {
            // The null-forgiving operator relies on the call order in OnStartup, where this method
            // runs only after the provider has been built. With no signed-in account, the store's
            // user is left untouched.
            var account = _services!.GetRequiredService<IAccountService>().CurrentAccount;
            if (account is null) return;

            // The store is a singleton, so these edits reach every service that received the same
            // MockDataStore instance.
            var store = _services.GetRequiredService<MockDataStore>();
            var user = store.CurrentUser;
            // The name is split at the first space only, and empty entries are kept. For example,
            // "Ana Maria Lopez" gives FirstName "Ana" and LastName "Maria Lopez", and "Ana" gives
            // FirstName "Ana" with an empty LastName. A leading space, as in " Ana", gives an
            // empty FirstName and LastName "Ana".
            var parts = account.DisplayName.Split(' ', 2, StringSplitOptions.None);
            user.FirstName = parts[0];
            user.LastName = parts.Length > 1 ? parts[1] : string.Empty;
            // A blank or whitespace-only account e-mail keeps the e-mail already held on the
            // store's user instead of clearing it.
            if (!string.IsNullOrWhiteSpace(account.Email))
            {
                user.Email = account.Email;
            }
        }

        /// <summary>
        /// Appended early so a crash *before* the main window exists is recorded
        /// — the one thing Windows can't tell you when the app dies at startup.
        /// </summary>
        private static void LogFatal(string source, Exception? ex)
        {
            // Every I/O error is swallowed, because this method runs inside exception handlers,
            // where a second exception would replace or hide the one being recorded.
            try
            {
                // Each entry is a round-trip ("o") local timestamp, the source label and the
                // exception text, followed by a blank line. A null exception writes an empty line
                // after the header.
                File.AppendAllText(
                    Path.Combine(AppContext.BaseDirectory, "startup-error.log"),
                    $"[{DateTime.Now:o}] {source}\n{ex}\n\n");
            }
            catch { }
        }

        /// <summary>
        /// Repositories are mostly registered as ready-made instances, services as singletons, and
        /// view models, pages and startup dialogs as transients.
        /// </summary>
        private static void ConfigureServices(IServiceCollection services)
        {
            // The database is initialized at registration time, before any repository instance
            // below is constructed against the same path.
            var dbPath = AppPaths.DbPath;
            DatabaseInitializer.Initialize(dbPath);

            // Passing an instance constructs the repository immediately, during registration, and
            // the container hands out that same object on every resolve.
            services.AddSingleton<IProgressRepository>(new SqliteProgressRepository(dbPath));
            services.AddSingleton<IContentRepository>(new SqliteContentRepository(dbPath));
            services.AddSingleton<ICertificateTemplateRepository>(new SqliteCertificateTemplateRepository(dbPath));
            services.AddSingleton<IAccountRepository>(new SqliteAccountRepository(dbPath));
            services.AddSingleton<IMemberRepository>(new SqliteMemberRepository(dbPath));
            services.AddSingleton<IGearRepository>(new SqliteGearRepository(dbPath));
            services.AddSingleton<ITrainingRepository>(new SqliteTrainingRepository(dbPath));
            services.AddSingleton<ITrainingCodeRepository>(new SqliteTrainingCodeRepository(dbPath));
            services.AddSingleton<IIncidentRepository>(new SqliteIncidentRepository(dbPath));
            services.AddSingleton<IAnimalRepository>(new SqliteAnimalRepository(dbPath));
            // The factory form defers construction to the first resolve because the repository
            // needs IPhiProtector. Factories run only when resolved, so it does not matter that
            // IPhiProtector is registered further down.
            services.AddSingleton<IAttachmentRepository>(sp => new SqliteAttachmentRepository(
                dbPath, sp.GetRequiredService<IPhiProtector>()));
            services.AddSingleton<ICredentialRepository>(new SqliteCredentialRepository(dbPath));
            services.AddSingleton<IVehicleRepository>(new SqliteVehicleRepository(dbPath));
            services.AddSingleton<IRadioRepository>(new SqliteRadioRepository(dbPath));
            services.AddSingleton<IRadioChannelRepository>(new SqliteRadioChannelRepository(dbPath));
            services.AddSingleton<IAvailabilityRepository>(new SqliteAvailabilityRepository(dbPath));
            services.AddSingleton<IDutyShiftRepository>(new SqliteDutyShiftRepository(dbPath));
            services.AddSingleton<IPhiConfigRepository>(new SqlitePhiConfigRepository(dbPath));
            services.AddSingleton<IPhiProtector, PhiProtector>();
            // Same deferred construction as the attachment repository, so both receive the single
            // IPhiProtector instance.
            services.AddSingleton<IMedicalRepository>(sp => new SqliteMedicalRepository(
                dbPath, sp.GetRequiredService<IPhiProtector>()));
            services.AddSingleton<IIncidentPlanRepository>(new SqliteIncidentPlanRepository(dbPath));
            services.AddSingleton<IResourceRepository>(new SqliteResourceRepository(dbPath));
            services.AddSingleton<IDroneRepository>(new SqliteDroneRepository(dbPath));
            services.AddSingleton<IVolunteerHourRepository>(new SqliteVolunteerHourRepository(dbPath));
            services.AddSingleton<IAwardRepository>(new SqliteAwardRepository(dbPath));
            services.AddSingleton<IMeetingRepository>(new SqliteMeetingRepository(dbPath));
            services.AddSingleton<IOrganizationRepository>(new SqliteOrganizationRepository(dbPath));
            services.AddSingleton<IReportTemplateRepository>(new SqliteReportTemplateRepository(dbPath));
            services.AddSingleton<IFinanceRepository>(new SqliteFinanceRepository(dbPath));
            services.AddSingleton<IPhotoRepository>(new SqlitePhotoRepository(dbPath));
            // Registered as a concrete instance so the license factory below can resolve it by its
            // own type.
            services.AddSingleton(new ActivationClient(AppPaths.ActivationTokenPath));
            services.AddSingleton<UpdateChecker>();
            // The factory builds the license service on first resolve, which happens in OnStartup
            // once the provider exists. It receives the license path, the trial path and the
            // shared activation client.
            services.AddSingleton<ILicenseService>(sp => new LicenseService(
                AppPaths.LicensePath, AppPaths.TrialPath, sp.GetRequiredService<ActivationClient>()));

            // Account & authentication.
            services.AddSingleton<IAccountService, AccountService>();

            // One shared store whose current user is overwritten by ApplyIdentity after login.
            services.AddSingleton<MockDataStore>();
            services.AddSingleton<IUserService, MockUserService>();
            services.AddSingleton<ICourseService, MockCourseService>();

            services.AddSingleton<IDashboardService, MockDashboardService>();
            services.AddSingleton<IScenarioService, MockScenarioService>();
            services.AddSingleton<ICertificationService, MockCertificationService>();
            services.AddSingleton<IResourceService, MockResourceService>();
            services.AddSingleton<IAchievementService, MockAchievementService>();
            services.AddSingleton<INotificationService, MockNotificationService>();
            services.AddSingleton<IAuthoringService, AuthoringService>();
            services.AddSingleton<IMemberService, MemberService>();
            services.AddSingleton<IGearService, GearService>();
            services.AddSingleton<ITrainingService, TrainingService>();
            services.AddSingleton<IIncidentService, IncidentService>();
            services.AddSingleton<IMissionPlanningService, MissionPlanningService>();
            services.AddSingleton<IFieldSyncService, FieldSyncService>();
            // Registered by its concrete type only, so consumers must request LanSyncServer itself
            // rather than an interface.
            services.AddSingleton<LanSyncServer>();
            services.AddSingleton<IDeploymentAnalyticsService, DeploymentAnalyticsService>();
            services.AddSingleton<IResourceManagementService, ResourceManagementService>();
            services.AddSingleton<IDroneService, DroneService>();
            services.AddSingleton<IAnimalService, AnimalService>();
            services.AddSingleton<IAlertsService, AlertsService>();
            services.AddSingleton<IAttachmentService, AttachmentService>();
            services.AddSingleton<ICredentialService, CredentialService>();
            services.AddSingleton<IVehicleService, VehicleService>();
            services.AddSingleton<ICommunicationsService, CommunicationsService>();
            services.AddSingleton<IAvailabilityService, AvailabilityService>();
            services.AddSingleton<IMedicalService, MedicalService>();
            services.AddSingleton<IMeetingService, MeetingService>();
            services.AddSingleton<IOrganizationService, OrganizationService>();
            services.AddSingleton<IFinanceService, FinanceService>();
            services.AddSingleton<IReportBuilderService, ReportBuilderService>();
            services.AddSingleton<IReportExporter, ReportExporter>();
            services.AddSingleton<IVolunteerHoursService, VolunteerHoursService>();
            services.AddSingleton<IVolunteerHoursExporter, VolunteerHoursExporter>();
            services.AddSingleton<IAwardsService, AwardsService>();
            services.AddSingleton<IPhotoService, PhotoService>();
            services.AddSingleton<IBadgeService, BadgeService>();
            services.AddSingleton<ISearchService, SearchService>();
            services.AddSingleton<ICalendarService, CalendarService>();
            services.AddSingleton<ICertificateService, CertificateService>();
            services.AddSingleton<ICertificateTemplateService, CertificateTemplateService>();
            services.AddSingleton<IInstructorReportExporter, InstructorReportExporter>();
            services.AddSingleton<ITrainingReportExporter, TrainingReportExporter>();
            services.AddSingleton<IIncidentReportExporter, IncidentReportExporter>();
            services.AddSingleton<IIcsFormService, IcsFormService>();
            services.AddSingleton<IIcsFormExporter, IcsFormExporter>();
            services.AddSingleton<IResourceRequestExporter, ResourceRequestExporter>();

            // A singleton, so one provider instance is shared by everything that depends on it.
            services.AddSingleton<PageProvider>();

            // Navigation — one instance, two access paths.
            services.AddSingleton<NavigationService>();
            // Forwarding to the concrete registration makes both types resolve to the same object.
            // Mapping the interface directly to NavigationService would create a second,
            // independent instance.
            services.AddSingleton<INavigationService>(sp => sp.GetRequiredService<NavigationService>());

            // A singleton view model, so its state lasts as long as the container does.
            services.AddSingleton<MainWindowViewModel>();

            // Transient view models produce a fresh instance on every resolve, so no state carries
            // over between separate resolutions.
            services.AddTransient<DashboardViewModel>();
            services.AddTransient<CoursesViewModel>();
            services.AddTransient<ScenariosViewModel>();
            services.AddTransient<CertificationsViewModel>();
            services.AddTransient<ResourcesViewModel>();
            services.AddTransient<AchievementsViewModel>();
            services.AddTransient<InstructorViewModel>();
            services.AddTransient<SettingsViewModel>();
            services.AddTransient<CourseDetailViewModel>();
            services.AddTransient<LessonPlayerViewModel>();
            services.AddTransient<AuthoringViewModel>();
            services.AddTransient<CourseEditorViewModel>();
            services.AddTransient<LessonEditorViewModel>();
            services.AddTransient<CertificateViewModel>();
            services.AddTransient<CertificateTemplatesViewModel>();
            services.AddTransient<MembersViewModel>();
            services.AddTransient<MemberEditorViewModel>();
            services.AddTransient<GearViewModel>();
            services.AddTransient<GearEditorViewModel>();
            services.AddTransient<MaintenanceViewModel>();
            services.AddTransient<TrainingViewModel>();
            services.AddTransient<TrainingSessionEditorViewModel>();
            services.AddTransient<TrainingCodesViewModel>();
            services.AddTransient<IncidentsViewModel>();
            services.AddTransient<IncidentEditorViewModel>();
            services.AddTransient<PlanningViewModel>();
            services.AddTransient<DeploymentAnalyticsViewModel>();
            services.AddTransient<ResourceManagementViewModel>();
            services.AddTransient<FieldSyncViewModel>();
            services.AddTransient<AnimalsViewModel>();
            services.AddTransient<AnimalEditorViewModel>();
            services.AddTransient<AlertsViewModel>();
            services.AddTransient<TeamCertificationsViewModel>();
            services.AddTransient<VehiclesViewModel>();
            services.AddTransient<VehicleEditorViewModel>();
            services.AddTransient<DronesViewModel>();
            services.AddTransient<DroneEditorViewModel>();
            services.AddTransient<CommunicationsViewModel>();
            services.AddTransient<RadioEditorViewModel>();
            services.AddTransient<SchedulerViewModel>();
            services.AddTransient<MedicalViewModel>();
            services.AddTransient<MedicalEditorViewModel>();
            services.AddTransient<VolunteerHoursViewModel>();
            services.AddTransient<AwardsViewModel>();
            services.AddTransient<MeetingsViewModel>();
            services.AddTransient<MeetingEditorViewModel>();
            services.AddTransient<OrganizationViewModel>();
            services.AddTransient<ReportBuilderViewModel>();
            services.AddTransient<FinanceViewModel>();
            services.AddTransient<SearchViewModel>();
            services.AddTransient<CalendarViewModel>();

            // The startup dialogs and their view models are transient, so each resolve yields a
            // new, unshown window.
            services.AddTransient<ActivationViewModel>();
            services.AddTransient<ActivationWindow>();
            services.AddTransient<EulaViewModel>();
            services.AddTransient<EulaWindow>();
            services.AddTransient<LoginViewModel>();
            services.AddTransient<LoginWindow>();
            // The main window is a singleton.
            services.AddSingleton<MainWindow>();

            // Pages are transient as well, so every resolution creates a new page instance with
            // its own dependencies.
            services.AddTransient<DashboardPage>();
            services.AddTransient<CoursesPage>();
            services.AddTransient<ScenariosPage>();
            services.AddTransient<CertificationsPage>();
            services.AddTransient<ResourcesPage>();
            services.AddTransient<AchievementsPage>();
            services.AddTransient<InstructorPage>();
            services.AddTransient<SettingsPage>();
            services.AddTransient<CourseDetailPage>();
            services.AddTransient<LessonPlayerPage>();
            services.AddTransient<AuthoringPage>();
            services.AddTransient<CourseEditorPage>();
            services.AddTransient<LessonEditorPage>();
            services.AddTransient<CertificatePage>();
            services.AddTransient<CertificateTemplatesPage>();
            services.AddTransient<MembersPage>();
            services.AddTransient<MemberEditorPage>();
            services.AddTransient<GearPage>();
            services.AddTransient<GearEditorPage>();
            services.AddTransient<MaintenancePage>();
            services.AddTransient<IncidentsPage>();
            services.AddTransient<IncidentEditorPage>();
            services.AddTransient<PlanningPage>();
            services.AddTransient<DeploymentAnalyticsPage>();
            services.AddTransient<ResourceManagementPage>();
            services.AddTransient<FieldSyncPage>();
            services.AddTransient<AnimalsPage>();
            services.AddTransient<AnimalEditorPage>();
            services.AddTransient<AlertsPage>();
            services.AddTransient<TeamCertificationsPage>();
            services.AddTransient<VehiclesPage>();
            services.AddTransient<VehicleEditorPage>();
            services.AddTransient<DronesPage>();
            services.AddTransient<DroneEditorPage>();
            services.AddTransient<CommunicationsPage>();
            services.AddTransient<RadioEditorPage>();
            services.AddTransient<SchedulerPage>();
            services.AddTransient<MedicalPage>();
            services.AddTransient<MedicalEditorPage>();
            services.AddTransient<VolunteerHoursPage>();
            services.AddTransient<AwardsPage>();
            services.AddTransient<MeetingsPage>();
            services.AddTransient<MeetingEditorPage>();
            services.AddTransient<OrganizationPage>();
            services.AddTransient<ReportBuilderPage>();
            services.AddTransient<FinancePage>();
            services.AddTransient<SearchPage>();
            services.AddTransient<CalendarPage>();
            // The last three page registrations extend the list of pages the container can
            // construct.
            services.AddTransient<TrainingCalendarPage>();
            services.AddTransient<TrainingSessionEditorPage>();
            services.AddTransient<TrainingCodesPage>();
        }
    }
}
