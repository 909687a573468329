/*
 * Turns a ReportRequest into a BuiltReport by asking each domain service for its current data and
 * shaping it into KPIs, tables and, for most sections, a chart. Build trims the range to whole
 * dates and sends each requested section kind to a private builder. Period sections filter their
 * records by inclusive date and share Buckets for their chart points. Inventory and Animals ignore
 * the range and show the roster as it is now. Report templates live in the repository: the
 * constructor seeds presets into an empty store, SaveTemplate replaces or appends by Id, and
 * DeleteTemplate never removes a preset.
 */
using System.Linq;
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Builds committee-ready reports from live data. Every quantity is derived from those services'
/// domain types — the builder never shadows a calculation — so a number here is the same number the
/// module it came from shows. Grouping always means calendar buckets; counts are "at the end of" or
/// "in" a period, and ranges are inclusive.
/// </summary>
public class ReportBuilderService : IReportBuilderService
{
    /// <summary>A chart never gets wider than this; longer ranges show the most recent buckets.</summary>
    private const int MaxBuckets = 24;

    /// <summary>
    /// Every service field is set once in the constructor and only read afterwards, so the builder
    /// keeps no per-report state and each Build call reads fresh data.
    /// </summary>
    private readonly IOrganizationService _org;
    private readonly IMemberService _members;
    private readonly IVolunteerHoursService _hours;
    private readonly ITrainingService _training;
    private readonly IIncidentService _incidents;
    private readonly IGearService _gear;
    private readonly IVehicleService _vehicles;
    private readonly ICommunicationsService _comms;
    private readonly IAnimalService _animals;
    private readonly IMeetingService _meetings;
    private readonly IFinanceService _finance;
    private readonly IReportTemplateRepository _templates;

    /// <summary>The sections a builder can request, in display/catalog order.</summary>
    public IReadOnlyList<(ReportSectionKind Kind, string DisplayName)> Catalog { get; } =
    [
        (ReportSectionKind.Membership, "Membership"),
        (ReportSectionKind.VolunteerHours, "Volunteer hours"),
        (ReportSectionKind.Training, "Training"),
        (ReportSectionKind.Missions, "Missions / Runs"),
        (ReportSectionKind.Inventory, "Inventory / Assets"),
        (ReportSectionKind.Animals, "K9 / Equine"),
        (ReportSectionKind.Meetings, "Meetings"),
        (ReportSectionKind.Finances, "Finances"),
    ];

    /// <summary>
    /// The constructor already reads and may write the template repository, so that repository must
    /// be usable when the service is constructed, not only when Build is called.
    /// </summary>
    public ReportBuilderService(
        IOrganizationService org,
        IMemberService members,
        IVolunteerHoursService hours,
        ITrainingService training,
        IIncidentService incidents,
        IGearService gear,
        IVehicleService vehicles,
        ICommunicationsService comms,
        IAnimalService animals,
        IMeetingService meetings,
        IFinanceService finance,
        IReportTemplateRepository templates)
    {
        _org = org; _members = members; _hours = hours; _training = training; _incidents = incidents;
        _gear = gear; _vehicles = vehicles; _comms = comms; _animals = animals; _meetings = meetings;
        _finance = finance; _templates = templates;

        // Ship committee-shaped presets on first run; the committee can edit them.
        if (_templates.Load().Count == 0)
            _templates.SaveAll(Presets());
    }

    /// <summary>
    /// Sections come out in the order the request lists them. A kind listed twice is built twice
    /// and appears twice.
    /// </summary>
    public BuiltReport Build(ReportRequest request)
    {
        // Dropping the time lets every filter below compare record dates with inclusive bounds.
        // For example, To = Mar 31 17:00 becomes Mar 31 00:00, and an event on Mar 31 at 09:00
        // still matches, because its own .Date equals the bound.
        var from = request.From.Date;
        var to = request.To.Date;
        var sections = new List<ReportSection>();

        foreach (var kind in request.Sections)
        {
            // A kind with no builder maps to null, and the check below drops it, so an unknown
            // enum value leaves no empty section behind.
            var section = kind switch
            {
                ReportSectionKind.Membership     => Membership(from, to, request.Grouping),
                ReportSectionKind.VolunteerHours => VolunteerHours(from, to, request.Grouping),
                ReportSectionKind.Training       => Training(from, to, request.Grouping),
                ReportSectionKind.Missions       => Missions(from, to, request.Grouping),
                ReportSectionKind.Inventory      => Inventory(),
                ReportSectionKind.Animals        => Animals(),
                ReportSectionKind.Meetings       => Meetings(from, to, request.Grouping),
                ReportSectionKind.Finances       => Finances(from, to, request.Grouping),
                _                                => null,
            };
            if (section is not null)
                sections.Add(section);
        }

        // The organization is read at build time, so the report header shows the organization
        // record as it stands when Build runs.
        return new BuiltReport
        {
            Org = _org.Get(),
            From = from,
            To = to,
            Grouping = request.Grouping,
            Sections = sections,
        };
    }

    // ── Sections ────────────────────────────────────────────────────────────
    // Period sections bound by the requested range; roster sections reflect current data.

    private ReportSection Membership(DateTime from, DateTime to, ReportGrouping g)
    {
        // The roster is not filtered by the range, so the status and availability tables and most
        // KPIs describe current membership. Only the new-member figures depend on From and To.
        var roster = _members.GetMembers();
        var byStatus = new ReportTable { Title = "By status", Columns = { "Status", "Members" } };
        // Every enum value gets a row, including statuses no member has, so the table always has
        // one row per status, some showing 0.
        foreach (var s in Enum.GetValues<MemberStatus>())
            byStatus.Rows.Add([Spaced(s.ToString()), roster.Count(m => m.Status == s).ToString()]);

        var byAvailability = new ReportTable { Title = "By availability", Columns = { "Availability", "Members" } };
        foreach (var s in Enum.GetValues<AvailabilityStatus>())
            byAvailability.Rows.Add([Spaced(s.ToString()), roster.Count(m => m.Availability == s).ToString()]);

        // This KPI covers the whole range, while the chart below covers only up to the last
        // MaxBuckets buckets. On a long range the chart bars can therefore add up to less than
        // this figure.
        int newInPeriod = roster.Count(m => m.JoinDate.Date >= from && m.JoinDate.Date <= to);
        var points = Buckets(from, to, g)
            .Select(b => new ReportPoint(b.Label, roster.Count(m => m.JoinDate.Date >= b.From && m.JoinDate.Date <= b.To)))
            .ToList();

        // In the Available / on-call KPI, "is X or Y" binds as one pattern, so a member counts
        // only if IsDeployable holds and their availability is Available or OnCall.
        return new ReportSection
        {
            Kind = ReportSectionKind.Membership,
            Title = "Membership",
            Kpis =
            {
                new("Active members", roster.Count(m => m.Status == MemberStatus.Active).ToString()),
                new("Total roster", roster.Count.ToString()),
                new("Available / on-call", roster.Count(m => IsDeployable(m) && m.Availability is AvailabilityStatus.Available or AvailabilityStatus.OnCall).ToString()),
                new("New this period", newInPeriod.ToString()),
                new("Quals expiring", roster.Sum(m => m.ExpiringQualCount).ToString()),
            },
            Tables = { byStatus, byAvailability },
            Chart = new ReportChart { Title = "New members", Points = points, ValueLabel = "Members", Format = "0" },
        };
    }

    private ReportSection VolunteerHours(DateTime from, DateTime to, ReportGrouping g)
    {
        // The whole-range totals come from the hours service itself, so these figures match what
        // that module shows for the same dates.
        var report = _hours.BuildReport(from, to);
        var byMember = new ReportTable { Title = "Hours by member", Columns = { "Member", "Training", "Incident", "Other", "Total" } };
        foreach (var row in report.Rows)
            byMember.Rows.Add([row.MemberName, N(row.TrainingHours), N(row.IncidentHours), N(row.OtherHours), N(row.TotalHours)]);

        // The service is called again for each bucket, so a monthly chart over a year makes twelve
        // more BuildReport calls on top of the one above.
        var points = Buckets(from, to, g)
            .Select(b => new ReportPoint(b.Label, _hours.BuildReport(b.From, b.To).TotalHours))
            .ToList();

        return new ReportSection
        {
            Kind = ReportSectionKind.VolunteerHours,
            Title = "Volunteer hours",
            Kpis =
            {
                new("Total hours", N(report.TotalHours)),
                new("Training", N(report.TrainingHours)),
                new("Incident", N(report.IncidentHours)),
                new("Other", N(report.OtherHours)),
                new("Members credited", report.MembersCredited.ToString()),
            },
            Tables = { byMember },
            Chart = new ReportChart { Title = "Volunteer hours", Points = points, ValueLabel = "Hours", Format = "0.#" },
        };
    }

    private ReportSection Training(DateTime from, DateTime to, ReportGrouping g)
    {
        // Sessions in range, but attendance totals only count records inside it too.
        var sessions = _training.GetSessions().Where(s => s.Date.Date >= from && s.Date.Date <= to).ToList();
        // A member who attends two sessions adds both sessions' hours. Only the count on the next
        // line but one removes duplicates, by MemberId.
        double personHours = sessions.SelectMany(s => s.Attendees).Sum(a => a.Hours);
        double animalHours = sessions.SelectMany(s => s.AnimalAttendees).Sum(a => a.Hours);
        int membersTrained = sessions.SelectMany(s => s.Attendees).Select(a => a.MemberId).Distinct().Count();

        var byCategory = new ReportTable { Title = "By category", Columns = { "Category", "Sessions", "Person-hours" } };
        // A null or blank category is grouped as Uncategorized. Rows are sorted by person-hours,
        // highest first, and because LINQ ordering is stable, tied categories keep the order in
        // which they first appear.
        foreach (var grp in sessions.GroupBy(s => string.IsNullOrWhiteSpace(s.Category) ? "Uncategorized" : s.Category!)
                     .OrderByDescending(grp => grp.Sum(s => s.Attendees.Sum(a => a.Hours))))
        {
            byCategory.Rows.Add([grp.Key, grp.Count().ToString(), N(grp.Sum(s => s.Attendees.Sum(a => a.Hours)))]);
        }

        // Buckets reuse the sessions already filtered to the range, so a bucket never counts a
        // session outside From..To.
        var points = Buckets(from, to, g)
            .Select(b => new ReportPoint(b.Label,
                sessions.Where(s => s.Date.Date >= b.From && s.Date.Date <= b.To)
                        .SelectMany(s => s.Attendees).Sum(a => a.Hours)))
            .ToList();

        return new ReportSection
        {
            Kind = ReportSectionKind.Training,
            Title = "Training",
            Kpis =
            {
                new("Sessions", sessions.Count.ToString()),
                new("Person-hours", N(personHours)),
                new("Animal-hours", N(animalHours)),
                new("Members trained", membersTrained.ToString()),
            },
            Tables = { byCategory },
            Chart = new ReportChart { Title = "Training person-hours", Points = points, ValueLabel = "Hours", Format = "0.#" },
        };
    }

    private ReportSection Missions(DateTime from, DateTime to, ReportGrouping g)
    {
        // Cancelled runs are excluded — they never happened.
        var runs = _incidents.GetIncidents()
            .Where(i => i.Status != IncidentStatus.Cancelled && i.StartTime.Date >= from && i.StartTime.Date <= to)
            .ToList();
        // Responder hours and miles add up every responder on every run that was not cancelled. A
        // missing mileage value counts as zero.
        double responderHours = runs.SelectMany(i => i.Responders).Sum(r => r.Hours);
        double miles = runs.SelectMany(i => i.Responders).Sum(r => r.Miles ?? 0);
        // Agency names are compared with the default string equality, which is case-sensitive, so
        // two spellings that differ only in case count as two agencies.
        int agencies = runs.Select(i => i.RequestingAgency).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().Count();

        var byType = new ReportTable { Title = "By type", Columns = { "Type", "Runs", "Responder-hours" } };
        // Types are ordered by number of runs, and each row also shows that type's summed
        // responder-hours.
        foreach (var grp in runs.GroupBy(i => i.Type).OrderByDescending(grp => grp.Count()))
            byType.Rows.Add([Spaced(grp.Key.ToString()), grp.Count().ToString(), N(grp.SelectMany(i => i.Responders).Sum(r => r.Hours))]);

        var byAgency = new ReportTable { Title = "By requesting agency", Columns = { "Agency", "Runs" } };
        // Runs with no requesting agency are left out of this table, so its run counts can add up
        // to less than the Runs KPI.
        foreach (var grp in runs.Where(i => !string.IsNullOrWhiteSpace(i.RequestingAgency))
                     .GroupBy(i => i.RequestingAgency!).OrderByDescending(grp => grp.Count()))
            byAgency.Rows.Add([grp.Key, grp.Count().ToString()]);

        // The chart counts runs by the date their start time falls on, within each clamped bucket.
        var points = Buckets(from, to, g)
            .Select(b => new ReportPoint(b.Label, runs.Count(i => i.StartTime.Date >= b.From && i.StartTime.Date <= b.To)))
            .ToList();

        return new ReportSection
        {
            Kind = ReportSectionKind.Missions,
            Title = "Missions / Runs",
            Kpis =
            {
                new("Runs", runs.Count.ToString()),
                new("Responder-hours", N(responderHours)),
                new("Total miles", N(miles)),
                new("Agencies assisted", agencies.ToString()),
            },
            Tables = { byType, byAgency },
            Chart = new ReportChart { Title = "Runs", Points = points, ValueLabel = "Runs", Format = "0" },
        };
    }

    /// <summary>
    /// Gear, vehicles and radios are read as they are now, so this section looks the same whatever
    /// range is requested.
    /// </summary>
    private ReportSection Inventory()
    {
        var gear = _gear.GetItems();
        var vehicles = _vehicles.GetVehicles();
        var radios = _comms.GetRadios();
        // Items with no purchase cost add zero, so the value covers only items that have a
        // recorded cost.
        decimal gearValue = gear.Sum(g => g.PurchaseCost ?? 0m);

        // A cost-controlled committee report wants what the org owns and what it's worth, by kind.
        var byCategory = new ReportTable { Title = "Gear by category", Columns = { "Category", "Items", "Value" } };
        foreach (var grp in gear.GroupBy(g => string.IsNullOrWhiteSpace(g.Category) ? "Uncategorized" : g.Category!)
                     .OrderByDescending(grp => grp.Sum(g => g.PurchaseCost ?? 0m)))
        {
            // The dollar sign is literal here, and N0 rounds to whole units with the current
            // culture's group separator. For example, 1234.4 shows as $1,234 where the culture
            // uses a comma. Finances uses C0 instead, which takes its symbol from the culture.
            byCategory.Rows.Add([grp.Key, grp.Count().ToString(), $"${grp.Sum(g => g.PurchaseCost ?? 0m):N0}"]);
        }

        // Every vehicle gets a row, in the order the vehicle service returns them, with no status
        // filter.
        var byVehicle = new ReportTable { Title = "Vehicles / apparatus", Columns = { "Vehicle", "Type", "Status" } };
        foreach (var v in vehicles)
            byVehicle.Rows.Add([v.DisplayTitle, Spaced(v.Type.ToString()), Spaced(v.Status.ToString())]);

        return new ReportSection
        {
            Kind = ReportSectionKind.Inventory,
            Title = "Inventory / Assets",
            Kpis =
            {
                new("Gear items", gear.Count.ToString()),
                new("Gear value", $"${gearValue:N0}"),
                new("Vehicles", vehicles.Count.ToString()),
                new("Radios", radios.Count.ToString()),
            },
            Tables = { byCategory, byVehicle },
        };
    }

    /// <summary>
    /// Animal units are read as they are now and are not limited by the report range.
    /// </summary>
    private ReportSection Animals()
    {
        var all = _animals.GetAnimals();
        var units = new ReportTable { Title = "Units", Columns = { "Name", "Type", "Status", "Handler" } };
        foreach (var a in all)
            units.Rows.Add([a.Name, Spaced(a.Type.ToString()), Spaced(a.Status.ToString()), a.HandlerName ?? "—"]);

        return new ReportSection
        {
            Kind = ReportSectionKind.Animals,
            Title = "K9 / Equine",
            Kpis =
            {
                new("Units", all.Count.ToString()),
                new("Active", all.Count(a => a.Status == AnimalStatus.Active).ToString()),
                new("Canine", all.Count(a => a.Type == AnimalType.Canine).ToString()),
                new("Equine", all.Count(a => a.Type == AnimalType.Equine).ToString()),
            },
            Tables = { units },
        };
    }

    private ReportSection Meetings(DateTime from, DateTime to, ReportGrouping g)
    {
        // Meetings keep the order the service returns them. Nothing here sorts them by date.
        var meetings = _meetings.GetMeetings().Where(m => m.Date.Date >= from && m.Date.Date <= to).ToList();
        int totalAttendance = meetings.Sum(m => m.AttendeeCount);

        var table = new ReportTable { Title = "Meetings", Columns = { "Date", "Meeting", "Type", "Present" } };
        // The date uses month names from the current culture, for example "Mar 5, 2024" in
        // English.
        foreach (var m in meetings)
            table.Rows.Add([m.Date.ToString("MMM d, yyyy"), m.DisplayTitle, Spaced(m.Type.ToString()), m.AttendeeCount.ToString()]);

        var points = Buckets(from, to, g)
            .Select(b => new ReportPoint(b.Label, meetings.Count(m => m.Date.Date >= b.From && m.Date.Date <= b.To)))
            .ToList();

        // The average is guarded for an empty range, because 0/0 in double arithmetic would give
        // NaN. Three meetings with 10 people present in total show as 3.33.
        return new ReportSection
        {
            Kind = ReportSectionKind.Meetings,
            Title = "Meetings",
            Kpis =
            {
                new("Meetings", meetings.Count.ToString()),
                new("Total attendance", totalAttendance.ToString()),
                new("Avg attendance", meetings.Count == 0 ? "0" : N((double)totalAttendance / meetings.Count)),
            },
            Tables = { table },
            Chart = new ReportChart { Title = "Meetings", Points = points, ValueLabel = "Meetings", Format = "0" },
        };
    }

    private ReportSection Finances(DateTime from, DateTime to, ReportGrouping g)
    {
        // Dues are fiscal-year based in the service; sum the years touching the range.
        decimal collected = 0, outstanding = 0;
        // Whole dues years are added, not a share of them. A range from Jul 2023 to Jun 2024
        // therefore includes all of 2023's and all of 2024's dues, including months outside the
        // range.
        for (int year = from.Year; year <= to.Year; year++)
        {
            var d = _finance.SummarizeDues(year);
            collected += d.Collected;
            outstanding += d.Outstanding;
        }

        // Donations come from the finance service already limited to the range. The tables and
        // chart below only regroup that list.
        var donations = _finance.GetDonations(from, to);
        decimal donationsTotal = donations.Sum(d => d.Amount);

        var byDonorType = new ReportTable { Title = "Donations by donor type", Columns = { "Donor type", "Gifts", "Amount" } };
        foreach (var grp in donations.GroupBy(d => d.DonorType).OrderByDescending(grp => grp.Sum(d => d.Amount)))
            byDonorType.Rows.Add([Spaced(grp.Key.ToString()), grp.Count().ToString(), $"{grp.Sum(d => d.Amount):C0}"]);

        var byKind = new ReportTable { Title = "Donations by type", Columns = { "Type", "Gifts", "Amount" } };
        foreach (var grp in donations.GroupBy(d => d.Kind).OrderByDescending(grp => grp.Sum(d => d.Amount)))
            byKind.Rows.Add([Spaced(grp.Key.ToString()), grp.Count().ToString(), $"{grp.Sum(d => d.Amount):C0}"]);

        // Point values are doubles, so each bucket's decimal sum is converted to double for the
        // chart.
        var points = Buckets(from, to, g)
            .Select(b => new ReportPoint(b.Label, (double)donations.Where(d => d.Date.Date >= b.From && d.Date.Date <= b.To).Sum(d => d.Amount)))
            .ToList();

        return new ReportSection
        {
            Kind = ReportSectionKind.Finances,
            Title = "Finances",
            Kpis =
            {
                new("Donations received", $"{donationsTotal:C0}"),
                new("Gifts", donations.Count.ToString()),
                new("Dues collected", $"{collected:C0}"),
                new("Dues outstanding", $"{outstanding:C0}"),
            },
            Tables = { byDonorType, byKind },
            Chart = new ReportChart { Title = "Donations", Points = points, ValueLabel = "$", Format = "0" },
        };
    }

    // ── Templates ───────────────────────────────────────────────────────────

    public IReadOnlyList<ReportTemplate> GetTemplates() => _templates.Load();

    /// <summary>
    /// Works on a copy of the stored list and writes the whole list back, so each save rewrites
    /// every template.
    /// </summary>
    public void SaveTemplate(ReportTemplate template)
    {
        var all = _templates.Load().ToList();
        int i = all.FindIndex(t => t.Id == template.Id);
        // An existing Id is replaced in place, keeping its position in the list. A new Id is added
        // at the end.
        if (i >= 0) all[i] = template; else all.Add(template);
        _templates.SaveAll(all);
    }

    /// <summary>
    /// A template stays if its Id differs or it is a preset, so presets can never be deleted here.
    /// Deleting an unknown Id still rewrites the unchanged list.
    /// </summary>
    public void DeleteTemplate(Guid id) => _templates.SaveAll(_templates.Load().Where(t => t.Id != id || t.IsPreset).ToList());

    /// <summary>The committee-shaped starting points, offered once on a fresh install.</summary>
    private static List<ReportTemplate> Presets() =>
    [
        new ReportTemplate
        {
            // This preset asks for every section kind, in the order Enum.GetValues returns them,
            // which is by underlying value.
            Name = "Annual Grant Report",
            Grouping = ReportGrouping.Quarter,
            IsPreset = true,
            Sections = Enum.GetValues<ReportSectionKind>().ToList(),
        },
        new ReportTemplate
        {
            Name = "Quarterly Board Update",
            Grouping = ReportGrouping.Month,
            IsPreset = true,
            Sections = [ReportSectionKind.Membership, ReportSectionKind.VolunteerHours, ReportSectionKind.Training,
                        ReportSectionKind.Missions, ReportSectionKind.Meetings, ReportSectionKind.Finances],
        },
        new ReportTemplate
        {
            Name = "Recruiting One-Pager",
            Grouping = ReportGrouping.Year,
            IsPreset = true,
            Sections = [ReportSectionKind.Membership, ReportSectionKind.Training, ReportSectionKind.Missions],
        },
    ];

    // ── Helpers ─────────────────────────────────────────────────────────────

    private static string N(double v) => v.ToString("0.##");

    /// <summary>
    /// Both overloads print at most two decimals with no group separator. For example, 10 prints as
    /// "10", 2.5 as "2.5" and 3.456 as "3.46".
    /// </summary>
    private static string N(decimal v) => v.ToString("0.##");

    /// <summary>"NeedsAttention" → "Needs Attention", matching the UI's enum display.</summary>
    private static string Spaced(string s) => string.Concat(s.Select((c, i) => i > 0 && char.IsUpper(c) && !char.IsUpper(s[i - 1]) ? $" {c}" : c.ToString()));

    /// <summary>
    /// Calendar buckets spanning from..to by <paramref name="g"/>, labelled for a chart axis. Clamped
    /// to [from, to] at both ends and to the last <see cref="MaxBuckets"/>.
    /// </summary>
    private List<(string Label, DateTime From, DateTime To)> Buckets(DateTime from, DateTime to, ReportGrouping g)
    {
        var buckets = new List<(string Label, DateTime From, DateTime To)>();
        // A reversed range gives no buckets, so every chart in the report is empty rather than
        // failing.
        if (to < from) return buckets;

        switch (g)
        {
            // From Jul 15 2023 to Mar 1 2024, this gives "2023" covering Jul 15 to Dec 31 and
            // "2024" covering Jan 1 to Mar 1.
            case ReportGrouping.Year:
                for (int year = from.Year; year <= to.Year; year++)
                    buckets.Add((year.ToString(), Max(new DateTime(year, 1, 1), from), Min(new DateTime(year, 12, 31), to)));
                break;
            case ReportGrouping.Quarter:
                // (month-1)/3*3+1 moves the start back to the first month of its quarter. For May
                // this is 4/3*3+1 = 4, so April, and the label reads Q2 with the two-digit year.
                for (var s = new DateTime(from.Year, (from.Month - 1) / 3 * 3 + 1, 1); s <= to; s = s.AddMonths(3))
                {
                    // One day before the next quarter starts is the last day of this quarter,
                    // whatever that month's length.
                    var e = s.AddMonths(3).AddDays(-1);
                    buckets.Add(($"Q{(s.Month - 1) / 3 + 1} {s:yy}", Max(s, from), Min(e, to)));
                }
                break;
            default:
                // Month grouping, and any other grouping value, falls here. Each step starts on
                // the 1st of a month, from the month of From until past To.
                for (var s = new DateTime(from.Year, from.Month, 1); s <= to; s = s.AddMonths(1))
                {
                    var e = s.AddMonths(1).AddDays(-1);
                    // The "MMM yy" label uses the current culture's abbreviated month name.
                    buckets.Add((s.ToString("MMM yy"), Max(s, from), Min(e, to)));
                }
                break;
        }

        // Only the most recent buckets are kept. For example, 30 monthly buckets lose the first 6,
        // so the chart starts at the seventh month.
        return buckets.Count <= MaxBuckets ? buckets : buckets.Skip(buckets.Count - MaxBuckets).ToList();
    }

    /// <summary>
    /// Used only by Buckets to clamp a bucket's edges to the requested range, which is how a
    /// partial first or last bucket gets its bounds.
    /// </summary>
    private static DateTime Max(DateTime a, DateTime b) => a >= b ? a : b;

    private static DateTime Min(DateTime a, DateTime b) => a <= b ? a : b;

    /// <summary>Roster statuses that carry active duty weight on a report ("available/on-call").</summary>
    internal static bool IsDeployable(Member m) => m.Status is MemberStatus.Active or MemberStatus.Probationary;
}
