/*
 * Shows a searchable list of meetings with summary counts and commands to add, edit and delete
 * them. Reload pulls every meeting from the meeting service into a private list, recomputes the
 * counts and then calls ApplyFilter, which rebuilds the bound Meetings collection from that list.
 * Search and type changes rerun only ApplyFilter, while a delete reloads from the service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class MeetingsViewModel : ObservableObject
{
    private readonly IMeetingService _meetings;
    private readonly INavigationService _nav;
    private List<Meeting> _all = new();

    public ObservableCollection<Meeting> Meetings { get; } = new();
    public ObservableCollection<string> TypeFilters { get; }

    [ObservableProperty] private string _searchText = string.Empty;
    [ObservableProperty] private string _selectedType;
    [ObservableProperty] private int _totalCount;
    [ObservableProperty] private int _yearToDateCount;
    [ObservableProperty] private int _withMinutesCount;

    public MeetingsViewModel(IMeetingService meetings, INavigationService nav)
    {
        _meetings = meetings;
        _nav = nav;
        // The "All types" entry must stay at index 0, because ApplyFilter treats TypeFilters[0] as
        // meaning no type filter.
        TypeFilters = new ObservableCollection<string>(new[] { "All types" }
            .Concat(Enum.GetNames<MeetingType>()));
        // Assigning the field directly skips the generated change callback, and Reload below runs
        // the first filter.
        _selectedType = TypeFilters[0];
        Reload();
    }

    private void Reload()
    {
        _all = _meetings.GetMeetings().ToList();
        TotalCount = _all.Count;
        // Only the year is compared, so a meeting dated later in the current year also counts.
        YearToDateCount = _all.Count(m => m.Date.Year == DateTime.Today.Year);
        WithMinutesCount = _all.Count(m => m.HasMinutes);
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        IEnumerable<Meeting> q = _all;
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            var term = SearchText.Trim();
            q = q.Where(m => m.DisplayTitle.Contains(term, StringComparison.OrdinalIgnoreCase)
                          || m.Location.Contains(term, StringComparison.OrdinalIgnoreCase)
                          || m.Minutes.Contains(term, StringComparison.OrdinalIgnoreCase)
                          || m.Agenda.Contains(term, StringComparison.OrdinalIgnoreCase));
        }
        // A selected enum name narrows the list to that type, while a name that fails to parse
        // leaves it unfiltered.
        if (SelectedType != TypeFilters[0]
            && Enum.TryParse<MeetingType>(SelectedType, out var t))
        {
            q = q.Where(m => m.Type == t);
        }

        Meetings.Clear();
        foreach (var m in q) Meetings.Add(m);
        // HasNoResults is computed from Meetings, so its change notice has to be raised by hand
        // after each rebuild.
        OnPropertyChanged(nameof(HasNoResults));
    }

    public bool HasNoResults => Meetings.Count == 0;

    partial void OnSearchTextChanged(string value) => ApplyFilter();
    partial void OnSelectedTypeChanged(string value) => ApplyFilter();

    [RelayCommand]
    private void AddMeeting() => _nav.OpenMeetingEditor();

    [RelayCommand]
    private void EditMeeting(Meeting meeting)
    {
        if (meeting is not null) _nav.OpenMeetingEditor(meeting.Id);
    }

    [RelayCommand]
    private void DeleteMeeting(Meeting meeting)
    {
        if (meeting is null) return;
        _meetings.Delete(meeting.Id);
        Reload();
    }
}
