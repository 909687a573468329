/*
 * Drives the training tab by pulling sessions from the training service, splitting them into
 * upcoming and completed lists, and computing year-to-date counts and hours. Reload refreshes
 * everything from the service. ApplyFilter then rebuilds the visible Completed list from a cached
 * copy, so search and category changes never re-query the service. Commands hand editing to the
 * navigation service and archiving to the training service. Export builds a report for the chosen
 * date range, asks for a save path and passes the report to the exporter.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Training tab: dashboard summary (REQ-TRN-012), planned and completed session management
/// (REQ-TRN-001/002), category filtering, and report export (REQ-DAT-020).
/// </summary>
public partial class TrainingViewModel : ObservableObject
{
    private readonly ITrainingService _training;
    private readonly ITrainingReportExporter _exporter;
    private readonly INavigationService _nav;
    /// <summary>
    /// Unfiltered snapshot of completed sessions taken by Reload; ApplyFilter always starts from
    /// this, so clearing a filter restores the full list.
    /// </summary>
    private List<TrainingSession> _allCompleted = [];

    public ObservableCollection<TrainingSession> Upcoming { get; } = [];
    public ObservableCollection<TrainingSession> Completed { get; } = [];
    public ObservableCollection<string> CategoryFilters { get; }

    [ObservableProperty] private string _searchText = string.Empty;
    [ObservableProperty] private string _selectedCategory;
    /// <summary>
    /// FromDate and ToDate only bound the exported report; they do not filter the on-screen lists.
    /// </summary>
    [ObservableProperty] private DateTime? _fromDate;
    [ObservableProperty] private DateTime? _toDate;

    [ObservableProperty] private int _sessionsThisYear;
    [ObservableProperty] private double _hoursThisYear;
    [ObservableProperty] private int _upcomingCount;

    /// <summary>
    /// These computed flags are not raised automatically, so Reload and ApplyFilter announce them
    /// after changing the collections.
    /// </summary>
    public bool HasUpcoming => Upcoming.Count > 0;
    public bool HasNoCompleted => Completed.Count == 0;

    public TrainingViewModel(ITrainingService training, ITrainingReportExporter exporter, INavigationService nav)
    {
        _training = training;
        _exporter = exporter;
        _nav = nav;

        // The "All categories" sentinel sits at index 0, and ApplyFilter treats that index as "no
        // category filter".
        CategoryFilters = new ObservableCollection<string>(["All categories", .. _training.KnownCategories()]);
        // Backing fields are assigned directly so the change hooks do not run a filter during
        // construction; Reload then filters once.
        _selectedCategory = CategoryFilters[0];

        // Default range: January 1st → today (REQ-TRN-002).
        var now = DateTime.Today;
        _fromDate = new DateTime(now.Year, 1, 1);
        _toDate = now;

        Reload();
    }

    partial void OnSearchTextChanged(string value) => ApplyFilter();

    partial void OnSelectedCategoryChanged(string value) => ApplyFilter();

    private void Reload()
    {
        var year = DateTime.Today.Year;
        var all = _training.GetSessions();
        // Counts every non-upcoming session dated in the current calendar year, for example a
        // session from this year with 12 attendee hours adds 1 to the count and 12 to the hours.
        SessionsThisYear = all.Count(s => !s.IsUpcoming && s.Date.Year == year);
        HoursThisYear = all.Where(s => !s.IsUpcoming && s.Date.Year == year)
                           .Sum(s => s.TotalAttendeeHours);

        Upcoming.Clear();
        foreach (var s in _training.GetUpcoming())
        {
            Upcoming.Add(s);
        }

        UpcomingCount = Upcoming.Count;
        OnPropertyChanged(nameof(HasUpcoming));

        // Materialised with ToList so that repeated filtering works on one stable list.
        _allCompleted = _training.GetCompleted().ToList();
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        IEnumerable<TrainingSession> filtered = _allCompleted;

        // Whitespace-only text is ignored, and the term is trimmed, so " rope " matches a title
        // containing "Rope".
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            var term = SearchText.Trim();
            filtered = filtered.Where(s =>
                s.Title.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                s.TrainingCode.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                s.HostingAgency.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                s.Location.Contains(term, StringComparison.OrdinalIgnoreCase));
        }

        // Category matching is case-insensitive, and it is skipped entirely while the sentinel is
        // selected.
        if (SelectedCategory != CategoryFilters[0])
        {
            filtered = filtered.Where(s =>
                string.Equals(s.Category, SelectedCategory, StringComparison.OrdinalIgnoreCase));
        }

        Completed.Clear();
        foreach (var s in filtered)
        {
            Completed.Add(s);
        }

        OnPropertyChanged(nameof(HasNoCompleted));
    }

    [RelayCommand]
    private void AddSession() => _nav.OpenTrainingSessionEditor(null);

    [RelayCommand]
    private void ManageCodes() => _nav.OpenTrainingCodes();

    [RelayCommand]
    private void EditSession(TrainingSession? session)
    {
        // A null parameter does nothing; AddSession uses null to mean a new session.
        if (session is not null)
        {
            _nav.OpenTrainingSessionEditor(session.Id);
        }
    }

    [RelayCommand]
    private void ArchiveSession(TrainingSession? session)
    {
        if (session is null)
        {
            return;
        }

        _training.Archive(session.Id);
        // A full reload follows archiving, so the stats, the upcoming list and the completed list
        // all reflect the change.
        Reload();
    }

    [RelayCommand]
    private void ExportCsv() => Export("csv");

    [RelayCommand]
    private void ExportExcel() => Export("xlsx");

    [RelayCommand]
    private void ExportPdf() => Export("pdf");

    private void Export(string kind)
    {
        // If a date picker is cleared, the range falls back to the same January 1st to today
        // default that the constructor sets.
        var from = FromDate ?? new DateTime(DateTime.Today.Year, 1, 1);
        var to = ToDate ?? DateTime.Today;
        var report = _training.BuildReport(from, to);

        // Any kind other than xlsx or pdf falls back to CSV, and the dispatch below uses the same
        // default.
        var (filter, extension) = kind switch
        {
            "xlsx" => ("Excel workbook (*.xlsx)|*.xlsx", "xlsx"),
            "pdf" => ("PDF document (*.pdf)|*.pdf", "pdf"),
            _ => ("CSV file (*.csv)|*.csv", "csv")
        };

        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = filter,
            FileName = $"Training-Report_{from:yyyyMMdd}-{to:yyyyMMdd}.{extension}",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };

        // ShowDialog returns a nullable bool, so both a cancel and a closed dialog end the export
        // here.
        if (dialog.ShowDialog() != true)
        {
            return;
        }

        switch (kind)
        {
            case "xlsx": _exporter.ExportXlsx(report, dialog.FileName); break;
            case "pdf": _exporter.ExportPdf(report, dialog.FileName); break;
            default: _exporter.ExportCsv(report, dialog.FileName); break;
        }

        // The saved file is opened with its associated application, but only if the exporter
        // actually wrote it.
        if (File.Exists(dialog.FileName))
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
        }
    }
}
