/*
 * Service contract for drones: list, nullable lookup by id, save, archive, create a new drone, and
 * a NeedingAttention list.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public interface IDroneService
{
    IReadOnlyList<Drone> GetDrones();
    Drone? GetDrone(Guid id);
    void Save(Drone drone);
    void Archive(Guid id);
    Drone CreateNew();
    IReadOnlyList<Drone> NeedingAttention();
}
