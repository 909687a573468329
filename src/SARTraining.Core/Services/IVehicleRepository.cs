/*
 * Storage contract for vehicles: list with an archived flag defaulting to false, nullable lookup
 * by id, separate add and update, archive by id.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for the organization-wide vehicle roster.</summary>
public interface IVehicleRepository
{
    IReadOnlyList<Vehicle> GetAll(bool includeArchived = false);
    Vehicle? GetById(Guid id);
    void Add(Vehicle vehicle);
    void Update(Vehicle vehicle);
    void Archive(Guid id);
    int Count();
}
