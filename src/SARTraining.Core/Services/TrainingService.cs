/*
 * Manages training sessions and training codes stored in two repositories, and fills in member and
 * animal display names from the member and animal services. Building the service can write to both
 * stores, because empty stores are seeded with a fixed code list and demo sessions. The session
 * read methods sort what the repository returns and pass it through Resolve, which writes current
 * names onto the attendance records. Save and SaveCode decide between add and update by looking up
 * the id. BuildReport filters sessions to a range of calendar days and totals attendance hours
 * along several groupings.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public class TrainingService : ITrainingService
{
    private readonly ITrainingRepository _repo;
    private readonly ITrainingCodeRepository _codes;
    private readonly IMemberService _members;
    private readonly IAnimalService _animals;

    /// <summary>
    /// Construction is not side-effect free: it counts and may write to both repositories, so they
    /// must be usable before the service is built.
    /// </summary>
    public TrainingService(ITrainingRepository repo, ITrainingCodeRepository codes,
        IMemberService members, IAnimalService animals)
    {
        _repo = repo;
        _codes = codes;
        _members = members;
        _animals = animals;

        // Codes are seeded before sessions, and each store is seeded only when it is completely
        // empty.
        if (_codes.Count() == 0)
            foreach (var (c, d, k) in SeedCodes) _codes.Add(new TrainingCode { Code = c, Name = d, Category = k });
        // DemoSessions yields nothing when there are no members, so the session store stays empty
        // and seeding is tried again the next time the service is built.
        if (_repo.Count() == 0)
            foreach (var s in DemoSessions()) _repo.Add(s);
    }

    public IReadOnlyList<TrainingSession> GetSessions()
    {
        var list = _repo.GetAll(false).OrderByDescending(s => s.Date).ToList();
        Resolve(list);
        return list;
    }

    public IReadOnlyList<TrainingSession> GetUpcoming()
    {
        // Upcoming sessions are ordered soonest first, while GetSessions and GetCompleted put the
        // most recent first.
        var list = _repo.GetAll(false).Where(s => s.IsUpcoming).OrderBy(s => s.Date).ToList();
        Resolve(list);
        return list;
    }

    public IReadOnlyList<TrainingSession> GetCompleted()
    {
        var list = _repo.GetAll(false).Where(s => !s.IsUpcoming).OrderByDescending(s => s.Date).ToList();
        Resolve(list);
        return list;
    }

    public TrainingSession? GetSession(Guid id)
    {
        var s = _repo.GetById(id);
        // Resolve takes a list, so a single session is wrapped in an array; a missing id returns
        // null without calling the name services.
        if (s != null) Resolve(new[] { s });
        return s;
    }

    public void Save(TrainingSession session)
    {
        // An id the repository already knows is updated in place; any other id, including one
        // freshly made by CreateNew, is added.
        if (_repo.GetById(session.Id) is null) _repo.Add(session);
        else _repo.Update(session);
    }

    public void Archive(Guid id) => _repo.Archive(id);

    /// <summary>
    /// The session is only built in memory, dated today with two default hours, and nothing is
    /// stored until Save is called.
    /// </summary>
    public TrainingSession CreateNew() => new() { Date = DateTime.Today, DefaultHours = 2 };

    public IReadOnlyList<string> KnownCategories()
    {
        // Seeded suggestions plus whatever else has already been typed in,
        // case-insensitively de-duplicated so "Swiftwater" and "swiftwater"
        // don't both show up in the picker.
        return SuggestedCategories
            .Concat(_repo.GetAll(false).Select(s => s.Category))
            .Where(c => !string.IsNullOrWhiteSpace(c))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(c => c)
            .ToList();
    }

    /// <summary>
    /// Codes typed on sessions are merged in, so a retired code still shows up here while any
    /// session uses it.
    /// </summary>
    public IReadOnlyList<string> KnownCodes()
    {
        return GetCodes(includeRetired: false).Select(c => c.Code)
            .Concat(_repo.GetAll(false).Select(s => s.TrainingCode))
            .Where(c => !string.IsNullOrWhiteSpace(c))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(c => c)
            .ToList();
    }

    public IReadOnlyList<TrainingCode> GetCodes(bool includeRetired = false)
    {
        var all = _codes.GetAll();
        var q = includeRetired ? all : all.Where(c => !c.IsRetired);
        return q.OrderBy(c => c.Code).ToList();
    }

    public void SaveCode(TrainingCode code)
    {
        // The lookup scans every code, retired ones included, so saving a retired code updates it
        // rather than adding a duplicate.
        if (_codes.GetAll().Any(c => c.Id == code.Id)) _codes.Update(code);
        else _codes.Add(code);
    }

    public TrainingReport BuildReport(DateTime fromDate, DateTime toDate)
    {
        // Stripping the time makes both ends whole days, so a toDate of 09:00 still includes a
        // session later that same day.
        var from = fromDate.Date;
        var to = toDate.Date;

        var sessions = _repo.GetAll(false)
            .Where(s => s.Date.Date >= from && s.Date.Date <= to)
            .ToList();

        // Each attendee becomes one (session, attendee) pair; a session with no attendees still
        // counts in TotalSessions but adds nothing to any grouped row.
        var rows = sessions
            .SelectMany(s => s.Attendees.Select(a => (Session: s, Attendee: a)))
            .ToList();

        // ToDictionary throws if two members share an Id; the map turns member ids into report
        // labels.
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);

        var animalRows = sessions
            .SelectMany(s => s.AnimalAttendees.Select(a => (Session: s, Attendee: a)))
            .ToList();
        var animalNames = _animals.GetAnimals().ToDictionary(a => a.Id, a => a.Name);

        // Each grouping counts distinct session ids and sums attendee hours, sorted by hours
        // descending; a session with three attendees at 4 hours gives Sessions 1, Hours 12. Keys
        // are grouped case-sensitively, so "Swiftwater" and "swiftwater" become separate rows, and
        // null, empty and blank keys are separate groups that all show as "(unspecified)". Animal
        // hours are kept out of the member totals and only appear in TotalAnimalHours and
        // ByAnimal.
        return new TrainingReport
        {
            FromDate = from,
            ToDate = to,
            TotalSessions = sessions.Count,
            TotalAttendeeHours = rows.Sum(x => x.Attendee.Hours),
            TotalAnimalHours = animalRows.Sum(x => x.Attendee.Hours),
            ParticipatingMembers = rows.Select(x => x.Attendee.MemberId).Distinct().Count(),
            ByCategory = rows
                .GroupBy(x => x.Session.Category)
                .Select(g => Row(string.IsNullOrWhiteSpace(g.Key) ? "(unspecified)" : g.Key!, g))
                .OrderByDescending(r => r.Hours).ToList(),
            ByCode = rows
                .GroupBy(x => x.Session.TrainingCode)
                .Select(g => Row(string.IsNullOrWhiteSpace(g.Key) ? "(unspecified)" : g.Key!, g))
                .OrderByDescending(r => r.Hours).ToList(),
            ByMember = rows
                .GroupBy(x => x.Attendee.MemberId)
                .Select(g => Row(names.TryGetValue(g.Key, out var n) ? n : "(removed member)", g))
                .OrderByDescending(r => r.Hours).ToList(),
            ByHostingAgency = rows
                .GroupBy(x => x.Session.HostingAgency)
                .Select(g => Row(string.IsNullOrWhiteSpace(g.Key) ? "(unspecified)" : g.Key!, g))
                .OrderByDescending(r => r.Hours).ToList(),
            ByAnimal = animalRows
                .GroupBy(x => x.Attendee.AnimalId)
                .Select(g => new TrainingHoursRow
                {
                    Label = animalNames.TryGetValue(g.Key, out var n) ? n : "(removed unit)",
                    Sessions = g.Select(x => x.Session.Id).Distinct().Count(),
                    Hours = g.Sum(x => x.Attendee.Hours)
                })
                .OrderByDescending(r => r.Hours).ToList()
        };
    }

    /// <summary>
    /// Each name lookup is built only when at least one session needs it, which saves a call to the
    /// member or animal service. Ids that are no longer on the roster get a placeholder instead of
    /// throwing.
    /// </summary>
    private void Resolve(IReadOnlyList<TrainingSession> sessions)
    {
        if (sessions.Any(s => s.Attendees.Count > 0))
        {
            var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
            foreach (var a in sessions.SelectMany(s => s.Attendees))
                a.MemberName = names.TryGetValue(a.MemberId, out var n) ? n : "(removed member)";
        }
        if (sessions.Any(s => s.AnimalAttendees.Count > 0))
        {
            var names = _animals.GetAnimals().ToDictionary(a => a.Id, a => a.Name);
            foreach (var a in sessions.SelectMany(s => s.AnimalAttendees))
                a.AnimalName = names.TryGetValue(a.AnimalId, out var n) ? n : "(removed unit)";
        }
    }

    // Demo data deliberately wires Training to Attendees.
    private IEnumerable<TrainingSession> DemoSessions()
    {
        // As an iterator, this reads the roster only when the constructor starts enumerating it.
        var roster = _members.GetMembers();
        if (roster.Count == 0) yield break;

        // The first canine, if any, is attached to the ground search session; with no canine, that
        // session has member attendees only.
        var dog = _animals.GetAnimals().FirstOrDefault(a => a.Type == AnimalType.Canine);

        var groundSearch = new TrainingSession
        {
            Title = "Monthly Ground Search Refresher", Date = DateTime.Today.AddDays(-45),
            Category = "Ground Search", TrainingCode = "GS-100",
            Location = "County Fairgrounds", HostingAgency = "County Search & Rescue", DefaultHours = 4,
            Notes = "Grid search patterns, clue awareness, radio discipline. K9 team integrated.",
            Attendees =
            {
                A(0, 4), A(1, 4), A(2, 4), A(3, 2)
            }
        };
        if (dog != null)
            groundSearch.AnimalAttendees.Add(new AnimalAttendance { AnimalId = dog.Id, Hours = 4 });
        yield return groundSearch;
        yield return new TrainingSession
        {
            Title = "Rope Rescue Technician Recert", Date = DateTime.Today.AddDays(-30),
            Category = "Technical Rope", TrainingCode = "TECH-200",
            Location = "Station 1 Tower", HostingAgency = "State Fire Academy", DefaultHours = 8,
            Notes = "High-angle raise/lower, edge transitions, litter attendant.",
            Attendees = { A(0, 8), A(3, 8) }
        };
        yield return new TrainingSession
        {
            Title = "Swiftwater Awareness", Date = DateTime.Today.AddDays(-14),
            Category = "Swiftwater", TrainingCode = "SW-150",
            Location = "River Access Park", HostingAgency = "Rescue3 International", DefaultHours = 6,
            Attendees = { A(1, 6), A(2, 6) }
        };
        yield return new TrainingSession
        {
            Title = "Wilderness First Aid", Date = DateTime.Today.AddDays(-7),
            Category = "Medical / First Aid", TrainingCode = "MED-100",
            Location = "Community Center", HostingAgency = "NOLS", DefaultHours = 16,
            Attendees = { A(0, 16), A(2, 16), A(4, 8) }
        };
        // This is the only demo session dated in the future, and it has no attendees.
        yield return new TrainingSession
        {
            Title = "ICS-300 Intermediate", Date = DateTime.Today.AddDays(21),
            Category = "ICS / Incident Command", TrainingCode = "ICS-300",
            Location = "Emergency Ops Center", HostingAgency = "State Emergency Management", DefaultHours = 24,
            Notes = "Bring completed ICS-100/200 certificates."
        };

        // The modulo lets smaller rosters wrap around: with three members, A(3, 2) goes to member
        // 0 and A(4, 8) to member 1, so the ground search session lists member 0 twice.
        TrainingAttendance A(int i, double hours) =>
            new() { MemberId = roster[i % roster.Count].Id, Hours = hours };
    }

    /// <summary>
    /// These are always offered by KnownCategories, even if no session uses them yet.
    /// </summary>
    private static readonly string[] SuggestedCategories =
    {
        "Ground Search", "Technical Rope", "Swiftwater", "Medical / First Aid", "Navigation", "Tracking",
        "K9", "Equine", "ICS / Incident Command", "Communications", "Operations", "Other"
    };

    /// <summary>
    /// These are copied into the code store only when it holds no codes.
    /// </summary>
    private static readonly (string Code, string Name, string Category)[] SeedCodes =
    {
        ("GS-100", "Ground Search Fundamentals", "Ground Search"),
        ("GS-200", "Advanced Ground Search", "Ground Search"),
        ("TECH-200", "Rope Rescue Technician", "Technical Rope"),
        ("SW-150", "Swiftwater Awareness", "Swiftwater"),
        ("MED-100", "Wilderness First Aid", "Medical / First Aid"),
        ("NAV-100", "Land Navigation", "Navigation"),
        ("ICS-100", "Intro to Incident Command", "ICS / Incident Command"),
        ("ICS-300", "Intermediate ICS", "ICS / Incident Command"),
        ("COMM-100", "Radio Communications", "Communications")
    };

    /// <summary>
    /// The callers already replace blank category, code and agency keys, so this check mainly
    /// affects ByMember, where a blank member name also becomes "(unspecified)".
    /// </summary>
    private static TrainingHoursRow Row(string label, IEnumerable<(TrainingSession Session, TrainingAttendance Attendee)> g) =>
        new()
        {
            Label = string.IsNullOrWhiteSpace(label) ? "(unspecified)" : label,
            Sessions = g.Select(x => x.Session.Id).Distinct().Count(),
            Hours = g.Sum(x => x.Attendee.Hours)
        };
}
