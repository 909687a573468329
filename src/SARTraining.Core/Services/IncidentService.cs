/*
 * Stores search-and-rescue deployment records in a repository and builds date-range summary
 * reports from them, taking responder names from the member service. The constructor seeds three
 * demo incidents when the repository is empty, picking responders from the current roster, so no
 * seed appears unless the member service already holds members. The two read methods overwrite
 * each responder's MemberName from the roster on each call, and Save decides between insert and
 * update by looking up the id. Incident numbers are the year plus a three-digit sequence counted
 * from stored records, archived ones included.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Deployment logging and incident reporting.</summary>
public class IncidentService : IIncidentService
{
    private readonly IIncidentRepository _repo;
    private readonly IMemberService _members;

    public IncidentService(IIncidentRepository repo, IMemberService members)
    {
        _repo = repo;
        _members = members;
        // If the roster is empty, DemoIncidents yields nothing and the repository stays empty, so
        // the next construction tries to seed again.
        if (_repo.Count() == 0) foreach (var i in DemoIncidents()) _repo.Add(i);
    }

    public IReadOnlyList<Incident> GetIncidents()
    {
        // The list is sorted and materialized before names are filled in, so the returned objects
        // are the ones that carry resolved names.
        var list = _repo.GetAll().OrderByDescending(i => i.StartTime).ToList();
        Resolve(list);
        return list;
    }

    public Incident? GetIncident(Guid id)
    {
        var i = _repo.GetById(id);
        // The single incident is wrapped in an array so it goes through the same name lookup as
        // the list.
        if (i is not null) Resolve(new[] { i });
        return i;
    }

    /// <summary>Persists the deployment (roster snapshot plus times/miles).</summary>
    public void Save(Incident incident)
    {
        // An id already in the repository means update; an unknown id means insert.
        if (_repo.GetById(incident.Id) is null) _repo.Add(incident);
        else _repo.Update(incident);
    }

    public void Archive(Guid id) => _repo.Archive(id);

    /// <summary>
    /// Nothing is stored until Save, and NextNumber counts only stored incidents.
    /// </summary>
    public Incident CreateNew() => new()
    {
        Number = NextNumber(),
        StartTime = DateTime.Now,
        Status = IncidentStatus.Active
    };

    public string NextNumber()
    {
        var year = DateTime.Today.Year;
        // Matching is on start year against today's year; with four matching incidents the
        // sequence part is "005", padded to three digits.
        var seq = _repo.GetAll(includeArchived: true).Count(i => i.StartTime.Year == year);
        return $"{year}-{seq + 1:000}";
    }

    public IncidentReport BuildReport(DateTime fromDate, DateTime toDate)
    {
        // Time of day is dropped so both ends are whole inclusive days, and an incident late on
        // toDate still counts.
        var from = fromDate.Date;
        var to = toDate.Date;
        var inRange = _repo.GetAll().Where(i => i.StartTime.Date >= from && i.StartTime.Date <= to && i.Status != IncidentStatus.Cancelled).ToList();
        // One pair per responder per incident; an incident with no responders counts in
        // TotalIncidents and ByType but in no member or agency row.
        var links = inRange.SelectMany(i => i.Responders.Select(r => (Incident: i, Responder: r))).ToList();
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        string NameOf(Guid id) => names.TryGetValue(id, out var n) ? n : "(removed member)";

        // Incidents counts distinct incident ids, so a member listed twice on one incident counts
        // that incident once while both entries' hours are added; missing miles count as zero.
        IncidentStatRow Row(string label, IEnumerable<(Incident Incident, IncidentResponder Responder)> g) => new()
        {
            Label = string.IsNullOrWhiteSpace(label) ? "(unspecified)" : label,
            Incidents = g.Select(x => x.Incident.Id).Distinct().Count(),
            Hours = g.Sum(x => x.Responder.Hours),
            Miles = g.Sum(x => x.Responder.Miles ?? 0)
        };

        return new IncidentReport
        {
            FromDate = from,
            ToDate = to,
            TotalIncidents = inRange.Count,
            TotalResponderHours = links.Sum(x => x.Responder.Hours),
            TotalMiles = links.Sum(x => x.Responder.Miles ?? 0),
            RespondingMembers = links.Select(x => x.Responder.MemberId).Distinct().Count(),
            ByType = inRange.GroupBy(i => i.Type.ToString())
                .Select(g => new IncidentStatRow
                {
                    Label = g.Key,
                    Incidents = g.Count(),
                    Hours = g.Sum(i => i.TotalResponderHours),
                    Miles = g.Sum(i => i.TotalMiles)
                })
                .OrderByDescending(r => r.Incidents)
                .ToList(),
            ByMember = links.GroupBy(x => x.Responder.MemberId).Select(g => Row(NameOf(g.Key), g)).OrderByDescending(r => r.Hours).ToList(),
            ByAgency = links.GroupBy(x => x.Incident.RequestingAgency).Select(g => Row(g.Key, g)).OrderByDescending(r => r.Hours).ToList()
        };
    }

    private void Resolve(IReadOnlyList<Incident> incidents)
    {
        // Resolve responder names once against the roster (covers deleted members too)
        if (incidents.All(i => i.Responders.Count == 0)) return;
        // Names are written on each read rather than kept, so roster renames show on the next
        // call.
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        foreach (var r in incidents.SelectMany(i => i.Responders))
            r.MemberName = names.TryGetValue(r.MemberId, out var n) ? n : "(removed member)";
    }

    /// <summary>
    /// The roster is read only when enumeration starts, in the constructor's loop.
    /// </summary>
    private IEnumerable<Incident> DemoIncidents()
    {
        var roster = _members.GetMembers();
        if (roster.Count == 0) yield break;

        // The index wraps by roster size, so with three members index 3 maps back to member 0 and
        // one member can appear twice on an incident.
        IncidentResponder Responder(int i, string role, DateTime start, double hours, double miles) => new()
        {
            MemberId = roster[i % roster.Count].Id, Role = role,
            CheckInTime = start, CheckOutTime = start.AddHours(hours), Miles = miles
        };

        // Start times are offsets from today, so the demo data moves with the clock.
        var searchStart = DateTime.Today.AddDays(-20).AddHours(8);
        var search = new Incident
        {
            Number = $"{DateTime.Today.Year}-001", Title = "Overdue hiker — Eagle Ridge Trail", Type = IncidentType.Search,
            Status = IncidentStatus.Closed, StartTime = searchStart, CloseTime = searchStart.AddHours(6),
            LocationName = "Eagle Ridge trailhead", Latitude = 44.2705, Longitude = -121.1731,
            RequestingAgency = "County Sheriff",
            SubjectInfo = "M/62, day hiker, last seen 0900.",
            Narrative = "Hasty teams deployed on Eagle Ridge and Basin loops; subject located at dusk, ambulatory.",
            Outcome = "Subject found, walked out with team. No injuries.",
            Weather = "Clear, 55°F, wind 5mph"
        };
        search.Responders.Add(Responder(0, "Incident Commander", searchStart, 6, 42));
        search.Responders.Add(Responder(3, "Team Leader", searchStart.AddMinutes(30), 5.5, 42));
        search.Responders.Add(Responder(1, "Ground Searcher", searchStart.AddMinutes(30), 5.5, 38));
        search.Responders.Add(Responder(2, "Ground Searcher", searchStart.AddMinutes(30), 5, 38));
        yield return search;

        var rescueStart = DateTime.Today.AddDays(-6).AddHours(14);
        var rescue = new Incident
        {
            Number = $"{DateTime.Today.Year}-002", Title = "Stranded climbers — North Face", Type = IncidentType.Rescue,
            Status = IncidentStatus.Closed, StartTime = rescueStart, CloseTime = rescueStart.AddHours(9),
            LocationName = "North Face, Smith Rock", Latitude = 44.3663, Longitude = -121.1416,
            RequestingAgency = "State Parks",
            SubjectInfo = "Two climbers, cliffed out mid-route.",
            Narrative = "Technical rope team performed high-angle lower; both subjects raised to rim.",
            Outcome = "Both subjects recovered safely.",
            Weather = "Overcast, 48°F, light rain"
        };
        rescue.Responders.Add(Responder(0, "Rope Team Leader", rescueStart, 9, 55));
        rescue.Responders.Add(Responder(3, "Rigger", rescueStart, 9, 55));
        rescue.Responders.Add(Responder(4, "Medic", rescueStart.AddMinutes(45), 8, 51));
        yield return rescue;

        var standbyStart = DateTime.Today.AddHours(-3);
        var standby = new Incident
        {
            Number = $"{DateTime.Today.Year}-003", Title = "Swiftwater standby — spring runoff", Type = IncidentType.Standby,
            Status = IncidentStatus.Active, StartTime = standbyStart,
            LocationName = "River Access Park",
            RequestingAgency = "County Emergency Management",
            Narrative = "Team on standby for elevated river levels during storm event.",
            Weather = "Rain, 46°F"
        };
        // These responders have no check-out time, matching the still-active incident that has no
        // CloseTime.
        standby.Responders.Add(new IncidentResponder
        {
            MemberId = roster[1 % roster.Count].Id, Role = "Swiftwater Tech", CheckInTime = standbyStart, Miles = 22
        });
        standby.Responders.Add(new IncidentResponder
        {
            MemberId = roster[2 % roster.Count].Id, Role = "Shore Support", CheckInTime = standbyStart, Miles = 22
        });
        yield return standby;
        yield break;
    }
}
