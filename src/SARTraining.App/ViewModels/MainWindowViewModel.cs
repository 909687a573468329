/*
 * Backs the main window by loading the current user once in the constructor and exposing their
 * identity and progress as read-only properties, along with an actionable-alert count. It also
 * starts an update check without waiting for it. When that check returns a result, the banner
 * fields are set on the UI dispatcher. OpenUpdate launches the stored release page only if it
 * parses as an absolute http or https URI, and DismissUpdate hides the banner. HasUnread is
 * derived from UnreadNotifications and is re-raised whenever that count changes.
 */
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class MainWindowViewModel : ObservableObject
{
    private readonly User _user;
    private readonly INavigationService _nav;
    private readonly UpdateChecker _updates;

    /// <summary>
    /// <b>True</b> once the update check has found a newer release, which
    /// shows the update banner.
    /// </summary>
    [ObservableProperty] bool _updateAvailable;
    [ObservableProperty] string _updateMessage = string.Empty;
    [ObservableProperty] int _unreadNotifications;

    /// <summary>Release page opened when the user chooses to update.</summary>
    private string _updateUrl = "https://releases.example";

    public MainWindowViewModel(IUserService userService, IAlertsService alerts,
        INavigationService nav, UpdateChecker updates)
    {
        _user = userService.GetCurrentUser();
        _nav = nav;
        _updates = updates;
        UnreadNotifications = alerts.ActionableCount();
        // The check is started and not awaited, so the constructor returns before it finishes, and
        // any exception it throws is not observed here.
        _ = CheckForUpdatesAsync();
    }

    [RelayCommand]
    private void OpenAlerts() => _nav.OpenAlerts();

    private async Task CheckForUpdatesAsync()
    {
        var info = await _updates.CheckAsync();
        if (info is null) return;
        // The banner properties are set on the UI thread through Invoke. If there is no current
        // Application, the result is dropped.
        System.Windows.Application.Current?.Dispatcher.Invoke(() =>
        {
            _updateUrl = info.Url;
            UpdateMessage = info.Message;
            UpdateAvailable = true;
        });
    }

    /// <summary>Opens the release page for the available update.</summary>
    [RelayCommand]
    private void OpenUpdate()
    {
        // A relative or unparsable value, or a scheme such as file or mailto, returns here without
        // launching anything.
        if (!Uri.TryCreate(_updateUrl, UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp))
            return;
        // UseShellExecute passes the URL to the shell, which opens it with the default handler for
        // that scheme.
        try { Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true }); }
        catch { /* if the page cannot open there is nothing else to do */ }
    }

    /// <summary>Closes the update banner for this launch.</summary>
    [RelayCommand]
    private void DismissUpdate()
    {
        // Only the flag is cleared, so the stored URL and message stay as they were.
        UpdateAvailable = false;
    }

    // Identity
    public string FullName => _user.FullName;
    public string Initials => _user.Initials;
    public string OrganizationName => _user.OrganizationName;
    public string RoleLabel => FormatRole(_user.PrimaryRole);

    // Gamification
    public int Level => _user.Level;
    public int ExperiencePoints => _user.ExperiencePoints;
    public int StreakDays => _user.StreakDays;

    // Navigation
    [ObservableProperty] string _currentSection = "Dashboard";
    [ObservableProperty] string _currentSectionSubtitle = "Your training at a glance";

    /// <summary>
    /// A count of zero or below reports no unread notifications.
    /// </summary>
    public bool HasUnread => UnreadNotifications > 0;

    partial void OnUnreadNotificationsChanged(int value) => OnPropertyChanged(nameof(HasUnread));

    internal static string FormatRole(LearnerRole role) => role switch
    {
        LearnerRole.FieldSearcher => "Field Searcher",
        LearnerRole.K9Handler => "K9 Handler",
        LearnerRole.IncidentCommander => "Incident Commander",
        LearnerRole.Medic => "Medic",
        LearnerRole.DroneOperator => "Drone Operator",
        LearnerRole.SearchManager => "Search Manager",
        LearnerRole.Communications => "Communications",
        _ => role.ToString()
    };
}
