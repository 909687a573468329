/*
 * Storage contract for volunteer-hour entries: whole-list reads with no id lookup, one Upsert for
 * insert or update, delete by id, count.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for volunteer-hour entries.</summary>
public interface IVolunteerHourRepository
{
    IReadOnlyList<VolunteerHourEntry> GetAll();
    void Upsert(VolunteerHourEntry entry);
    void Delete(Guid id);
    int Count();
}
