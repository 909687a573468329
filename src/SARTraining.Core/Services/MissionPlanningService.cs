/*
 * Manages one incident plan per incident id, backed by a plan repository and filled in from the
 * incident and member services. Every GetPlan and HasPlan call first runs a one-time seed that,
 * when the repository is empty, writes a sample plan over the first incident that has responders.
 * GetPlan never returns null: a missing plan becomes a new unsaved object, and each read refreshes
 * the incident name, incident number and resource member names from live data without saving them.
 * Plans are persisted through SavePlan, apart from the seed plan, which is written directly.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// A plan is keyed to one incident (1:1). Creates empty plans on demand, derives
/// names from the live incident, seeds a demo plan over the first mission, and
/// exposes the incident's responders as the staff-picker pool.
/// </summary>
public class MissionPlanningService : IMissionPlanningService
{
    private readonly IIncidentPlanRepository _repo;
    private readonly IIncidentService _incidents;
    private readonly IMemberService _members;
    /// <summary>
    /// Set before the repository check, so the seed is attempted at most once per instance, even
    /// when there turns out to be nothing to seed.
    /// </summary>
    private bool _seeded;

    public MissionPlanningService(IIncidentPlanRepository repo, IIncidentService incidents, IMemberService members)
    {
        _repo = repo;
        _incidents = incidents;
        _members = members;
    }

    public IncidentPlan GetPlan(Guid incidentId)
    {
        EnsureSeeded();
        var plan = _repo.GetForIncident(incidentId) ?? new IncidentPlan { IncidentId = incidentId };
        Resolve(plan);
        return plan;
    }

    public bool HasPlan(Guid incidentId)
    {
        EnsureSeeded();
        var p = _repo.GetForIncident(incidentId);
        // A stored plan with no periods counts as no plan.
        return p is { Periods.Count: > 0 };
    }

    public void SavePlan(IncidentPlan plan) => _repo.Upsert(plan);

    public void DeletePlan(Guid incidentId) => _repo.Delete(incidentId);

    public OperationalPeriod AddPeriod(IncidentPlan plan)
    {
        // Period numbers continue from the highest existing number, not from the count, so periods
        // 1 and 3 lead to a new period 4.
        int next = plan.Periods.Count == 0 ? 1 : plan.Periods.Max(p => p.Number) + 1;
        // A new period starts where the latest-ending period ends. For the first period it starts
        // at the incident start, or at the current time when the incident is not found. Each new
        // period spans 12 hours.
        var baseTime = plan.Periods.Count > 0
            ? plan.Periods.OrderByDescending(p => p.End).First().End
            : _incidents.GetIncident(plan.IncidentId)?.StartTime ?? DateTime.Now;
        var period = new OperationalPeriod
        {
            Number = next,
            Start = baseTime,
            End = baseTime.AddHours(12),
        };
        plan.Periods.Add(period);
        return period;
    }

    /// <summary>
    /// Builds fresh resource objects from the incident's responders, sorted by name. An unknown
    /// incident gives an empty list.
    /// </summary>
    public IReadOnlyList<AssignedResource> AvailableResources(Guid incidentId)
    {
        var incident = _incidents.GetIncident(incidentId);
        if (incident is null) return Array.Empty<AssignedResource>();
        return incident.Responders
            .OrderBy(r => r.MemberName)
            .Select(r => new AssignedResource { MemberId = r.MemberId, MemberName = r.MemberName ?? string.Empty, Role = r.Role })
            .ToList();
    }

    private void Resolve(IncidentPlan plan)
    {
        var incident = _incidents.GetIncident(plan.IncidentId);
        if (incident is not null)
        {
            plan.IncidentName = string.IsNullOrWhiteSpace(incident.Title) ? incident.Number : incident.Title;
            plan.IncidentNumber = incident.Number;
        }
        // ToDictionary throws if GetMembers yields a repeated id. A resource whose member id is
        // not among the GetMembers results keeps the name it already had.
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        foreach (var op in plan.Periods)
            foreach (var a in op.Assignments)
                foreach (var r in a.Resources)
                    r.MemberName = names.TryGetValue(r.MemberId, out var n) ? n : r.MemberName;
    }

    /// <summary>First run only: if the database has no plan, create one for the first
    /// mission that already has responders, so the section isn't built from scratch.</summary>
    private void EnsureSeeded()
    {
        if (_seeded) return;
        _seeded = true;
        if (_repo.Count() > 0) return;

        var inc = _incidents.GetIncidents().FirstOrDefault(i => i.Responders.Count > 0);
        if (inc is null) return;

        var responders = inc.Responders.ToList();
        // Res wraps the index with a modulo, so indexes past the end reuse responders from the
        // start. With one responder, every call returns that responder.
        AssignedResource Res(int i) => new()
        {
            MemberId = responders[i % responders.Count].MemberId,
            Role = responders[i % responders.Count].Role,
            MemberName = responders[i % responders.Count].MemberName ?? string.Empty,
        };

        var period = new OperationalPeriod
        {
            Number = 1,
            Start = inc.StartTime,
            End = inc.StartTime.AddHours(12),
            SafetyMessage = "Watch footing on wet rock. Maintain radio checks every 30 min. Turn back before dark.",
            CommsSummary = "Command: SAR CMD · Field teams: SAR TAC1",
            Objectives = new List<PlanObjective>
            {
                new() { Text = "Locate and make contact with the subject." },
                new() { Text = "Provide medical assessment and evacuation as needed." },
                new() { Text = "Ensure 100% responder accountability at check-in/out." },
            },
            Assignments = new List<PlanAssignment>
            {
                new()
                {
                    // Team Alpha takes responders 0 and 1 when there are at least two. Team Bravo
                    // gets responder 2 as supervisor and as its only resource only when there are
                    // three or more; otherwise it has an empty supervisor and no resources.
                    Name = "Team Alpha",
                    Supervisor = responders[0].MemberName ?? "",
                    Area = "Segment 1 — main trail to summit",
                    Assignment = "Hasty search of the primary trail corridor; interview trailhead witnesses.",
                    Status = AssignmentStatus.InProgress,
                    Resources = responders.Count >= 2 ? new() { Res(0), Res(1) } : new() { Res(0) },
                },
                new()
                {
                    Name = "Team Bravo",
                    Supervisor = responders.Count > 2 ? responders[2].MemberName ?? "" : "",
                    Area = "Segment 2 — drainage below the ridge",
                    Assignment = "Grid search of the drainage; flag any clues and mark GPS.",
                    Status = AssignmentStatus.Assigned,
                    Resources = responders.Count >= 3 ? new() { Res(2) } : new(),
                },
            },
        };

        // The seed plan is saved at once, so GetPlan returns it for that incident from then on.
        _repo.Upsert(new IncidentPlan { IncidentId = inc.Id, Periods = { period } });
    }
}
