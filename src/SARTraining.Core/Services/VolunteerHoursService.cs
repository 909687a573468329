/*
 * Builds a per-member volunteer-hours report for a date range and manages manually logged entries.
 * BuildReport takes training sessions, non-cancelled incidents and meeting totals from their
 * services and manual entries from the repository. It adds each of them into one row per member,
 * creating a row the first time that member appears, and then rounds and sorts the rows. The
 * constructor seeds demo entries from the member roster when the repository is empty, so the
 * member service must already work at construction time.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Hours ledger + report. Training / incident / meeting hours come from their own record
/// types (queried live); manual entries live in the <see cref="IVolunteerHourRepository"/>.
/// The report aggregates all three by member.
/// </summary>
public class VolunteerHoursService : IVolunteerHoursService
{
    private readonly IVolunteerHourRepository _repo;
    private readonly IMemberService _members;
    private readonly ITrainingService _training;
    private readonly IIncidentService _incidents;
    private readonly IMeetingService _meetings;

    public VolunteerHoursService(IVolunteerHourRepository repo, IMemberService members,
        ITrainingService training, IIncidentService incidents, IMeetingService meetings)
    {
        _repo = repo;
        _members = members;
        _training = training;
        _incidents = incidents;
        _meetings = meetings;

        // Seeding happens only while the repository is empty, so later starts add no duplicates.
        // If the roster is empty, nothing is seeded, and the check runs again on the next
        // construction.
        if (_repo.Count() == 0) // first run: seed a little volunteer work
        {
            foreach (var entry in DemoEntries()) _repo.Upsert(entry);
        }
    }

    public VolunteerHoursReport BuildReport(DateTime from, DateTime to)
    {
        // Both bounds are cut to whole days, which makes the range inclusive: a "to" value at
        // 09:00 still counts events later that same day.
        var start = from.Date;
        var end = to.Date;
        // Member Ids must be unique here, because ToDictionary throws on a repeated key.
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);

        var rows = new Dictionary<Guid, VolunteerHoursRow>();
        // Rows are created only when activity is found, so members with no hours in the range are
        // left out of the report. Ids missing from the roster get the "(former member)" name.
        VolunteerHoursRow RowFor(Guid memberId)
        {
            if (!rows.TryGetValue(memberId, out var row))
            {
                row = new VolunteerHoursRow
                {
                    MemberId = memberId,
                    MemberName = names.TryGetValue(memberId, out var n) ? n : "(former member)",
                };
                rows[memberId] = row;
            }
            return row;
        }
        bool InRange(DateTime d) => d.Date >= start && d.Date <= end;

        // Training attendance
        foreach (var session in _training.GetSessions().Where(s => InRange(s.Date)))
        {
            // Each attendee of an in-range session adds their own hours and one to the session
            // count.
            foreach (var att in session.Attendees)
            {
                var row = RowFor(att.MemberId);
                row.TrainingHours += att.Hours;
                row.TrainingCount++;
            }
        }

        // Incident responders
        foreach (var incident in _incidents.GetIncidents()
                     .Where(i => i.Status != IncidentStatus.Cancelled && InRange(i.StartTime)))
        {
            // Cancelled incidents are skipped, and the range is tested on StartTime only. A
            // responder with no Miles recorded counts as zero.
            foreach (var responder in incident.Responders)
            {
                var row = RowFor(responder.MemberId);
                row.IncidentHours += responder.Hours;
                row.IncidentCount++;
                row.Miles += responder.Miles ?? 0;
            }
        }

        // Meeting attendance (already per-member totals)
        foreach (var (memberId, hours) in _meetings.MemberHours(start, end))
            RowFor(memberId).OtherHours += hours;

        // Manually logged volunteer hours
        foreach (var entry in _repo.GetAll().Where(e => InRange(e.Date)))
        {
            // Manual entries and meeting hours both go into OtherHours, so the report cannot tell
            // them apart.
            var row = RowFor(entry.MemberId);
            row.OtherHours += entry.Hours;
        }

        foreach (var row in rows.Values)
        {
            // Rounding is done once on the totals rather than on each item, so small errors do not
            // add up. A total of 3.3333 becomes 3.33.
            row.TrainingHours = Math.Round(row.TrainingHours, 2);
            row.IncidentHours = Math.Round(row.IncidentHours, 2);
            row.OtherHours = Math.Round(row.OtherHours, 2);
            row.Miles = Math.Round(row.Miles, 2);
        }

        // Rows are ordered by TotalHours, largest first, and ties are broken by name.
        return new VolunteerHoursReport
        {
            From = start,
            To = end,
            Rows = rows.Values.OrderByDescending(r => r.TotalHours).ThenBy(r => r.MemberName).ToList(),
        };
    }

    public IReadOnlyList<VolunteerHourEntry> GetEntries(DateTime from, DateTime to)
    {
        var start = from.Date;
        var end = to.Date;
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        // Uses the same inclusive whole-day range as the report and returns the newest entries
        // first.
        var list = _repo.GetAll().Where(e => e.Date.Date >= start && e.Date.Date <= end)
            .OrderByDescending(e => e.Date).ToList();
        // Unknown members get a null name here, not the report's "(former member)" text.
        foreach (var entry in list) entry.MemberName = names.TryGetValue(entry.MemberId, out var n) ? n : null;
        return list;
    }

    public void SaveEntry(VolunteerHourEntry entry) => _repo.Upsert(entry);

    public void DeleteEntry(Guid id) => _repo.Delete(id);

    /// <summary>
    /// A new entry defaults to today, the first category and one hour. Nothing is stored until
    /// SaveEntry is called.
    /// </summary>
    public VolunteerHourEntry CreateNewEntry() => new()
    {
        Date = DateTime.Today,
        Category = Categories[0],
        Hours = 1,
    };

    public IReadOnlyList<string> KnownCategories() => Categories;

    /// <summary>
    /// The order matters: the first entry is the default category for new entries.
    /// </summary>
    private static readonly string[] Categories =
    {
        "Meeting", "Admin", "Fundraising", "Community Event", "Public Education",
        "Equipment / Maintenance", "Travel", "Other",
    };

    private IEnumerable<VolunteerHourEntry> DemoEntries()
    {
        var roster = _members.GetMembers();
        // Seeding depends on roster size. A roster of three gives two entries for the first member
        // and one for the third, the second member never gets one, and the fourth gets one only
        // when the roster has at least four members.
        if (roster.Count == 0) yield break;

        // Dates are relative to today, so the demo entries fall inside recent report ranges.
        yield return new VolunteerHourEntry
        {
            MemberId = roster[0].Id,
            Date = DateTime.Today.AddDays(-20),
            Category = "Meeting",
            Hours = 2,
            Notes = "Monthly team meeting.",
        };
        yield return new VolunteerHourEntry
        {
            MemberId = roster[0].Id,
            Date = DateTime.Today.AddDays(-9),
            Category = "Equipment / Maintenance",
            Hours = 3.5,
            Notes = "Rebuilt the rope cache and re-flaked lines.",
        };
        if (roster.Count > 2)
        {
            yield return new VolunteerHourEntry
            {
                MemberId = roster[2].Id,
                Date = DateTime.Today.AddDays(-14),
                Category = "Community Event",
                Hours = 6,
                Notes = "County fair booth — recruiting + public education.",
            };
        }
        if (roster.Count > 3)
        {
            yield return new VolunteerHourEntry
            {
                MemberId = roster[3].Id,
                Date = DateTime.Today.AddDays(-5),
                Category = "Admin",
                Hours = 4.25,
                Notes = "Grant paperwork and quarterly reporting.",
            };
        }
    }
}
