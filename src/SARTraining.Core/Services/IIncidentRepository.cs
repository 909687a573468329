/*
 * Storage contract for incidents: Add and Update are separate calls, so callers choose insert or
 * change, lookup by id is nullable, and GetAll's archived flag defaults to false.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for incidents.</summary>
public interface IIncidentRepository
{
    IReadOnlyList<Incident> GetAll(bool includeArchived = false);
    Incident? GetById(Guid id);
    void Add(Incident incident);
    void Update(Incident incident);
    /// <summary>Soft delete.</summary>
    void Archive(Guid id);
    int Count();
}
