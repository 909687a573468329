/*
 * Runs one case-insensitive substring query against eight services and concatenates the matches in
 * a fixed order: members, gear, incidents, animals, training sessions, vehicles, radios, drones.
 * Each type is filtered on its own set of fields, capped at perTypeLimit, and mapped to a
 * SearchResult with a type label, title and subtitle. Nothing is ranked across types, and within a
 * type the order is whatever the service returns.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Global Search. One query across members, gear, incidents, animals,
/// sessions, vehicles, radios, and drones, grouped by entity type with a per-type cap.
/// </summary>
public class SearchService : ISearchService
{
    private readonly IMemberService _members;
    private readonly IGearService _gear;
    private readonly IIncidentService _incidents;
    private readonly IAnimalService _animals;
    private readonly ITrainingService _training;
    private readonly IVehicleService _vehicles;
    private readonly ICommunicationsService _comms;
    private readonly IDroneService _drones;

    public SearchService(IMemberService members, IGearService gear, IIncidentService incidents,
        IAnimalService animals, ITrainingService training, IVehicleService vehicles,
        ICommunicationsService comms, IDroneService drones)
    {
        _members = members;
        _gear = gear;
        _incidents = incidents;
        _animals = animals;
        _training = training;
        _vehicles = vehicles;
        _comms = comms;
        _drones = drones;
    }

    public IReadOnlyList<SearchResult> Search(string query, int perTypeLimit = 8)
    {
        // A null query becomes empty; after trimming, anything shorter than two characters returns
        // no results, so " a " gives an empty array.
        var q = query?.Trim() ?? string.Empty;
        if (q.Length < 2) return Array.Empty<SearchResult>();

        // Null or empty fields never match; Contains uses ordinal ignore-case comparison, so no
        // culture-specific folding is applied.
        bool Has(string? s) => !string.IsNullOrEmpty(s)
                               && s.Contains(q, StringComparison.OrdinalIgnoreCase);

        var results = new List<SearchResult>();

        // Take runs before Select, so only the first perTypeLimit matches are mapped; a limit of
        // zero or less yields nothing, and the total is at most eight times the limit.
        results.AddRange(_members.GetMembers()
            .Where(m => Has(m.FullName) || Has(m.Positions) || Has(m.Email))
            .Take(perTypeLimit)
            .Select(m => new SearchResult { Type = "Member", Id = m.Id, Title = m.FullName, Subtitle = m.Positions }));

        // String concatenation turns a null Category or AssetTag into an empty string, so the
        // subtitle can end in " · ".
        results.AddRange(_gear.GetItems()
            .Where(g => Has(g.Name) || Has(g.MakeModel) || Has(g.AssetTag))
            .Take(perTypeLimit)
            .Select(g => new SearchResult { Type = "Gear", Id = g.Id, Title = g.DisplayTitle, Subtitle = g.Category + " · " + g.AssetTag }));

        // The date in the subtitle is formatted with the current culture.
        results.AddRange(_incidents.GetIncidents()
            .Where(i => Has(i.Number) || Has(i.Title) || Has(i.LocationName) || Has(i.RequestingAgency))
            .Take(perTypeLimit)
            .Select(i => new SearchResult { Type = "Incident", Id = i.Id, Title = i.DisplayTitle, Subtitle = $"{i.Type} · {i.StartTime:MMM d, yyyy}" }));

        results.AddRange(_animals.GetAnimals()
            .Where(a => Has(a.Name) || Has(a.Breed))
            .Take(perTypeLimit)
            .Select(a => new SearchResult { Type = "Animal", Id = a.Id, Title = a.Name, Subtitle = $"{a.Type} · {a.Breed}" }));

        results.AddRange(_training.GetSessions()
            .Where(s => Has(s.Title) || Has(s.TrainingCode) || Has(s.Category))
            .Take(perTypeLimit)
            .Select(s => new SearchResult { Type = "Training", Id = s.Id, Title = s.Title, Subtitle = $"{s.Category} · {s.Date:MMM d, yyyy}" }));

        results.AddRange(_vehicles.GetVehicles()
            .Where(v => Has(v.Name) || Has(v.Make) || Has(v.Model) || Has(v.LicensePlate) || Has(v.Vin) || Has(v.AssignedStation))
            .Take(perTypeLimit)
            .Select(v => new SearchResult { Type = "Vehicle", Id = v.Id, Title = v.DisplayTitle, Subtitle = $"{v.Type} · {v.LicensePlate}" }));

        // Radios match on any of seven fields, the widest filter here.
        results.AddRange(_comms.GetRadios()
            .Where(r => Has(r.Label) || Has(r.Make) || Has(r.Model) || Has(r.SerialNumber)
                        || Has(r.RadioId) || Has(r.CallSign) || Has(r.AssignedUnit))
            .Take(perTypeLimit)
            .Select(r => new SearchResult { Type = "Radio", Id = r.Id, Title = r.DisplayTitle, Subtitle = $"{r.Kind} · {r.CallSign}" }));

        results.AddRange(_drones.GetDrones()
            .Where(d => Has(d.Name) || Has(d.Make) || Has(d.Model) || Has(d.SerialNumber) || Has(d.FaaRegistration))
            .Take(perTypeLimit)
            .Select(d => new SearchResult { Type = "Drone", Id = d.Id, Title = d.DisplayTitle, Subtitle = $"{d.Type} · {d.SensorSummary}" }));

        // Results come back grouped only by insertion order; callers that group by type rely on
        // the Type label strings set above.
        return results;
    }
}
