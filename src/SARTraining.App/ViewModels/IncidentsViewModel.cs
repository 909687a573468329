/*
 * Backs the incident list screen: it caches every incident from the incident service, works out
 * this year's totals from that cache, and copies a filtered view into the bound Incidents
 * collection whenever the search text, status filter or type filter changes. Archiving and
 * field-packet import change data, so they call Reload to rebuild both the totals and the filtered
 * view. Creating and editing go through the navigation service. Exports build a report for the
 * chosen date range, write it through the exporter, then open the saved file with the shell.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Incident log + annual summary: this year's callout count, responder hours,
/// and summary exports (CSV / Excel / PDF).
/// </summary>
public partial class IncidentsViewModel : ObservableObject
{
    private readonly IIncidentService _incidents;
    private readonly IIncidentReportExporter _exporter;
    private readonly IFieldSyncService _fieldSync;
    private readonly INavigationService _nav;
    /// <summary>
    /// Full unfiltered set from the last Reload; ApplyFilter always starts from this, so filters
    /// never stack on an earlier result.
    /// </summary>
    private List<Incident> _all = new();

    public ObservableCollection<Incident> Incidents { get; } = new();

    [ObservableProperty] private string _searchText = string.Empty;
    [ObservableProperty] private string? _selectedStatus;
    [ObservableProperty] private string? _selectedType;
    [ObservableProperty] private DateTime? _fromDate;
    [ObservableProperty] private DateTime? _toDate;
    [ObservableProperty] private int _activeCount;
    [ObservableProperty] private int _incidentsThisYear;
    [ObservableProperty] private double _responderHoursThisYear;

    public IncidentsViewModel(IIncidentService incidents, IIncidentReportExporter exporter, IFieldSyncService fieldSync, INavigationService nav)
    {
        _incidents = incidents;
        _exporter = exporter;
        _fieldSync = fieldSync;
        _nav = nav;

        // Index 0 of each list is the "show everything" entry; ApplyFilter compares against
        // StatusFilters[0] and TypeFilters[0], so putting anything ahead of it would break the
        // "all" case.
        StatusFilters = new ObservableCollection<string>(new[] { "All statuses" }.Concat(Enum.GetNames<IncidentStatus>()));
        TypeFilters = new ObservableCollection<string>(new[] { "All types" }.Concat(Enum.GetNames<IncidentType>()));
        // The backing fields are set directly so the change handlers don't run ApplyFilter before
        // _all is loaded; the Reload call below applies the filter once.
        _selectedStatus = StatusFilters[0];
        _selectedType = TypeFilters[0];

        var year = DateTime.Today.Year;
        // The range defaults to January 1 of the current year through today and is read only by
        // Export, not by the list filter.
        _fromDate = new DateTime(year, 1, 1);
        _toDate = DateTime.Today;

        Reload();
    }

    public ObservableCollection<string> StatusFilters { get; }
    public ObservableCollection<string> TypeFilters { get; }
    public bool HasNoResults => Incidents.Count == 0;

    partial void OnSearchTextChanged(string value) => ApplyFilter();

    partial void OnSelectedStatusChanged(string? value) => ApplyFilter();

    partial void OnSelectedTypeChanged(string? value) => ApplyFilter();

    private void Reload()
    {
        var year = DateTime.Today.Year;
        _all = _incidents.GetIncidents().ToList();

        // ActiveCount spans every year, IncidentsThisYear skips archived incidents, but
        // ResponderHoursThisYear includes them: one archived incident this year with 5 hours and
        // one live one with 3 gives a count of 1 and 8 hours.
        ActiveCount = _all.Count(i => i.Status == IncidentStatus.Active);
        IncidentsThisYear = _all.Count(i => i.StartTime.Year == year && !i.IsArchived);
        ResponderHoursThisYear = _all.Where(i => i.StartTime.Year == year).Sum(i => i.TotalResponderHours);

        ApplyFilter();
    }

    private void ApplyFilter()
    {
        IEnumerable<Incident> filtered = _all;
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            var term = SearchText.Trim();
            filtered = filtered.Where(i =>
                i.Number.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                i.Title.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                i.RequestingAgency.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                i.LocationName.Contains(term, StringComparison.OrdinalIgnoreCase));
        }
        // A status string that doesn't parse as an IncidentStatus adds no status condition, so
        // every status is shown.
        if (SelectedStatus != null && SelectedStatus != StatusFilters[0] && Enum.TryParse<IncidentStatus>(SelectedStatus, out var st))
        {
            filtered = filtered.Where(i => i.Status == st);
        }
        if (SelectedType != null && SelectedType != TypeFilters[0] && Enum.TryParse<IncidentType>(SelectedType, out var ty))
        {
            filtered = filtered.Where(i => i.Type == ty);
        }
        // Refilling the same collection keeps the view bound to it; HasNoResults is computed from
        // it, so its change has to be raised by hand afterwards.
        Incidents.Clear();
        foreach (var incident in filtered)
        {
            Incidents.Add(incident);
        }
        OnPropertyChanged(nameof(HasNoResults));
    }

    // ---- Callouts ----

    [RelayCommand]
    private void NewCallout()
    {
        _nav.OpenIncidentEditor(null);
    }

    [RelayCommand]
    private void EditIncident(Incident? incident)
    {
        // A null command parameter does nothing.
        if (incident != null)
        {
            _nav.OpenIncidentEditor(incident.Id);
        }
    }

    [RelayCommand]
    private void ArchiveIncident(Incident? incident)
    {
        if (incident == null)
        {
            return;
        }
        _incidents.Archive(incident.Id);
        Reload();
    }

    [RelayCommand]
    private void ImportFieldPacket()
    {
        var picker = new OpenFileDialog
        {
            Title = "Import field packet",
            Filter = $"Field packet (*{_fieldSync.FileExtension})|*{_fieldSync.FileExtension}|All files (*.*)|*.*",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };
        if (picker.ShowDialog() != true)
        {
            return;
        }

        FieldPacket packet;
        // Any read or parse failure becomes null, so it reaches the same warning as a packet that
        // parsed but fails the checks below.
        try
        {
            packet = _fieldSync.FromJson(File.ReadAllText(picker.FileName));
        }
        catch
        {
            packet = null!;
        }

        // Import is only called for a packet that declares kind "incident" and carries a non-empty
        // incident id.
        if (packet == null || packet.Kind != "incident" || packet.IncidentId == Guid.Empty)
        {
            System.Windows.MessageBox.Show(
                "That file isn't a valid incident field packet.",
                "Import field packet",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Warning);
            return;
        }

        var result = _fieldSync.Import(packet);
        Reload();

        // Created tells a newly added incident apart from an update to one that already exists.
        var verb = result.Created ? "Imported" : "Updated";
        System.Windows.MessageBox.Show(
            $"{verb} incident {result.IncidentNumber}.\n\n" +
            $"Responders: {result.Responders}\n" +
            $"Photos added: {result.PhotosAdded}" +
            (result.PhotosSkipped > 0 ? $" ({result.PhotosSkipped} already present)" : ""),
            "Import field packet",
            System.Windows.MessageBoxButton.OK,
            System.Windows.MessageBoxImage.Information);
    }

    // ---- Reporting ----

    [RelayCommand]
    private void ExportCsv() => Export("csv");

    [RelayCommand]
    private void ExportExcel() => Export("xlsx");

    [RelayCommand]
    private void ExportPdf() => Export("pdf");

    private void Export(string kind)
    {
        // Cleared date pickers fall back to the same defaults the constructor sets.
        var from = FromDate ?? new DateTime(DateTime.Today.Year, 1, 1);
        var to = ToDate ?? DateTime.Today;
        var report = _incidents.BuildReport(from, to);

        // Any kind other than "xlsx" or "pdf" is treated as CSV here and in the exporter switch
        // below, so the dialog filter and the file written stay consistent.
        var (filter, ext) = kind switch
        {
            "xlsx" => ("Excel workbook (*.xlsx)|*.xlsx", "xlsx"),
            "pdf" => ("PDF document (*.pdf)|*.pdf", "pdf"),
            _ => ("CSV file (*.csv)|*.csv", "csv"),
        };

        var dialog = new SaveFileDialog
        {
            Filter = filter,
            FileName = $"Incident-Report_{from:yyyyMMdd}-{to:yyyyMMdd}.{ext}",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        };
        if (dialog.ShowDialog() != true)
        {
            return;
        }

        switch (kind)
        {
            case "xlsx": _exporter.ExportSummaryXlsx(report, dialog.FileName); break;
            case "pdf": _exporter.ExportSummaryPdf(report, dialog.FileName); break;
            default: _exporter.ExportSummaryCsv(report, dialog.FileName); break;
        }

        // The file is only opened if it exists after the export; UseShellExecute hands it to
        // whatever program is registered for its extension.
        if (File.Exists(dialog.FileName))
        {
            Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
        }
    }
}
