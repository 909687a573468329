using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Persistence boundary for the organization's UAS fleet.
/// </summary>
public interface IDroneRepository
{
    /// <summary>
    /// includeArchived defaults to false, so callers get only the active fleet unless they ask for
    /// archived drones as well.
    /// </summary>
    IReadOnlyList<Drone> GetAll(bool includeArchived = false);
    Drone? GetById(Guid id);
    void Add(Drone drone);
    void Update(Drone drone);
    void Archive(Guid id);
    int Count();
}
