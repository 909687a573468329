/*
 * Wraps one volunteer hour entry as an editable row with change notification. The constructor
 * copies the entry's fields and looks up its member by Id, and ToEntry rebuilds an entry from the
 * edited values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class HourEntryRow : ObservableObject
{
    public Guid Id { get; }

    [ObservableProperty] private Member _member;
    [ObservableProperty] private DateTime _date;
    [ObservableProperty] private string _category = null!;
    [ObservableProperty] private double _hours;
    [ObservableProperty] private string _notes = null!;

    public HourEntryRow(VolunteerHourEntry entry, IEnumerable<Member> members)
    {
        Id = entry.Id;
        _date = entry.Date;
        _category = entry.Category;
        _hours = entry.Hours;
        _notes = entry.Notes;
        // FirstOrDefault leaves Member null when no member's Id matches entry.MemberId; the m?.
        // guard skips null items in the list.
        _member = members.FirstOrDefault(m => m?.Id == entry.MemberId);
    }

    /// <summary>
    /// Builds a new entry with the same Id; a null Member maps to Guid.Empty, and Category is
    /// trimmed, with a null one becoming an empty string.
    /// </summary>
    public VolunteerHourEntry ToEntry() => new()
    {
        Id = Id,
        MemberId = Member?.Id ?? Guid.Empty,
        Date = Date,
        Category = Category?.Trim() ?? string.Empty,
        Hours = Hours,
        Notes = Notes.Trim(),
    };
}
