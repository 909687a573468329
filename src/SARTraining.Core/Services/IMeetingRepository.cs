/*
 * Storage contract for meetings: a single Upsert covers insert and update, and Delete works by id.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for meeting minutes.</summary>
public interface IMeetingRepository
{
    IReadOnlyList<Meeting> GetAll();
    Meeting? GetById(Guid id);
    void Upsert(Meeting meeting);
    void Delete(Guid id);
    int Count();
}
