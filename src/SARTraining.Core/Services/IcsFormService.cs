using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <inheritdoc/>
/// <remarks>
/// Composes, it doesn't duplicate: roster/synopsis/event rows come from
/// <see cref="IIncidentService"/>, comms plan from <see cref="ICommunicationsService"/>,
/// the operational period from <see cref="IMissionPlanningService"/>, air
/// resources from <see cref="IDroneService"/>, identity from
/// <see cref="IOrganizationService"/>. Nothing here is stored twice.
/// </remarks>
public class IcsFormService : IIcsFormService
{
    private readonly IIncidentService _incidents;
    private readonly IOrganizationService _org;
    private readonly ICommunicationsService _comms;
    private readonly IMissionPlanningService _planning;
    private readonly IDroneService _drones;

    public IcsFormService(IIncidentService incidents, IOrganizationService org,
        ICommunicationsService comms, IMissionPlanningService planning, IDroneService drones)
    {
        _incidents = incidents;
        _org = org;
        _comms = comms;
        _planning = planning;
        _drones = drones;
    }
    public IReadOnlyList<IcsFormKind> AvailableForms(Guid incidentId)
    {
        // ICS-205 mirrors the Radio Plan — offered only once channels exist.
        var list = new List<IcsFormKind>
        {
            IcsFormKind.Ics201, IcsFormKind.Ics211,
            IcsFormKind.Ics214,
        };
        // Index 1 places ICS-205 directly after ICS-201, giving 201, 205, 211, 214.
        if (_comms.GetChannels().Count > 0) list.Insert(1, IcsFormKind.Ics205);
        return list;
    }

    // -- header ----------------------------------------------------------

    private IcsHeader HeaderFor(Incident inc, string? operationalPeriodOverride = null)
    {
        // IncidentName shows the title when one is set, otherwise the number, while IncidentNumber
        // is always the number. Without an override, the period runs from start to close, or to
        // "Ongoing" while CloseTime is null.
        var org = _org.Get();
        return new IcsHeader(
            IncidentName: string.IsNullOrWhiteSpace(inc.Title) ? inc.Number : inc.Title,
            IncidentNumber: inc.Number,
            OperationalPeriod: operationalPeriodOverride
                ?? $"{inc.StartTime:MM/dd/yyyy HHmm} – {inc.CloseTime?.ToString("MM/dd/yyyy HHmm") ?? "Ongoing"}",
            PreparedBy: CommanderName(inc),
            PreparedAt: DateTime.Now,
            OrgName: org.DisplayName,
            OrgLegalName: org.LegalName,
            Ahj: org.AuthorityHavingJurisdiction);
    }

    /// <summary>
    /// Takes the first responder whose role contains "command" or is exactly "IC", ignoring case.
    /// Without one, the first responder in roster order stands in, and an empty roster gives an
    /// empty string. Every header and the ICS-203 commander box use this.
    /// </summary>
    private static string CommanderName(Incident inc)
        => inc.Responders.FirstOrDefault(r =>
                r.Role.Contains("command", StringComparison.OrdinalIgnoreCase)
                || r.Role.Equals("IC", StringComparison.OrdinalIgnoreCase))?.MemberName
           ?? inc.Responders.FirstOrDefault()?.MemberName ?? string.Empty;

    /// <summary>
    /// Every Build method calls this first, so an unknown id throws before any other service is
    /// queried.
    /// </summary>
    private Incident Require(Guid id)
        => _incidents.GetIncident(id)
           ?? throw new InvalidOperationException($"Incident {id} not found.");

    // -- forms -----------------------------------------------------------

    public Ics211Form Build211(Guid incidentId)
    {
        var inc = Require(incidentId);
        var team = _org.Get().DisplayName;
        // Responders with no check-in time sort last via DateTime.MaxValue, with ties broken by
        // name. Line numbers are assigned after sorting and start at 1. Miles carries mileage as
        // "0.#", so 12.34 prints as "12.3" and 12 as "12".
        var rows = inc.Responders
            .OrderBy(r => r.CheckInTime ?? DateTime.MaxValue)
            .ThenBy(r => r.MemberName)
            .Select((r, i) => new Ics211Row(
                Line: i + 1,
                Name: r.MemberName ?? string.Empty,
                Position: r.Role,
                HomeAgency: team,
                CheckInTime: r.CheckInTime?.ToString("MM/dd HHmm") ?? string.Empty,
                Miles: r.Miles?.ToString("0.#") ?? string.Empty))
            .ToList();

        return new Ics211Form(HeaderFor(inc), inc.LocationName, rows);
    }

    public Ics201Form Build201(Guid incidentId)
    {
        var inc = Require(incidentId);
        // Each synopsis part is added only when non-blank, and the parts are joined one per line.
        var synopsis = new List<string>();
        if (!string.IsNullOrWhiteSpace(inc.SubjectInfo)) synopsis.Add($"Subject: {inc.SubjectInfo}");
        if (!string.IsNullOrWhiteSpace(inc.Narrative)) synopsis.Add(inc.Narrative!);
        if (!string.IsNullOrWhiteSpace(inc.Weather)) synopsis.Add($"Weather: {inc.Weather}");

        var locParts = new List<string>();
        if (!string.IsNullOrWhiteSpace(inc.LocationName)) locParts.Add(inc.LocationName!);
        // Coordinates print only when both are present, rounded to four decimals.
        if (inc.Latitude is { } lat && inc.Longitude is { } lon)
            locParts.Add($"{lat:0.0000}, {lon:0.0000}");

        // Blank roles are pooled under "Responder". OrderByDescending is stable, so roles with
        // equal headcounts keep the order of their first appearance in the roster.
        var resources = inc.Responders
            .GroupBy(r => string.IsNullOrWhiteSpace(r.Role) ? "Responder" : r.Role)
            .OrderByDescending(g => g.Count())
            .Select(g => new Ics201ResourceRow(g.Key, g.Count(), string.Empty))
            .ToList();

        // Objectives fall back in turn to the recorded outcome, then "Response in progress." while
        // open, then the status name.
        var objectives = !string.IsNullOrWhiteSpace(inc.Outcome)
            ? inc.Outcome!
            : inc.IsOpen ? "Response in progress." : inc.Status.ToString();

        // TotalPersonnel counts every responder, so it equals the sum of the resource row counts.
        return new Ics201Form(
            Header: HeaderFor(inc),
            MapNote: locParts.Count > 0 ? string.Join("  ·  ", locParts) : string.Empty,
            SituationSummary: string.Join("\n", synopsis),
            CurrentObjectives: objectives,
            CurrentActions: string.Empty,
            IncidentCommander: CommanderName(inc),
            Resources: resources,
            TotalPersonnel: inc.Responders.Count);
    }

    public Ics214Form Build214(Guid incidentId)
    {
        var inc = Require(incidentId);

        // The log is seeded with the opening entry before any check-ins. OrderBy is stable, so
        // entries with equal timestamps keep this insertion order: open, then each responder's
        // check-in before their check-out, then close.
        var log = new List<(DateTime At, string Event)>
        {
            (inc.StartTime, $"Incident opened — {inc.Type}{(string.IsNullOrWhiteSpace(inc.LocationName) ? "" : " at " + inc.LocationName)}"),
        };
        foreach (var r in inc.Responders)
        {
            var who = string.IsNullOrWhiteSpace(r.MemberName) ? "Responder" : r.MemberName!;
            if (r.CheckInTime is { } ci) log.Add((ci, $"{who} checked in" + (string.IsNullOrWhiteSpace(r.Role) ? "" : $" ({r.Role})")));
            if (r.CheckOutTime is { } co) log.Add((co, $"{who} checked out"));
        }
        if (inc.CloseTime is { } close)
            log.Add((close, "Incident closed" + (string.IsNullOrWhiteSpace(inc.Outcome) ? "" : $" — {inc.Outcome}")));

        var events = log.OrderBy(e => e.At)
            .Select(e => new Ics214Row(e.At.ToString("MM/dd HHmm"), e.Event))
            .ToList();

        var personnel = inc.Responders.OrderBy(r => r.MemberName)
            .Select(r => string.IsNullOrWhiteSpace(r.Role) ? (r.MemberName ?? string.Empty) : $"{r.MemberName} — {r.Role}")
            .ToList();

        return new Ics214Form(
            Header: HeaderFor(inc),
            UnitName: _org.Get().DisplayName,
            ResourcesAssigned: personnel,
            Log: events);
    }
    // -- ICS-205: Incident Radio Communications Plan ------------------------

    /// <summary>
    /// Built straight from the existing radio plan — no duplicate storage and
    /// nothing for the user to re-key.
    /// </summary>
    public Ics205Form Build205(Guid incidentId)
    {
        var inc = Require(incidentId);
        // Rows follow channel number. The assignment column is the short purpose line from the
        // notes, or the zone when the notes are blank.
        var rows = _comms.GetChannels()
            .OrderBy(c => c.Number)
            .Select(c => new Ics205Row(
                ChannelNumber: c.Number.ToString(),
                Zone: c.Zone,
                ChannelName: c.Name,
                Function: Purpose(c.Notes, c.Zone),
                RxFreqTone: Combine(c.RxFrequency, c.RxTone),
                TxFreqTone: Combine(c.TxFrequency, c.TxTone),
                Mode: c.Mode.ToString(),
                Remarks: c.Notes))
            .ToList();

        return new Ics205Form(HeaderFor(inc), rows);
    }

    // -- ICS-202: Incident Objectives --------------------------------------

    /// <summary>
    /// The ICS-202 is the published content of the operational period — priority
    /// objectives plus safety and comms messages. Here it assembles the planner's
    /// current <c>OperationalPeriod</c> (a missing one just yields an empty body).
    /// </summary>
    public Ics202Form Build202(Guid incidentId)
    {
        var inc = Require(incidentId);
        // A missing current period leaves opPeriod null, so HeaderFor falls back to the incident's
        // own start-to-close span instead of the period's.
        var period = _planning.GetPlan(incidentId).CurrentPeriod;

        var opPeriod = period is null
            ? null
            : $"{period.Start:MM/dd/yyyy HHmm} – {period.End:MM/dd/yyyy HHmm}";

        var header = HeaderFor(inc, operationalPeriodOverride: opPeriod);

        var label = period?.Label ?? "—";
        // Objectives with blank text are dropped, so the printed list can be shorter than the
        // period's own.
        var objectives = period is null
            ? new List<string>()
            : period.Objectives.Select(o => o.Text)
                    .Where(t => !string.IsNullOrWhiteSpace(t))
                    .ToList();

        return new Ics202Form(
            Header: header,
            OperationalPeriodLabel: label,
            Objectives: objectives,
            SafetyMessage: period?.SafetyMessage ?? string.Empty,
            CommsSummary: period?.CommsSummary ?? string.Empty,
            HasPlan: period is not null);
    }

    // == ICS-204: Assignment List ================================================

    /// <summary>
    /// The ICS-204 reflects the current operational period's assignments
    /// (the planner's live <c>PlanAssignment</c> list). When no period exists,
    /// the form still renders with blank sections so the user can hand-fill it
    /// and print.
    /// </summary>
    public Ics204Form Build204(Guid incidentId)
    {
        var inc = Require(incidentId);
        var period = _planning.GetPlan(incidentId).CurrentPeriod;

        var opPeriod = period is null
            ? null
            : $"{period.Start:MM/dd/yyyy HHmm} – {period.End:MM/dd/yyyy HHmm}";

        var header = HeaderFor(inc, operationalPeriodOverride: opPeriod);

        // Assignments keep the period's order. Status goes through Spaced, which puts a space
        // before every capital after the first.
        var rows = period is null
            ? new List<Ics204Assignment>()
            : period.Assignments.Select(a => new Ics204Assignment(
                    Name: a.DisplayName,
                    Supervisor: a.Supervisor,
                    Area: a.Area,
                    Status: Spaced(a.Status.ToString()),
                    WorkAssignment: a.Assignment,
                    Resources: a.Resources.Select(r => new Ics204Resource(r.MemberName, r.Role)).ToList()))
                .ToList();

        return new Ics204Form(
            Header: header,
            OperationalPeriodLabel: period?.Label ?? "—",
            Assignments: rows,
            SafetyMessage: period?.SafetyMessage ?? string.Empty,
            CommsSummary: period?.CommsSummary ?? string.Empty,
            HasPlan: period is not null);
    }
    // == ICS-203: Organization Assignment List ====================================

    /// <summary>
    /// The ICS-203 is the published organization chart for one operational
    /// period (Incident Commander + General Staff, expanding into Divisions /
    /// Groups under Operations). Like the ICS-204, it reflects the planner's
    /// current <c>OperationalPeriod</c>: a named person per Command and General
    /// Staff position comes from responders whose role matches that position,
    /// and each assignment under Operations is listed by its display name with
    /// its supervisor. When no period exists, the form still renders blank
    /// sections for hand-fill.
    /// </summary>
    public Ics203Form Build203(Guid incidentId)
    {
        var inc = Require(incidentId);
        var period = _planning.GetPlan(incidentId).CurrentPeriod;

        // FirstByRole takes, in roster order, the first responder whose role contains any keyword,
        // ignoring case. Each position is filled on its own, so one responder can appear in
        // several boxes.
        var roster = inc.Responders;

        // Incident Command — the IC is fixed; Deputy/Safety/Info/Liaison are
        // filled from responders whose role text matches that position.
        var command = new List<Ics203Assignment>
        {
            new("Incident Commander", CommanderName(inc)),
            new("Deputy IC", FirstByRole(roster, "deputy")),
            new("Safety Officer", FirstByRole(roster, "safety")),
            new("Public Information Officer", FirstByRole(roster, "information", "pio")),
            new("Liaison Officer", FirstByRole(roster, "liaison")),
        };

        // General Staff — the four section chief positions under the IC.
        var general = new List<Ics203Assignment>
        {
            new("Operations Section Chief", FirstByRole(roster, "operations")),
            new("Planning Section Chief", FirstByRole(roster, "planning", "plans")),
            new("Logistics Section Chief", FirstByRole(roster, "logistics")),
            new("Finance/Admin Section Chief", FirstByRole(roster, "finance", "admin")),
        };

        // Operations — each assignment of the period gets its own line.
        var groups = period is null
            ? new List<Ics203Assignment>()
            : period.Assignments
                    .Select(a => new Ics203Assignment(a.DisplayName, a.Supervisor))
                    .ToList();

        // Command and General Staff always render, even with blank names, so the chart keeps boxes
        // to hand-fill. Operations is added only when the period has assignments.
        var sections = new List<Ics203Section>
        {
            new("Incident Command", command),
            new("General Staff", general),
        };
        if (groups.Count > 0) sections.Add(new("Operations Section — Divisions / Groups", groups));

        // hasAny is false only when no command or staff name resolved and the period has no
        // assignments.
        var hasAny = command.Concat(general).Any(a => !string.IsNullOrWhiteSpace(a.Name)) || groups.Count > 0;

        var opPeriod = period is null
            ? null
            : $"{period.Start:MM/dd/yyyy HHmm} – {period.End:MM/dd/yyyy HHmm}";

        return new Ics203Form(HeaderFor(inc, operationalPeriodOverride: opPeriod), sections, hasAny);
    }
    // == ICS-220: Air Operations Summary =========================================

    /// <summary>
    /// The ICS-220 is the air-side summary of an operational period: every
    /// aircraft available to the incident (<c>IDroneService.GetDrones</c>),
    /// paired with the air/inter-op channels already set up for the Radio Plan.
    /// When there are no aircraft, the rows are empty, HasAircraft is false, and
    /// the rest of the form renders blank for hand-fill.
    /// </summary>
    public Ics220Form Build220(Guid incidentId)
    {
        var inc = Require(incidentId);
        var period = _planning.GetPlan(incidentId).CurrentPeriod;

        var opPeriod = period is null
            ? null
            : $"{period.Start:MM/dd/yyyy HHmm} – {period.End:MM/dd/yyyy HHmm}";

        var header = HeaderFor(inc, operationalPeriodOverride: opPeriod);

        // Aircraft sort by name. Trim removes only outer spaces, such as the trailing one left by
        // an empty Model.
        var aircraft = _drones.GetDrones()
            .OrderBy(d => d.Name)
            .Select(d => new Ics220Aircraft(
                CallSign: d.Name,
                Type: $"{d.Type} · {d.Make} {d.Model}".Trim(),
                Function: d.HasThermal ? "Search (thermal)" : "Search / observation",
                Pilot: d.PilotName ?? string.Empty,
                Status: Spaced(d.Status.ToString()),
                Sensors: d.SensorSummary))
            .ToList();

        // Air channels are matched by case-insensitive substring: "air" in the zone, name or
        // notes, or "interop" in the zone. Only the receive frequency and tone are shown.
        var channels = _comms.GetChannels()
            .Where(c => c.Zone.Contains("air", StringComparison.OrdinalIgnoreCase)
                     || c.Zone.Contains("interop", StringComparison.OrdinalIgnoreCase)
                     || c.Name.Contains("air", StringComparison.OrdinalIgnoreCase)
                     || c.Notes.Contains("air", StringComparison.OrdinalIgnoreCase))
            .OrderBy(c => c.Number)
            .Select(c => new Ics220Channel(c.Name, c.Zone, Combine(c.RxFrequency, c.RxTone), c.Notes))
            .ToList();

        return new Ics220Form(header, period?.Label ?? "—", aircraft, channels,
            HasData: aircraft.Count > 0);
    }

    /// <summary>"InUse" → "In Use" — prettier on paper without a per-status table.</summary>
    private static string Spaced(string pascal)
        => string.Concat(pascal.Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString()));

    /// <summary>
    /// A blank tone leaves the frequency alone. Otherwise the result is "freq / tone", e.g.
    /// "146.520 / 100.0".
    /// </summary>
    private static string Combine(string freq, string? tone)
        => string.IsNullOrWhiteSpace(tone) ? freq : $"{freq} / {tone}";

    // == helpers ==================================================================

    /// <summary>A short purpose line out of a channel's free-form notes.</summary>
    private static string Purpose(string notes, string zone)
    {
        if (string.IsNullOrWhiteSpace(notes)) return zone;
        // A notes line is cut at the first period, em dash or hyphen, so "Command net - base only"
        // yields "Command net". The stop must be past index 0, so notes that begin with one of
        // these marks are kept whole and only trimmed.
        var stop = notes.IndexOfAny(new[] { '.', '—', '-' });
        return (stop > 0 ? notes[..stop] : notes).Trim();
    }

    /// <summary>The first responder whose recorded role mentions any of the given keywords.</summary>
    private static string FirstByRole(IEnumerable<IncidentResponder> roster, params string[] keywords)
        => roster.FirstOrDefault(r => keywords.Any(k => r.Role.Contains(k, StringComparison.OrdinalIgnoreCase)))
               ?.MemberName ?? string.Empty;
}
