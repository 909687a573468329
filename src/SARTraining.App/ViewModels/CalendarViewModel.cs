using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// The unified calendar: every dated item ICalendarService gathers (training, maintenance,
/// incidents, animal health, duty, availability), shown by month, week, day, year or as an agenda,
/// with a pill per event type to hide it. Choosing an event opens its record.
/// </summary>
public partial class CalendarViewModel : ObservableObject
{
    /// <summary>The event types CalendarService produces, in the order of the filter pills.</summary>
    private static readonly string[] EventTypes = { "Training", "Maintenance", "Incident", "Animal Health", "Duty", "Availability" };

    private readonly ICalendarService _calendar;
    private readonly INavigationService _nav;

    public CalendarViewModel(ICalendarService calendar, INavigationService nav)
    {
        _calendar = calendar;
        _nav = nav;
        TypeFilters = new ObservableCollection<CalendarTypeFilter>(EventTypes.Select(t => new CalendarTypeFilter { Type = t }));
        foreach (var f in TypeFilters) f.PropertyChanged += (_, _) => Refresh();
        Refresh();
    }

    public IReadOnlyList<CalendarViewMode> ViewModes { get; } = Enum.GetValues<CalendarViewMode>();
    public ObservableCollection<CalendarTypeFilter> TypeFilters { get; }

    /// <summary>Column headers of the month grid, which starts on Sunday.</summary>
    public IReadOnlyList<string> WeekdayNames { get; } = Enumerable.Range(0, 7)
        .Select(i => new DateTime(2023, 1, 1).AddDays(i).ToString("ddd")).ToList();

    /// <summary>Month view: whole weeks covering the month, with the adjacent months' days greyed.</summary>
    public ObservableCollection<CalendarWeekRow> Weeks { get; } = new();
    /// <summary>Week view (seven columns) and Day view (one).</summary>
    public ObservableCollection<CalendarDayColumn> Columns { get; } = new();
    /// <summary>Year view: twelve mini months.</summary>
    public ObservableCollection<CalendarMiniMonth> MiniMonths { get; } = new();
    /// <summary>Agenda view: the month's events in date order.</summary>
    public ObservableCollection<CalendarEvent> Agenda { get; } = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMonthView), nameof(IsColumnsView), nameof(IsYearView), nameof(IsAgendaView))]
    private CalendarViewMode _viewMode;

    /// <summary>Any day inside the period shown.</summary>
    [ObservableProperty] private DateTime _anchorDate = DateTime.Today;
    [ObservableProperty] private string _periodTitle = string.Empty;

    /// <summary>Shown events that fall inside the period itself (not the greyed padding days).</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasNoEvents))] private int _eventCount;

    public bool IsMonthView => ViewMode == CalendarViewMode.Month;
    public bool IsColumnsView => ViewMode is CalendarViewMode.Week or CalendarViewMode.Day;
    public bool IsYearView => ViewMode == CalendarViewMode.Year;
    public bool IsAgendaView => ViewMode == CalendarViewMode.Agenda;
    public bool HasNoEvents => EventCount == 0;

    partial void OnViewModeChanged(CalendarViewMode value) => Refresh();
    partial void OnAnchorDateChanged(DateTime value) => Refresh();

    [RelayCommand] private void Previous() => AnchorDate = Step(-1);
    [RelayCommand] private void Next() => AnchorDate = Step(1);
    [RelayCommand] private void GoToToday() => AnchorDate = DateTime.Today;

    /// <summary>Duty and availability entries have no editor to open, so choosing them does nothing.</summary>
    [RelayCommand]
    private void OpenEvent(CalendarEvent? calendarEvent)
    {
        if (calendarEvent is not null)
            SearchViewModel.NavigateTo(_nav, calendarEvent.RecordType, calendarEvent.RecordId);
    }

    private DateTime Step(int direction) => ViewMode switch
    {
        CalendarViewMode.Week => AnchorDate.AddDays(7 * direction),
        CalendarViewMode.Day => AnchorDate.AddDays(direction),
        CalendarViewMode.Year => AnchorDate.AddYears(direction),
        _ => AnchorDate.AddMonths(direction),
    };

    private static DateTime StartOfWeek(DateTime day) => day.AddDays(-(int)day.DayOfWeek);

    /// <summary>The days of the whole weeks that cover first..last.</summary>
    private static IEnumerable<DateTime> GridDays(DateTime first, DateTime last)
    {
        for (var d = StartOfWeek(first); d <= StartOfWeek(last).AddDays(6); d = d.AddDays(1))
            yield return d;
    }

    private void Refresh()
    {
        var anchor = AnchorDate.Date;
        var month = new DateTime(anchor.Year, anchor.Month, 1);
        var (from, to) = ViewMode switch
        {
            CalendarViewMode.Week => (StartOfWeek(anchor), StartOfWeek(anchor).AddDays(6)),
            CalendarViewMode.Day => (anchor, anchor),
            CalendarViewMode.Year => (new DateTime(anchor.Year, 1, 1), new DateTime(anchor.Year, 12, 31)),
            _ => (month, month.AddMonths(1).AddDays(-1)),
        };
        PeriodTitle = ViewMode switch
        {
            CalendarViewMode.Week => $"{from:MMM d} – {to:MMM d, yyyy}",
            CalendarViewMode.Day => $"{anchor:dddd, MMMM d, yyyy}",
            CalendarViewMode.Year => $"{anchor:yyyy}",
            _ => $"{anchor:MMMM yyyy}",
        };

        // The month and year grids also show the adjacent months' days that complete their weeks.
        bool grid = ViewMode is CalendarViewMode.Month or CalendarViewMode.Year;
        var hidden = TypeFilters.Where(f => !f.IsEnabled).Select(f => f.Type).ToHashSet();
        var events = _calendar.GetEvents(grid ? StartOfWeek(from) : from, grid ? StartOfWeek(to).AddDays(6) : to)
            .Where(e => !hidden.Contains(e.Type)).ToList();
        var byDay = events.ToLookup(e => e.Date.Date);
        var inPeriod = events.Where(e => e.Date.Date >= from && e.Date.Date <= to).ToList();
        EventCount = inPeriod.Count;

        Weeks.Clear();
        Columns.Clear();
        MiniMonths.Clear();
        Agenda.Clear();
        var today = DateTime.Today;
        switch (ViewMode)
        {
            case CalendarViewMode.Month:
                foreach (var week in GridDays(from, to).Chunk(7))
                    Weeks.Add(new CalendarWeekRow
                    {
                        Days = week.Select(d => new CalendarDayCell
                        {
                            Date = d, InCurrentMonth = d.Month == from.Month, IsToday = d == today, Events = byDay[d].ToList(),
                        }).ToList(),
                    });
                break;
            case CalendarViewMode.Week or CalendarViewMode.Day:
                for (var d = from; d <= to; d = d.AddDays(1))
                    Columns.Add(new CalendarDayColumn { Date = d, Header = $"{d:ddd M/d}", IsToday = d == today, Events = byDay[d].ToList() });
                break;
            case CalendarViewMode.Year:
                for (int m = 1; m <= 12; m++)
                {
                    var first = new DateTime(anchor.Year, m, 1);
                    MiniMonths.Add(new CalendarMiniMonth
                    {
                        Month = first,
                        Name = first.ToString("MMMM"),
                        EventCount = inPeriod.Count(e => e.Date.Month == m),
                        Days = GridDays(first, first.AddMonths(1).AddDays(-1)).Select(d => new CalendarMiniDay
                        {
                            Date = d, InMonth = d.Month == m, HasEvents = byDay[d].Any(), IsToday = d == today,
                        }).ToList(),
                    });
                }
                break;
            default:
                foreach (var e in inPeriod) Agenda.Add(e);
                break;
        }
    }
}
