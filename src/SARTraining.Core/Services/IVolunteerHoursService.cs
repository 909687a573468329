using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Report and save entry points for <see cref="VolunteerHourEntry"/> —
/// self-reported volunteer service hours.
/// </summary>
public interface IVolunteerHoursService
{
    /// <summary>
    /// BuildReport and GetEntries take the same date range.
    /// </summary>
    VolunteerHoursReport BuildReport(DateTime from, DateTime to);
    IReadOnlyList<VolunteerHourEntry> GetEntries(DateTime from, DateTime to);
    void SaveEntry(VolunteerHourEntry entry);
    void DeleteEntry(Guid id);
    /// <summary>
    /// Returns a fresh entry that is not saved until SaveEntry is called.
    /// </summary>
    VolunteerHourEntry CreateNewEntry();
    IReadOnlyList<string> KnownCategories();
}
