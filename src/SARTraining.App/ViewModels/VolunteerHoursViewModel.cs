using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Volunteer hours for a period: the per-member roll-up (training, incidents, meetings and logged
/// hours), the logged hour entries edited in place, and the roll-up exported to CSV, Excel or PDF.
/// </summary>
public partial class VolunteerHoursViewModel : ObservableObject
{
    private readonly IVolunteerHoursService _hours;
    private readonly IVolunteerHoursExporter _exporter;

    /// <summary>Logged entries in the period, newest first; unsaved drafts sit at the top.</summary>
    public ObservableCollection<HourEntryRow> Entries { get; } = [];

    public ObservableCollection<Member> Members { get; }
    public IReadOnlyList<string> Categories { get; }

    [ObservableProperty] private DateTime _from;
    [ObservableProperty] private DateTime _to;

    /// <summary>The period's roll-up; its rows and totals feed the summary and the exports.</summary>
    [ObservableProperty] private VolunteerHoursReport _report = new();

    public VolunteerHoursViewModel(IVolunteerHoursService hours, IVolunteerHoursExporter exporter, IMemberService members)
    {
        _hours = hours;
        _exporter = exporter;
        Members = new ObservableCollection<Member>(members.GetMembers());
        Categories = hours.KnownCategories();
        // Backing fields, so the change handlers don't reload before both ends are set.
        _from = new DateTime(DateTime.Today.Year, 1, 1);
        _to = DateTime.Today;
        Reload();
    }

    partial void OnFromChanged(DateTime value) => Reload();
    partial void OnToChanged(DateTime value) => Reload();

    private void Reload()
    {
        Report = _hours.BuildReport(From, To);
        Entries.Clear();
        foreach (var entry in _hours.GetEntries(From, To))
        {
            Entries.Add(new HourEntryRow(entry, Members));
        }
    }

    [RelayCommand]
    private void AddEntry()
    {
        // A draft: stored only by SaveEntries, and only once it has a member.
        Entries.Insert(0, new HourEntryRow(_hours.CreateNewEntry(), Members));
    }

    [RelayCommand]
    private void RemoveEntry(HourEntryRow? row)
    {
        if (row is null) return;
        _hours.DeleteEntry(row.Id);
        Reload();
    }

    [RelayCommand]
    private void SaveEntries()
    {
        // Rows without a member or with no hours are drafts and are dropped by the reload.
        foreach (var row in Entries.Where(r => r.Member is not null && r.Hours > 0))
        {
            _hours.SaveEntry(row.ToEntry());
        }
        Reload();
    }

    [RelayCommand]
    private void ExportCsv() => Export("CSV file (*.csv)|*.csv", "csv", _exporter.ExportCsv);

    [RelayCommand]
    private void ExportExcel() => Export("Excel workbook (*.xlsx)|*.xlsx", "xlsx", _exporter.ExportExcel);

    [RelayCommand]
    private void ExportPdf() => Export("PDF document (*.pdf)|*.pdf", "pdf", _exporter.ExportPdf);

    private void Export(string filter, string ext, Action<VolunteerHoursReport, string> write) =>
        ExportFile.SaveAndOpen(filter, $"Volunteer-Hours_{From:yyyyMMdd}-{To:yyyyMMdd}.{ext}", path => write(Report, path));
}
