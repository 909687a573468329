/*
 * Manages the vehicle fleet on top of a repository, and seeds three demo vehicles when the
 * repository is empty at construction. Read methods return vehicles with DriverName filled in from
 * the member roster by matching AssignedDriverMemberId. Saves and archives go straight to the
 * repository. The maintenance list leaves out retired vehicles and sorts the rest by next service
 * date.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public class VehicleService : IVehicleService
{
    private readonly IVehicleRepository _repo;
    private readonly IMemberService _members;

    public VehicleService(IVehicleRepository repo, IMemberService members)
    {
        _repo = repo;
        _members = members;
        // Seeding happens inside the constructor, so it runs once per instance and only when Count
        // is zero; DemoFleet reads the roster lazily as the loop pulls each yielded vehicle.
        if (_repo.Count() == 0) foreach (var v in DemoFleet()) _repo.Add(v);
    }

    public IReadOnlyList<Vehicle> GetVehicles()
    {
        // The list is sorted by Name, and Resolve sets DriverName on these same instances before
        // they are returned.
        var list = _repo.GetAll().OrderBy(v => v.Name).ToList();
        Resolve(list);
        return list;
    }

    public Vehicle? GetVehicle(Guid id)
    {
        var v = _repo.GetById(id);
        if (v != null) Resolve(new[] { v });
        return v;
    }

    public void Save(Vehicle vehicle)
    {
        // This acts as an upsert: an id the repository cannot find is added, and any other id
        // replaces the stored vehicle.
        if (_repo.GetById(vehicle.Id) == null) _repo.Add(vehicle);
        else _repo.Update(vehicle);
    }

    public void Archive(Guid id) => _repo.Archive(id);

    /// <summary>
    /// Only Status is set, and nothing is stored until the vehicle is passed to Save.
    /// </summary>
    public Vehicle CreateNew() => new() { Status = VehicleStatus.InService };

    public IReadOnlyList<Vehicle> MaintenanceDue()
    {
        // Vehicles with no NextServiceDue sort as DateTime.MaxValue, so they come last.
        var due = _repo.GetAll()
            .Where(v => v.Status != VehicleStatus.Retired && v.MaintenanceStatus is MaintenanceDueStatus.DueSoon or MaintenanceDueStatus.Overdue)
            .OrderBy(v => v.NextServiceDue ?? DateTime.MaxValue)
            .ToList();
        Resolve(due);
        return due;
    }

    private void Resolve(IReadOnlyList<Vehicle> vehicles)
    {
        if (vehicles.All(v => v.AssignedDriverMemberId == null)) return; // skip the member load entirely
        // The id-to-name lookup is built once per call; ToDictionary throws if two members share
        // an Id.
        var byId = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        // A vehicle with no driver, or with a driver id not found in the roster, gets a null
        // DriverName, which overwrites any earlier name.
        foreach (var v in vehicles)
            v.DriverName = v.AssignedDriverMemberId is { } id && byId.TryGetValue(id, out var name) ? name : null;
    }

    /// <summary>First-run demo fleet: a response truck, an ATV and a command trailer; assigns roster members if present.</summary>
    private IEnumerable<Vehicle> DemoFleet()
    {
        var roster = _members.GetMembers(); // may be empty on first run — assignment is optional

        yield return new Vehicle
        {
            Name = "Rescue 1", Type = VehicleType.Truck, Make = "Ford", Model = "F-350", Year = 2019,
            Vin = "1FT8W3BT5KEC12345", LicensePlate = "SAR-101", AssignedStation = "Station 1",
            AssignedDriverMemberId = Pick(roster, 0), FuelType = FuelType.Diesel, Odometer = 84210,
            Status = VehicleStatus.InService, ServiceIntervalDays = 180, LastServicedOn = DateTime.Today.AddDays(-200),
            Notes = "Primary response apparatus; winch + light tower.",
            ServiceHistory =
            {
                new VehicleServiceRecord { Date = DateTime.Today.AddDays(-200), Type = "Oil Change", Odometer = 79800, PerformedBy = "County Fleet", Cost = 145m },
                new VehicleServiceRecord { Date = DateTime.Today.AddDays(-60), Type = "Tire", Odometer = 82500, PerformedBy = "County Fleet", Cost = 920m, Notes = "New all-terrains ×4." },
            },
            FuelLogs = { new FuelLog { Date = DateTime.Today.AddDays(-40), Gallons = 28.4, Cost = 118.50m, Odometer = 82900 },
                         new FuelLog { Date = DateTime.Today.AddDays(-12), Gallons = 26.1, Cost = 109.20m, Odometer = 83350 },
                         new FuelLog { Date = DateTime.Today.AddDays(-2), Gallons = 30.0, Cost = 126.00m, Odometer = 84210 } },
        };
        // The ATV and the trailer are seeded without a driver.
        yield return new Vehicle
        {
            Name = "ATV 2", Type = VehicleType.ATV, Make = "Polaris", Model = "Sportsman 570", Year = 2021, LicensePlate = "SAR-A2",
            AssignedStation = "Trailhead cache", FuelType = FuelType.Gasoline, Odometer = 1240, EngineHours = 186,
            Status = VehicleStatus.InService, ServiceIntervalDays = 365, LastServicedOn = DateTime.Today.AddDays(-340),
        };
        yield return new Vehicle
        {
            Name = "Command Trailer", Type = VehicleType.CommandTrailer, Make = "Wells Cargo", Model = "20ft",
            AssignedStation = "Station 1", FuelType = FuelType.None, Status = VehicleStatus.InService,
            Notes = "Mobile command post; generator + comms.",
        };

        // Pick returns the Id at index i, or null when the roster has i or fewer entries, so an
        // empty roster leaves Rescue 1 unassigned.
        static Guid? Pick(IReadOnlyList<Member> r, int i) => r.Count > i ? r[i].Id : null;
    }
}
