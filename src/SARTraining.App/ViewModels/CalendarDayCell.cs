using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;

namespace SARTraining.App.ViewModels;

/// <summary>One filtered bucket inside the search-driven type pill row.</summary>
public partial class CalendarTypeFilter : ObservableObject
{
    public string Type { get; init; } = string.Empty;

    /// <summary>
    /// Filters start enabled, so every type shows until one is switched off.
    /// </summary>
    [ObservableProperty] private bool _isEnabled = true;
}

/// <summary>One day in the month grid with its filtered entries.</summary>
public class CalendarDayCell
{
    public DateTime Date { get; init; }
    public bool InCurrentMonth { get; init; }
    public bool IsToday { get; init; }

    public List<CalendarEvent> Events { get; init; } = new();

    public int DayNumber => Date.Day;

    /// <summary>Days with more than three events only render the first three plus "+N more".</summary>
    public IEnumerable<CalendarEvent> ShownEvents => Events.Take(3);

    /// <summary>
    /// Clamped at zero so days with three or fewer events show no count. For example, 5 events show
    /// 3 entries with MoreCount 2.
    /// </summary>
    public int MoreCount => Math.Max(0, Events.Count - 3);

    public bool HasMore => Events.Count > 3;
}

/// <summary>
/// One row of the month grid, holding its day cells.
/// </summary>
public class CalendarWeekRow
{
    public List<CalendarDayCell> Days { get; init; } = new();
}

/// <summary>Week view: one column per day.</summary>
public class CalendarDayColumn
{
    public DateTime Date { get; init; }
    public string Header { get; init; } = string.Empty;
    public bool IsToday { get; init; }
    public List<CalendarEvent> Events { get; init; } = new();

    /// <summary>
    /// True for a day with no events at all.
    /// </summary>
    public bool HasNoEvents => Events.Count == 0;
}

/// <summary>
/// A mini month calendar with its name, event count and days.
/// </summary>
public class CalendarMiniMonth
{
    public DateTime Month { get; init; }
    public string Name { get; init; } = string.Empty;
    public int EventCount { get; init; }
    public List<CalendarMiniDay> Days { get; init; } = new();
}

public class CalendarMiniDay
{
    public DateTime Date { get; init; }
    public bool InMonth { get; init; }
    public bool HasEvents { get; init; }
    public bool IsToday { get; init; }

    public int DayNumber => Date.Day;
}
