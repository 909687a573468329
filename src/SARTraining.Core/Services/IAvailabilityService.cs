namespace SARTraining.Core.Services;

/// <summary>
/// Personnel, animal, and equine availability calculations.
/// </summary>
public interface IAvailabilityService
{
    // --- Availability entries ---
    IReadOnlyList<AvailabilityEntry> GetEntries();
    /// <summary>
    /// Entries for one member or animal, keyed by owner type and id.
    /// </summary>
    IReadOnlyList<AvailabilityEntry> GetEntriesFor(string ownerType, Guid ownerId);
    void SaveEntry(AvailabilityEntry entry);
    void DeleteEntry(Guid id);
    AvailabilityEntry CreateNewEntry();

    // --- Duty shifts ---
    IReadOnlyList<DutyShift> GetShifts();
    void SaveShift(DutyShift shift);
    void DeleteShift(Guid id);
    DutyShift CreateNewShift();

    /// <summary>Who's rostered on duty on a given date.</summary>
    IReadOnlyList<DutyShift> ShiftsOn(DateTime date);

    // --- Queries ---
    /// <summary>The first block covering this date that actually blocks dispatch, or null if none.</summary>
    AvailabilityEntry? BlockingOn(string ownerType, Guid ownerId, DateTime date);

    /// <summary>
    /// False when an entry that blocks dispatch covers the date.
    /// </summary>
    bool IsAvailableOn(string ownerType, Guid ownerId, DateTime date);

    /// <summary>Days in the next <paramref name="days"/> span with no one on duty at all.</summary>
    IReadOnlyList<DateTime> UncoveredDays(int days = 14);
}
