/*
 * Builds a read-only dashboard snapshot in the constructor. It reads the current user and their
 * dashboard record, the member roster, gear due for maintenance, incidents and upcoming training
 * from the injected services, then reduces them to counts and display strings. Every property is
 * get-only, so the figures reflect the moment of construction and change only with a new instance.
 * The course and next lesson from the dashboard record are kept in fields so ContinueLearning can
 * open that lesson later; the other commands just forward to the navigation service.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using SARTraining.App.Services;
using SARTraining.App.Views.Pages;

namespace SARTraining.App.ViewModels;

/// <summary>Launchpad dashboard, wired to live services.</summary>
public partial class DashboardViewModel : ObservableObject
{
    private readonly INavigationService _nav;
    private readonly Course? _currentCourse;
    private readonly Lesson? _nextLesson;

    public string Greeting { get; }
    public string OrganizationName { get; }

    public int ActiveMemberCount { get; }
    public int AvailableNowCount { get; }
    public int ExpiringQualCount { get; }
    public int ExpiredQualCount { get; }

    // Availability breakdown.
    public int AvailableCount { get; }
    public int OnCallCount { get; }
    public int OutOfTownCount { get; }
    public int UnavailableCount { get; }

    public ObservableCollection<ReadinessAlert> ReadinessAlerts { get; }
    public bool HasReadinessAlerts => ReadinessAlerts.Count > 0;

    public int GearDueCount { get; }
    public string GearDueSummary { get; } = string.Empty;
    public int UpcomingTrainingCount { get; }
    public string NextTrainingSummary { get; } = string.Empty;
    public int ActiveIncidentCount { get; }
    public string ActiveIncidentSummary { get; } = string.Empty;

    public string CurrentCourseTitle { get; }
    public string CurrentCourseGlyph { get; }
    public int CurrentCourseProgressPercent { get; }
    public string NextLessonTitle { get; }
    public int MinutesRemaining { get; }
    public string MinutesRemainingLabel => $"{MinutesRemaining} min left";
    public bool CanContinue => _currentCourse != null && _nextLesson != null;

    public DashboardViewModel(
        IDashboardService dashboard,
        IUserService userService,
        IMemberService members,
        IGearService gear,
        ITrainingService training,
        IIncidentService incidents,
        INavigationService nav)
    {
        _nav = nav;

        var user = userService.GetCurrentUser();
        var snapshot = dashboard.GetDashboard(user.Id);

        Greeting = $"{TimeGreeting()}, {user.FirstName}";
        OrganizationName = user.OrganizationName;

        var roster = members.GetMembers();
        ActiveMemberCount = roster.Count(m => m.Status is MemberStatus.Active or MemberStatus.Probationary);
        // Pattern "or" binds inside each "is", so this reads as (Available or OnCall) and (Active
        // or Probationary): an on-call probationary member counts, while an available member with
        // any other status does not.
        AvailableNowCount = roster.Count(m => m.Availability is AvailabilityStatus.Available or AvailabilityStatus.OnCall
                                             && m.Status is MemberStatus.Active or MemberStatus.Probationary);

        // These four tallies ignore member status, so unlike AvailableNowCount they cover every
        // roster entry.
        AvailableCount = roster.Count(m => m.Availability == AvailabilityStatus.Available);
        OnCallCount = roster.Count(m => m.Availability == AvailabilityStatus.OnCall);
        OutOfTownCount = roster.Count(m => m.Availability == AvailabilityStatus.OutOfTown);
        UnavailableCount = roster.Count(m => m.Availability == AvailabilityStatus.Unavailable);

        // Flattens to one (member, qualification) pair per qualification so each alert can name
        // its owner; ToList avoids re-enumerating the roster for the three queries that follow.
        var quals = roster.SelectMany(m => m.Qualifications.Select(q => (Member: m, Qual: q))).ToList();
        ExpiringQualCount = quals.Count(x => x.Qual.Status == CertificationStatus.ExpiringSoon);
        ExpiredQualCount = quals.Count(x => x.Qual.Status == CertificationStatus.Expired);

        // Earliest expiry dates sort first and qualifications with no date sort last through
        // DateTime.MaxValue; only the first six become alerts, so eight flagged qualifications
        // still show six.
        var alerts = quals
            .Where(x => x.Qual.Status is CertificationStatus.ExpiringSoon or CertificationStatus.Expired)
            .OrderBy(x => x.Qual.ExpiresOn ?? DateTime.MaxValue)
            .Take(6)
            .Select(x => new ReadinessAlert
            {
                MemberName = x.Member.FullName,
                Detail = x.Qual.Name,
                Status = x.Qual.Status,
                When = x.Qual.Status == CertificationStatus.Expired
                    ? $"Expired {x.Qual.ExpiresOn:MMM d}"
                    : $"Due {x.Qual.ExpiresOn:MMM d}",
            });
        ReadinessAlerts = new ObservableCollection<ReadinessAlert>(alerts);

        var dueGear = gear.MaintenanceDue();
        GearDueCount = dueGear.Count;
        // With items due, two overdue and one due soon reads "2 overdue · 1 due soon.";
        // GearDueCount is the full list size.
        GearDueSummary = GearDueCount == 0
            ? "All scheduled gear is up to date."
            : $"{dueGear.Count(i => i.MaintenanceStatus == MaintenanceDueStatus.Overdue)} overdue · " +
              $"{dueGear.Count(i => i.MaintenanceStatus == MaintenanceDueStatus.DueSoon)} due soon.";

        var activeIncidents = incidents.GetIncidents().Where(i => i.Status == IncidentStatus.Active).ToList();
        ActiveIncidentCount = activeIncidents.Count;
        // Only the first two active incident titles are listed, joined by a middle dot, while
        // ActiveIncidentCount keeps the full total.
        ActiveIncidentSummary = activeIncidents.Count == 0
            ? "No active callouts."
            : string.Join(" · ", activeIncidents.Take(2).Select(i => i.DisplayTitle));

        var sessions = training.GetUpcoming();
        UpcomingTrainingCount = sessions.Count;
        // Whatever GetUpcoming lists first is treated as the next session.
        var next = sessions.FirstOrDefault();
        NextTrainingSummary = next is null
            ? "No sessions scheduled."
            : $"Next: {next.Title} · {next.Date:MMM d}";

        // Kept for ContinueLearning and CanContinue; the display values below fall back to
        // placeholders when these are null.
        _currentCourse = snapshot.CurrentCourse;
        _nextLesson = snapshot.NextLesson;

        CurrentCourseTitle = snapshot.CurrentCourse?.Title ?? "No active course";
        CurrentCourseGlyph = snapshot.CurrentCourse?.Glyph ?? "📚";
        CurrentCourseProgressPercent = snapshot.CurrentEnrollment?.PercentComplete ?? 0;
        NextLessonTitle = snapshot.NextLesson?.Title ?? "—";
        MinutesRemaining = snapshot.MinutesRemaining;
    }

    [RelayCommand]
    private void ContinueLearning()
    {
        // Does nothing unless both a course and a lesson exist, the same test CanContinue makes.
        if (_currentCourse != null && _nextLesson != null)
            _nav.OpenLesson(_currentCourse, _nextLesson);
    }

    [RelayCommand] private void OpenRoster() => _nav.OpenMembers();

    [RelayCommand] private void OpenMaintenance() => _nav.Navigate(typeof(MaintenancePage));

    [RelayCommand] private void OpenTraining() => _nav.OpenTraining();

    [RelayCommand] private void OpenIncidents() => _nav.OpenIncidents();

    [RelayCommand] private void AddMember() => _nav.OpenMemberEditor(null);

    private static string TimeGreeting()
    {
        var hour = DateTime.Now.Hour;
        // Uses the local clock hour: 11 gives morning, 12 to 16 give afternoon, and 17 onward
        // gives evening.
        return hour < 12 ? "Good morning" : hour < 17 ? "Good afternoon" : "Good evening";
    }
}
