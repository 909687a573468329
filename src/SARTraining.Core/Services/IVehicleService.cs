/*
 * Service contract for vehicles: list, nullable lookup by id, save, archive, create a new vehicle,
 * and a MaintenanceDue list.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public interface IVehicleService
{
    IReadOnlyList<Vehicle> GetVehicles();
    Vehicle? GetVehicle(Guid id);
    void Save(Vehicle vehicle);
    void Archive(Guid id);
    Vehicle CreateNew();
    IReadOnlyList<Vehicle> MaintenanceDue();
}
