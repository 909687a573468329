/*
 * Gives each test an isolated database and the container over it. A TestWorkspace creates a unique
 * temp folder and initialises a SQLite file there. Each Services call registers every repository
 * on that file and every Core service on those repositories, then returns a new provider. Each
 * provider builds its own singletons, so in-memory state such as an unlocked PHI key does not
 * carry to the next provider, while data in the file does. AppServices adds the App's exporters
 * and a NavRecorder on top, and Dispose releases pooled SQLite connections before deleting the
 * folder.
 */
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.Services;
using SARTraining.Core.Services;
using SARTraining.Core.Services.Mock;
using SARTraining.Data;

namespace SARTraining.Tests;

/// <summary>
/// A temporary folder with an initialised SQLite database, and the services wired over it the way
/// App.ConfigureServices wires them (repository on the path, service on the repository). Each
/// <see cref="Services"/> call builds a fresh provider over the same file, like a restart.
/// </summary>
public sealed class TestWorkspace : IDisposable
{
    /// <summary>
    /// A new Guid per workspace keeps repeated or parallel runs from sharing a folder.
    /// </summary>
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "sar-tests", Guid.NewGuid().ToString("N"));
    public string DbPath { get; }

    public TestWorkspace()
    {
        DbPath = Path.Combine(Folder, "app.db");
        // Runs once per workspace, before any provider exists, so every provider opens an already
        // initialised file.
        DatabaseInitializer.Initialize(DbPath);
    }

    /// <summary>A path inside the workspace folder.</summary>
    public string PathFor(string fileName) => Path.Combine(Folder, fileName);

    /// <summary>A page's XAML from the App's source, for markup that WPF, absent here, would load.</summary>
    public static XDocument PageXaml(string page)
    {
        // Walks up from the test binaries' folder to the one holding the solution file, then loads
        // the page from the App's source tree.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "SARTraining.sln"))) dir = dir.Parent!;
        return XDocument.Load(Path.Combine(dir.FullName, "src", "SARTraining.App", "Views", "Pages", page + ".xaml"));
    }

    /// <summary>The real licence service over the workspace's licence, trial and token files.</summary>
    public LicenseService License() =>
        new(PathFor("license.key"), PathFor("trial.dat"), new ActivationClient(PathFor("activation.token")));

    /// <summary>
    /// The services plus the App's own (exporters and the rest that App.cs registers), with
    /// <paramref name="nav"/> as the navigation service; view models come from <see cref="Vm{T}"/>.
    /// </summary>
    public ServiceProvider AppServices(NavRecorder nav, ILicenseService? license = null) => Services(license, s =>
    {
        // Registered as an instance, so the test keeps the same recorder and can read its Calls.
        s.AddSingleton<INavigationService>(nav);
        s.AddSingleton<IReportExporter, ReportExporter>();
        s.AddSingleton<IInstructorReportExporter, InstructorReportExporter>();
        s.AddSingleton<IIncidentReportExporter, IncidentReportExporter>();
        s.AddSingleton<IIcsFormExporter, IcsFormExporter>();
        s.AddSingleton<IResourceRequestExporter, ResourceRequestExporter>();
        s.AddSingleton<ITrainingReportExporter, TrainingReportExporter>();
        s.AddSingleton<IVolunteerHoursExporter, VolunteerHoursExporter>();
        s.AddSingleton<IBadgeService, BadgeService>();
        s.AddSingleton<ICertificateService, CertificateService>();
        // Registered under its concrete type only.
        s.AddSingleton<LanSyncServer>();
    });

    public ServiceProvider Services(ILicenseService? license = null, Action<IServiceCollection>? extra = null)
    {
        // Every repository gets this same path, so all of them share one database file.
        var db = DbPath;
        var s = new ServiceCollection();
        // Repositories built here are handed to the container as instances; it returns these
        // objects rather than creating its own.
        s.AddSingleton<IProgressRepository>(new SqliteProgressRepository(db));
        s.AddSingleton<IContentRepository>(new SqliteContentRepository(db));
        s.AddSingleton<ICertificateTemplateRepository>(new SqliteCertificateTemplateRepository(db));
        s.AddSingleton<IAccountRepository>(new SqliteAccountRepository(db));
        s.AddSingleton<IMemberRepository>(new SqliteMemberRepository(db));
        s.AddSingleton<IGearRepository>(new SqliteGearRepository(db));
        s.AddSingleton<ITrainingRepository>(new SqliteTrainingRepository(db));
        s.AddSingleton<ITrainingCodeRepository>(new SqliteTrainingCodeRepository(db));
        s.AddSingleton<IIncidentRepository>(new SqliteIncidentRepository(db));
        s.AddSingleton<IAnimalRepository>(new SqliteAnimalRepository(db));
        // Built by a factory because it needs the protector, which the container creates on first
        // use; the medical repository below does the same, so both share this provider's single
        // protector.
        s.AddSingleton<IAttachmentRepository>(sp => new SqliteAttachmentRepository(db, sp.GetRequiredService<IPhiProtector>()));
        s.AddSingleton<ICredentialRepository>(new SqliteCredentialRepository(db));
        s.AddSingleton<IVehicleRepository>(new SqliteVehicleRepository(db));
        s.AddSingleton<IRadioRepository>(new SqliteRadioRepository(db));
        s.AddSingleton<IRadioChannelRepository>(new SqliteRadioChannelRepository(db));
        s.AddSingleton<IAvailabilityRepository>(new SqliteAvailabilityRepository(db));
        s.AddSingleton<IDutyShiftRepository>(new SqliteDutyShiftRepository(db));
        s.AddSingleton<IPhiConfigRepository>(new SqlitePhiConfigRepository(db));
        // Registered by type, so the container constructs it with the config repository above.
        s.AddSingleton<IPhiProtector, PhiProtector>();
        s.AddSingleton<IMedicalRepository>(sp => new SqliteMedicalRepository(db, sp.GetRequiredService<IPhiProtector>()));
        s.AddSingleton<IIncidentPlanRepository>(new SqliteIncidentPlanRepository(db));
        s.AddSingleton<IResourceRepository>(new SqliteResourceRepository(db));
        s.AddSingleton<IDroneRepository>(new SqliteDroneRepository(db));
        s.AddSingleton<IVolunteerHourRepository>(new SqliteVolunteerHourRepository(db));
        s.AddSingleton<IAwardRepository>(new SqliteAwardRepository(db));
        s.AddSingleton<IMeetingRepository>(new SqliteMeetingRepository(db));
        s.AddSingleton<IOrganizationRepository>(new SqliteOrganizationRepository(db));
        s.AddSingleton<IReportTemplateRepository>(new SqliteReportTemplateRepository(db));
        s.AddSingleton<IFinanceRepository>(new SqliteFinanceRepository(db));
        s.AddSingleton<IPhotoRepository>(new SqlitePhotoRepository(db));
        // License() runs only when no licence is passed; either way the result is registered as
        // ILicenseService.
        s.AddSingleton(license ?? License());

        s.AddSingleton<IAccountService, AccountService>();
        s.AddSingleton<MockDataStore>();
        s.AddSingleton<IUserService, MockUserService>();
        s.AddSingleton<ICourseService, MockCourseService>();
        s.AddSingleton<IDashboardService, MockDashboardService>();
        s.AddSingleton<IScenarioService, MockScenarioService>();
        s.AddSingleton<ICertificationService, MockCertificationService>();
        s.AddSingleton<IResourceService, MockResourceService>();
        s.AddSingleton<IAchievementService, MockAchievementService>();
        s.AddSingleton<INotificationService, MockNotificationService>();
        s.AddSingleton<IAuthoringService, AuthoringService>();
        s.AddSingleton<IMemberService, MemberService>();
        s.AddSingleton<IGearService, GearService>();
        s.AddSingleton<ITrainingService, TrainingService>();
        s.AddSingleton<IIncidentService, IncidentService>();
        s.AddSingleton<IMissionPlanningService, MissionPlanningService>();
        s.AddSingleton<IFieldSyncService, FieldSyncService>();
        s.AddSingleton<IDeploymentAnalyticsService, DeploymentAnalyticsService>();
        s.AddSingleton<IResourceManagementService, ResourceManagementService>();
        s.AddSingleton<IDroneService, DroneService>();
        s.AddSingleton<IAnimalService, AnimalService>();
        s.AddSingleton<IAlertsService, AlertsService>();
        s.AddSingleton<IAttachmentService, AttachmentService>();
        s.AddSingleton<ICredentialService, CredentialService>();
        s.AddSingleton<IVehicleService, VehicleService>();
        s.AddSingleton<ICommunicationsService, CommunicationsService>();
        s.AddSingleton<IAvailabilityService, AvailabilityService>();
        s.AddSingleton<IMedicalService, MedicalService>();
        s.AddSingleton<IMeetingService, MeetingService>();
        s.AddSingleton<IOrganizationService, OrganizationService>();
        s.AddSingleton<IFinanceService, FinanceService>();
        s.AddSingleton<IReportBuilderService, ReportBuilderService>();
        s.AddSingleton<IVolunteerHoursService, VolunteerHoursService>();
        s.AddSingleton<IAwardsService, AwardsService>();
        s.AddSingleton<IPhotoService, PhotoService>();
        s.AddSingleton<ISearchService, SearchService>();
        s.AddSingleton<ICalendarService, CalendarService>();
        s.AddSingleton<ICertificateTemplateService, CertificateTemplateService>();
        s.AddSingleton<IIcsFormService, IcsFormService>();
        // Runs after every registration above, so anything it adds for an already registered type
        // is the one GetService returns.
        extra?.Invoke(s);
        // The caller owns the provider and must dispose it.
        return s.BuildServiceProvider();
    }

    public void Dispose()
    {
        // Pooled SQLite connections keep the file open after use; clearing the pools lets the
        // folder be deleted.
        SqliteConnection.ClearAllPools();
        // An IOException is swallowed so a file still in use does not fail the test; other
        // exceptions propagate.
        try { Directory.Delete(Folder, recursive: true); } catch (IOException) { }
    }
}

/// <summary>
/// Helpers tests call on any provider. Vm builds a view model with ActivatorUtilities, resolving
/// its constructor arguments from the provider without the type being registered. AddGear saves a
/// gear item through IGearService with a chosen due date.
/// </summary>
public static class ServiceProviderExtensions
{
    /// <summary>A view model built the way the container builds a transient one.</summary>
    public static T Vm<T>(this IServiceProvider sp) => ActivatorUtilities.CreateInstance<T>(sp);

    /// <summary>Saves a gear item due for service every <paramref name="intervalDays"/>, last serviced that many days ago.</summary>
    public static GearItem AddGear(this IServiceProvider sp, string name, int intervalDays, int servicedDaysAgo)
    {
        // Goes through the service, so the item gets whatever CreateNew sets before Save stores
        // it.
        var gear = sp.GetRequiredService<IGearService>();
        var item = gear.CreateNew();
        item.Name = name;
        item.ServiceIntervalDays = intervalDays;
        // The item falls due intervalDays minus servicedDaysAgo days from today: 100 and 103 give
        // 3 days past due.
        item.LastServicedOn = DateTime.Today.AddDays(-servicedDaysAgo);
        gear.Save(item);
        return item;
    }
}

/// <summary>
/// Stands in for the licence where a test needs a state only a vendor-signed key gives: a
/// <see cref="Current"/> the test may replace (e.g. a roster cap).
/// </summary>
public sealed class FakeLicense : ILicenseService
{
    /// <summary>
    /// Starts as a default LicenseInfo; tests replace it, for example with a MaxMembers cap.
    /// </summary>
    public LicenseInfo Current { get; set; } = new();
    public LicenseStatus Status => LicenseStatus.Trial;
    public bool IsActivated => false;
    public bool IsUsable => true;
    public int TrialDaysRemaining => 30;
    public DateTime? TrialEndsUtc => null;
    public bool IsOnlineActivated => false;
    /// <summary>
    /// Activation always fails and sets a fixed error message.
    /// </summary>
    public bool TryActivate(string licenseKey, out string error) { error = "not in tests"; return false; }
    public void RefreshIfDue() { }
    public bool DeactivateThisComputer(out string error) { error = string.Empty; return false; }
    /// <summary>
    /// Every check reports NotOnline.
    /// </summary>
    public LicenseCheckResult CheckNow() => LicenseCheckResult.NotOnline;
}
