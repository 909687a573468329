/*
 * Manages the drone fleet over a repository and fills in display names for pilots and flight-log
 * incidents on every read. The constructor seeds two demo drones when the repository is empty,
 * drawing pilots from the member roster and linking logs to the first incident. Because of that,
 * the member and incident services must already be usable when this service is constructed. Reads
 * pass results through a resolver that rebuilds name lookups from the full member and incident
 * lists on every call. Writes go straight to the repository.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <inheritdoc />
public class DroneService : IDroneService
{
    private readonly IDroneRepository _repo;
    private readonly IMemberService _members;
    private readonly IIncidentService _incidents;

    public DroneService(IDroneRepository repo, IMemberService members, IIncidentService incidents)
    {
        _repo = repo;
        _members = members;
        _incidents = incidents;

        // Seeding runs only when the repository holds nothing, so it happens once per empty store
        // and never duplicates existing drones.
        if (_repo.Count() == 0)
            foreach (var d in DemoFleet()) _repo.Add(d);
    }

    /// <inheritdoc />
    public IReadOnlyList<Drone> GetDrones()
    {
        // Results are sorted by name before names are resolved, so callers get a stable display
        // order.
        var list = _repo.GetAll(false).OrderBy(d => d.Name).ToList();
        Resolve(list);
        return list;
    }

    /// <inheritdoc />
    public Drone? GetDrone(Guid id)
    {
        var d = _repo.GetById(id);
        // Resolution is skipped on a miss, so a null is returned unchanged.
        if (d != null) Resolve(new[] { d });
        return d;
    }

    /// <inheritdoc />
    public void Save(Drone drone)
    {
        // Upsert keyed on the drone's id: an unknown id is added, a known one is updated in place.
        if (_repo.GetById(drone.Id) == null) _repo.Add(drone);
        else _repo.Update(drone);
    }

    /// <inheritdoc />
    public void Archive(Guid id) => _repo.Archive(id);

    /// <inheritdoc />
    public Drone CreateNew() => new() { Status = DroneStatus.InService };

    /// <inheritdoc />
    public IReadOnlyList<Drone> NeedingAttention()
    {
        // Filters on the drone's own NeedsAttention flag, then resolves names the same way as a
        // full listing.
        var list = _repo.GetAll(false).Where(d => d.NeedsAttention).ToList();
        Resolve(list);
        return list;
    }

    /// <summary>Fills pilot and incident names from the member roster and incident list.</summary>
    private void Resolve(IReadOnlyList<Drone> drones)
    {
        // Lookups are rebuilt from the full roster and incident list on each call, so names always
        // reflect current data at the cost of reading both lists every time.
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        var incidentNames = _incidents.GetIncidents().ToDictionary(i => i.Id, i => i.DisplayTitle);

        foreach (var d in drones)
        {
            // A missing pilot id or one not found in the roster sets the name to null, overwriting
            // any earlier value.
            d.PilotName = d.AssignedPilotMemberId is { } pid && names.TryGetValue(pid, out var pn) ? pn : null;
            foreach (var log in d.FlightLogs)
            {
                // Log pilot and incident names follow the same rule: each is set to null unless
                // its id resolves.
                log.PilotName = log.PilotMemberId is { } lp && names.TryGetValue(lp, out var ln) ? ln : null;
                log.IncidentName = log.IncidentId is { } inc && incidentNames.TryGetValue(inc, out var inn) ? inn : null;
            }
        }
    }

    private IEnumerable<Drone> DemoFleet()
    {
        var roster = _members.GetMembers();
        // Returns null when the roster has fewer than i + 1 members, so demo drones seed with no
        // pilot on a small or empty roster.
        Guid? Pilot(int i) => roster.Count > i ? roster[i].Id : null;
        // Null when no incidents exist, in which case the seeded incident-linked logs carry no
        // incident id.
        var incident = _incidents.GetIncidents().FirstOrDefault();

        return
        [
            new Drone
            {
                // Log dates are relative to today, so the demo history always sits in the recent
                // past.
                Name = "Hawk 1", Type = DroneType.Multirotor, Make = "DJI", Model = "Matrice 30T",
                SerialNumber = "M30T-0417", FaaRegistration = "FA3K7LMN9P",
                MaxFlightMinutes = 41, HasThermal = true, HasZoom = true, HasSpotlight = false, HasSpeaker = false,
                AssignedPilotMemberId = Pilot(0), Status = DroneStatus.InService,
                Notes = "Primary search platform; radiometric thermal + 200× zoom.",
                FlightLogs =
                {
                    new FlightLog { Date = DateTime.Today.AddDays(-6), PilotMemberId = Pilot(0),
                        IncidentId = incident?.Id, DurationMinutes = 34, Location = "Eagle Ridge drainage",
                        MaxAltitudeFt = 380, Purpose = FlightPurpose.Search, Outcome = "Cleared the north drainage; no sign." },
                    new FlightLog { Date = DateTime.Today.AddDays(-6), PilotMemberId = Pilot(0),
                        IncidentId = incident?.Id, DurationMinutes = 28, Location = "Summit approach",
                        MaxAltitudeFt = 340, Purpose = FlightPurpose.Overwatch, Outcome = "Overwatch for ground teams." },
                    new FlightLog { Date = DateTime.Today.AddDays(-20), PilotMemberId = Pilot(0),
                        DurationMinutes = 22, Location = "Airfield", Purpose = FlightPurpose.Training,
                        Outcome = "Night currency + thermal proficiency." }
                }
            },
            new Drone
            {
                Name = "Mapper 2", Type = DroneType.FixedWing, Make = "senseFly", Model = "eBee X",
                SerialNumber = "EBX-1180", FaaRegistration = "FA9QR2ST4V",
                MaxFlightMinutes = 90, HasThermal = false, HasZoom = false, HasSpotlight = false, HasSpeaker = false,
                AssignedPilotMemberId = Pilot(1), Status = DroneStatus.Maintenance,
                Notes = "Fixed-wing mapping platform; awaiting motor service.",
                FlightLogs =
                {
                    new FlightLog { Date = DateTime.Today.AddDays(-45), PilotMemberId = Pilot(1),
                        DurationMinutes = 68, Location = "Search area grid", MaxAltitudeFt = 400,
                        Purpose = FlightPurpose.Mapping, Outcome = "Orthomosaic of 320 acres." }
                }
            }
        ];
    }
}
