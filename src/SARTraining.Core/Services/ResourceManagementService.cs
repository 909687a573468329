/*
 * Keeps the agency's typed-resource inventory and its resource requests in a repository, rewriting
 * the whole list on every save or delete. Reading either list first calls EnsureSeeded, which can
 * write sample data into an empty store; saves, deletes and NextRequestNumber do not seed.
 * Requests read back get an incident name looked up by id from the incident service, then are
 * sorted. NextRequestNumber builds the next "RR-" number from the digits of the numbers already
 * stored.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Resource Status Management: the agency's typed-resource inventory plus
/// NIMS resource requests with an ordering lifecycle. Requests may be linked
/// to an incident.
/// </summary>
public class ResourceManagementService : IResourceManagementService
{
    private readonly IResourceRepository _repo;
    private readonly IIncidentService _incidents;
    private bool _seeded;

    public ResourceManagementService(IResourceRepository repo, IIncidentService incidents)
    {
        _repo = repo;
        _incidents = incidents;
    }

    /// <summary>Inventory: non-archived resources by category, type and name.</summary>
    public IReadOnlyList<TypedResource> GetInventory()
    {
        // Seeding runs before the read, so the first call on an empty store returns the three
        // sample resources.
        EnsureSeeded();
        return _repo.GetInventory()
            .Where(r => !r.IsArchived)
            .OrderBy(r => r.Category)
            .ThenBy(r => r.Type)
            .ThenBy(r => r.Name)
            .ToList();
    }

    public void SaveResource(TypedResource resource)
    {
        // Upsert by Id over the full stored list, archived entries included, so archiving is kept
        // on save; saving into an empty store before any read makes InventoryCount nonzero, and
        // seeding is then skipped.
        var all = _repo.GetInventory().ToList();
        // If several entries share the Id, only the first is replaced.
        var idx = all.FindIndex(r => r.Id == resource.Id);
        if (idx >= 0) all[idx] = resource;
        else all.Add(resource);
        _repo.SaveInventory(all);
    }

    public void DeleteResource(Guid id)
    {
        // Removes every entry with this Id; an unknown Id rewrites the list unchanged.
        var all = _repo.GetInventory().Where(r => r.Id != id).ToList();
        _repo.SaveInventory(all);
    }

    /// <summary>
    /// Requests: open first, then by priority (highest first),
    /// then most recently created.
    /// </summary>
    public IReadOnlyList<ResourceRequest> GetRequests()
    {
        EnsureSeeded();
        // The list is materialized so the names Resolve writes land on the same objects that are
        // sorted and returned.
        var reqs = _repo.GetRequests().ToList();
        Resolve(reqs);
        // Descending on a bool puts true first, so open requests lead; within each group, greater
        // Priority values come first, then newer CreatedAt.
        return reqs
            .OrderByDescending(r => r.IsOpen)
            .ThenByDescending(r => r.Priority)
            .ThenByDescending(r => r.CreatedAt)
            .ToList();
    }

    public void SaveRequest(ResourceRequest request)
    {
        // Same upsert rule as SaveResource: replace the first matching Id, otherwise append.
        var all = _repo.GetRequests().ToList();
        var idx = all.FindIndex(r => r.Id == request.Id);
        if (idx >= 0) all[idx] = request;
        else all.Add(request);
        _repo.SaveRequests(all);
    }

    public void DeleteRequest(Guid id)
    {
        var all = _repo.GetRequests().Where(r => r.Id != id).ToList();
        _repo.SaveRequests(all);
    }

    public string NextRequestNumber()
    {
        // All digits in a number are joined and parsed: "RR-012" gives 12, "A1-B2" gives 12, and a
        // number with no digits or too many to fit an int gives 0.
        var last = _repo.GetRequests()
            .Select(r => int.TryParse(new string(r.Number.Where(char.IsDigit).ToArray()), out var n) ? n : 0)
            .DefaultIfEmpty(0)
            .Max();
        // With no requests the maximum is 0, giving "RR-001"; the 000 format pads to three digits
        // but does not truncate, so 999 is followed by "RR-1000".
        return $"RR-{last + 1:000}";
    }

    public IReadOnlyList<NimsResourceDefinition> ReferenceDefinitions() => NimsCatalog.SarDefinitions;

    private void Resolve(IEnumerable<ResourceRequest> requests)
    {
        // ToDictionary throws if two incidents share an Id.
        var incidentNames = _incidents.GetIncidents()
            .ToDictionary(i => i.Id, i => i.DisplayTitle);
        foreach (var request in requests)
        {
            // A null IncidentId or one with no matching incident gets an empty name rather than a
            // stale one.
            request.IncidentName = request.IncidentId is { } id && incidentNames.TryGetValue(id, out var name)
                ? name
                : string.Empty;
        }
    }

    /// <summary>
    /// Seeds sample data at most once per service instance, and only when the inventory is empty;
    /// the sample requests also need an empty request list.
    /// The flag is set before the count check, so an inventory that is later emptied is not
    /// reseeded.
    /// </summary>
    private void EnsureSeeded()
    {
        if (_seeded) return;
        _seeded = true;
        if (_repo.InventoryCount() > 0) return;

        _repo.SaveInventory(new List<TypedResource>
        {
            new()
            {
                Name = "Ground SAR Team", Category = NimsCategory.SearchAndRescue,
                Kind = NimsResourceKind.Team, Type = NimsType.Type3, Quantity = 1,
                Readiness = ResourceReadiness.Available,
                Composition = "6 field searchers + 1 team leader; GPS, radios, first-aid, 12-hr packs.",
                CapabilitySummary = "Hasty and grid search, basic first aid, map/compass + GPS navigation, self-sufficient 12 hrs."
            },
            new()
            {
                Name = "Swiftwater Rescue Team", Category = NimsCategory.SearchAndRescue,
                Kind = NimsResourceKind.Team, Type = NimsType.Type2, Quantity = 1,
                Readiness = ResourceReadiness.Available,
                Composition = "4 swiftwater techs + boat; throw bags, shore-based rope, PFDs.",
                CapabilitySummary = "Boat-based and in-water rescue, shore-based rope systems, night operations."
            },
            new()
            {
                Name = "K9 — Air Scent (Ranger)", Category = NimsCategory.SearchAndRescue,
                Kind = NimsResourceKind.Canine, Type = NimsType.Type2, Quantity = 1,
                Readiness = ResourceReadiness.Available,
                Composition = "1 certified handler + 1 air-scent dog.",
                CapabilitySummary = "Area air scent search in wilderness/rural terrain, day operations."
            }
        });

        // Sample requests are added only when none is stored, so real requests are never replaced.
        if (_repo.GetRequests().Count > 0) return;
        // With no active incident this is null, so both sample requests have no IncidentId and
        // Resolve gives them empty names.
        var active = _incidents.GetIncidents().FirstOrDefault(i => i.Status == IncidentStatus.Active);
        _repo.SaveRequests(new List<ResourceRequest>
        {
            new()
            {
                // NeededBy is set from the local clock at seeding time, so the sample deadlines
                // are relative to when the store was first read.
                Number = "RR-001", IncidentId = active?.Id,
                Item = "Type 1 Helicopter (hoist)", Kind = NimsResourceKind.Aircraft,
                Type = NimsType.Type1, Quantity = 1,
                Priority = RequestPriority.Urgent, RequestedBy = "IC",
                DeliverTo = "Trailhead LZ", Source = "State Aviation",
                Status = RequestStatus.Ordered,
                NeededBy = DateTime.Now.AddHours(2),
                Notes = "Subject in technical terrain; ground evac not feasible."
            },
            new()
            {
                Number = "RR-002", IncidentId = active?.Id,
                Item = "Type 2 Land SAR Team (mutual aid)", Kind = NimsResourceKind.Team,
                Type = NimsType.Type2, Quantity = 2,
                Priority = RequestPriority.Priority, RequestedBy = "Plans",
                DeliverTo = "ICP", Source = "County SAR Mutual Aid",
                Status = RequestStatus.EnRoute,
                NeededBy = DateTime.Now.AddHours(4)
            }
        });
    }
}
