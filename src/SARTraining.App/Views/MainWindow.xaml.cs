/*
 * Builds the main window's two-level navigation: a fixed table of areas, each listing its pages,
 * becomes a row of toggle tabs above a NavigationView whose menu holds only the selected area's
 * pages. Page types are indexed to their area and label, so a navigation that lands elsewhere can
 * switch the tab and menu to match without leaving the page. Each completed navigation writes the
 * page's label and a subtitle into the view model's header. The constructor sets the order: XAML
 * controls, then the area table and index, the navigation service hookups, tabs and initial menu,
 * and the dashboard once the window has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;
using SARTraining.App.Views.Pages;
using Wpf.Ui.Controls;
using Button = System.Windows.Controls.Button;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace SARTraining.App.Views;

/// <summary>
/// Main application window. Areas appear as a tab row; the chosen area's pages
/// populate the left NavigationView, whose content region navigates between
/// related pages in place.
/// </summary>
public partial class MainWindow : FluentWindow
{
    private readonly MainWindowViewModel _viewModel;

    /// <summary>
    /// Built once in the constructor; its order is the tab order, and its first entry is the area
    /// shown at startup.
    /// </summary>
    private readonly List<NavArea> _areas;

    /// <summary>
    /// Unset until the constructor's first SelectArea call, so that call always fills the menu.
    /// Records compare by value, but Pages compares by list reference, so each area built here
    /// equals only itself.
    /// </summary>
    private NavArea _currentArea;

    /// <summary>
    /// One tab per area. SelectArea walks it to leave exactly the chosen area's tab checked.
    /// </summary>
    private readonly Dictionary<NavArea, ToggleButton> _areaButtons = new();

    /// <summary>
    /// Maps each page type to its owning area and label. EnsureAreaFor reads the area and
    /// OnNavigated reads the label, so a page missing here changes neither the tabs nor the header.
    /// </summary>
    private readonly Dictionary<Type, (NavArea Area, string Label)> _pageIndex = new();

    public MainWindow(MainWindowViewModel viewModel, PageProvider pageProvider, NavigationService navigationService)
    {
        _viewModel = viewModel;

        // Creates RootNavigation and AreaBar, so this call must come before anything below touches
        // them.
        InitializeComponent();

        DataContext = viewModel;

        _areas = BuildAreas();
        // The index must be filled before EnsureAreaFor is handed out as a resolver, because that
        // method reads it.
        IndexPages();

        RootNavigation.SetPageProviderService(pageProvider);
        RootNavigation.Navigated += OnNavigated;

        navigationService.SetNavigationView(RootNavigation);
        navigationService.SetAreaResolver(EnsureAreaFor);

        // Tabs must exist before SelectArea runs, or the initial area's tab would not be checked.
        BuildAreaBar();
        // Fills the menu with the Overview pages without navigating. The Loaded handler then opens
        // DashboardPage, which is Overview's first page, so the tab, the menu and the page agree.
        SelectArea(_areas[0], navigate: false);

        Loaded += (_, _) => RootNavigation.Navigate(typeof(DashboardPage));
    }

    // ------------------------------------------------------------------ areas

    private static List<NavArea> BuildAreas() =>
    [
        new(
            "Overview",
            SymbolRegular.Games24,
            [
                new("Dashboard", typeof(DashboardPage), SymbolRegular.Games24),
                new("Alerts", typeof(AlertsPage), SymbolRegular.Alert24),
                new("Search", typeof(SearchPage), SymbolRegular.Search24),
                new("Calendar", typeof(CalendarPage), SymbolRegular.CalendarLtr24),
            ]),
        new(
            "Organization",
            SymbolRegular.People24,
            [
                new("Members", typeof(MembersPage), SymbolRegular.PersonAccounts24),
                new("K9 & Equine", typeof(AnimalsPage), SymbolRegular.AnimalPaw24),
                new("Gear Inventory", typeof(GearPage), SymbolRegular.Box24),
                new("Vehicles", typeof(VehiclesPage), SymbolRegular.Vehicle4WdArrowUp24),
                new("Communications", typeof(CommunicationsPage), SymbolRegular.Radio24),
                new("Team Certifications", typeof(TeamCertificationsPage), SymbolRegular.CertificateBadge24),
                new("Medical", typeof(MedicalPage), SymbolRegular.Stethoscope24),
            ]),
        new(
            "Preparedness",
            SymbolRegular.ShieldCheckmark24,
            [
                new("Scheduler", typeof(SchedulerPage), SymbolRegular.CalendarClock24),
                new("Maintenance", typeof(MaintenancePage), SymbolRegular.Clipboard24),
                new("Training Calendar", typeof(TrainingCalendarPage), SymbolRegular.CalendarLtr24),
            ]),
        new(
            "Operations",
            SymbolRegular.Call24,
            [
                new("Incidents / Runs", typeof(IncidentsPage), SymbolRegular.Call24),
                new("Drone Operations", typeof(DronesPage), SymbolRegular.Airplane24),
                new("Resources", typeof(ResourceManagementPage), SymbolRegular.ClipboardTextEdit24),
                new("Deployment Analytics", typeof(DeploymentAnalyticsPage), SymbolRegular.ChartMultiple24),
                new("Field Sync", typeof(FieldSyncPage), SymbolRegular.ArrowSync24),
            ]),
        new(
            "Administration",
            SymbolRegular.Settings24,
            [
                new("Organization Profile", typeof(OrganizationPage), SymbolRegular.Building24),
                new("Volunteer Hours", typeof(VolunteerHoursPage), SymbolRegular.Timer24),
                new("Awards", typeof(AwardsPage), SymbolRegular.Trophy24),
                new("Meetings", typeof(MeetingsPage), SymbolRegular.People24),
                new("Finance", typeof(FinancePage), SymbolRegular.Money24),
                new("Reports", typeof(ReportBuilderPage), SymbolRegular.DataBarVertical24),
            ]),
        new(
            "Learning",
            SymbolRegular.Library24,
            [
                new("My Courses", typeof(CoursesPage), SymbolRegular.Book24),
                new("Scenario Training", typeof(ScenariosPage), SymbolRegular.BranchFork24),
                new("Certifications", typeof(CertificationsPage), SymbolRegular.Certificate24),
                new("Resource Library", typeof(ResourcesPage), SymbolRegular.AppFolder24),
                new("Achievements", typeof(AchievementsPage), SymbolRegular.Rosette24),
            ]),
        new(
            "Instructor Tools",
            SymbolRegular.Person24,
            [
                new("Instructor", typeof(InstructorPage), SymbolRegular.DataUsageSettings24),
                new("Course Builder", typeof(AuthoringPage), SymbolRegular.BookEdit24),
                new("Certificate Templates", typeof(CertificateTemplatesPage), SymbolRegular.DocumentCheckmark24),
            ]),
    ];

    private void IndexPages()
    {
        foreach (var area in _areas)
        {
            foreach (var page in area.Pages)
            {
                // A page type listed under two areas would keep only the last area and label,
                // since the indexer overwrites.
                _pageIndex[page.PageType] = (area, page.Label);
            }
        }

        // Pages reachable without an area tab.
        _pageIndex[typeof(SettingsPage)] = (null!, "Settings");
    }

    private void BuildAreaBar()
    {
        foreach (var area in _areas)
        {
            var button = new ToggleButton
            {
                Style = (Style)FindResource("AreaTab"),
                Content = area.Name,
            };

            // Clicking the active tab skips the menu rebuild but still returns to the area's first
            // page; the click has unchecked that tab, so it is checked again first.
            button.Click += (_, _) => { button.IsChecked = true; SelectArea(area, navigate: true); };

            _areaButtons[area] = button;
            AreaBar.Children.Add(button);
        }
    }

    /// <summary>
    /// Make the area's pages the left nav's menu. Navigates to the area's first
    /// page unless <paramref name="navigate"/> is false, in which case the
    /// current page stays put.
    /// </summary>
    private void SelectArea(NavArea area, bool navigate)
    {
        // Reselecting the current area skips the rebuild. Clicking the active "Operations" tab
        // keeps the menu and only navigates back to IncidentsPage.
        if (_currentArea != area)
        {
            _currentArea = area;

            foreach (var (candidate, button) in _areaButtons)
            {
                // The clicked tab checks itself, so this loop is what unchecks the tab that was
                // active before.
                button.IsChecked = candidate == area;
            }

            // Cleared first so the menu holds only the new area's pages and never piles them onto
            // the old ones.
            RootNavigation.MenuItems.Clear();

            foreach (var page in area.Pages)
            {
                RootNavigation.MenuItems.Add(new NavigationViewItem
                {
                    Content = page.Label,
                    TargetPageType = page.PageType,
                    Icon = new SymbolIcon { Symbol = page.Icon },
                });
            }
        }

        // An area with no pages still swaps the tab and clears the menu, but nothing navigates.
        if (navigate && area.Pages.Count > 0)
        {
            RootNavigation.Navigate(area.Pages[0].PageType);
        }
    }

    /// <summary>
    /// Navigation can land on a page outside the current area;
    /// switch to it without moving off the page.
    /// </summary>
    private void EnsureAreaFor(Type pageType)
    {
        // Navigating to VehiclesPage while Overview is active finds Organization here, and the
        // menu switches while VehiclesPage stays. SettingsPage has no area, so the pattern fails
        // and nothing changes.
        if (_pageIndex.TryGetValue(pageType, out var entry)
            && entry.Area is { } area
            && area != _currentArea)
        {
            SelectArea(area, navigate: false);
        }
    }

    private void OnNavigated(NavigationView sender, NavigatedEventArgs args)
    {
        // Looks up the page instance's runtime type. Pages that no area lists, such as
        // AnimalEditorPage, return early and keep the previous header.
        if (args.Page is not FrameworkElement page
            || !_pageIndex.TryGetValue(page.GetType(), out var entry))
        {
            return;
        }

        _viewModel.CurrentSection = entry.Label;
        // The subtitle is keyed by label text, so it has to match the label given in BuildAreas.
        _viewModel.CurrentSectionSubtitle = SubtitleFor(entry.Label);
    }

    /// <summary>
    /// A label that is not matched here gets an empty subtitle, which includes a label renamed in
    /// BuildAreas but not in this switch.
    /// </summary>
    private static string SubtitleFor(string section) => section switch
    {
        "Dashboard" => "Team readiness and operations at a glance",
        "Alerts" => "Everything that needs attention, in one place",
        "Search" => "Find anything across the whole platform",
        "Calendar" => "Training, maintenance, runs, and animal health",
        "Members" => "Team roster, qualifications, and availability",
        "Gear Inventory" => "Equipment, kits, and assignments",
        "Vehicles" => "Apparatus, service history, and fuel",
        "Communications" => "Radios, channel plan, and call signs",
        "Team Certifications" => "Agency credentials, licenses, and documents",
        "Medical" => "Fitness, exams, fit-tests, and PHI",
        "Scheduler" => "Availability, time off, and the duty roster",
        "Maintenance" => "Service schedules and due-soon board",
        "Incidents / Runs" => "Callouts, responders, and ICS records",
        "Deployment Analytics" => "Run volume, response hours, and responder leaderboard",
        "Field Sync" => "Sync field-captured incidents over the station network",
        "Drone Operations" => "UAS fleet, pilots, sensors, and flight log",
        "Resources" => "NIMS resource typing and ICS-213RR ordering",
        "Training Calendar" => "Scheduled classes, attendance, and hours",
        "K9 & Equine" => "Canine and equine units, certs, and logs",
        "Organization Profile" => "Legal identity for grants, letters, and reports",
        "Volunteer Hours" => "Service hours for grants, awards, and reporting",
        "Awards" => "Service milestones and presented recognitions",
        "Meetings" => "Attendance and minutes",
        "Finance" => "Membership dues and donations",
        "Reports" => "Custom reports for grants, donors, and your board",
        "My Courses" => "Browse and continue your training",
        "Scenario Training" => "Make the call under realistic conditions",
        "Certifications" => "Track and renew your credentials",
        "Resource Library" => "Field guides, forms, maps, and SOPs",
        "Achievements" => "Your XP, badges, and milestones",
        "Instructor" => "Class analytics and engagement",
        "Course Builder" => "Create and edit courses, lessons, and quizzes",
        "Certificate Templates" => "Design and customize your certificates",
        "Settings" => "Preferences and accessibility",
        _ => string.Empty,
    };

    /// <summary>
    /// Name is the tab text, and the order of Pages is the menu order. The first page is where a
    /// tab click lands.
    /// </summary>
    private sealed record NavArea(string Name, SymbolRegular Icon, IReadOnlyList<NavPage> Pages);

    /// <param name="Icon">Nav glyph for the page itself.</param>
    private sealed record NavPage(string Label, Type PageType, SymbolRegular Icon);
}
