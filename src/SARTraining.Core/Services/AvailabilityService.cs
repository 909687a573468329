/*
 * Keeps dated availability entries for members, animals and vehicles, plus a calendar of duty
 * shifts, each in its own repository. Read methods load records, sort them and fill in display
 * names by looking up the member, animal and vehicle services. Availability checks find the
 * earliest-starting blocking entry that covers a date, and UncoveredDays scans coming days for
 * dates with no assigned shift. When a repository is empty at construction, demo records are built
 * from whatever members, animals and vehicles already exist, so those services need their data in
 * place first.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Tracks member / animal / vehicle availability (blocking date windows) and the duty-officer
/// rotation calendar.
/// </summary>
public class AvailabilityService : IAvailabilityService
{
    /// <summary>
    /// Owner-type tags stored on each entry; ResolveOwners switches on these exact strings to pick
    /// the lookup source.
    /// </summary>
    public const string MemberOwner = "Member";
    public const string AnimalOwner = "Animal";
    public const string VehicleOwner = "Vehicle";

    private readonly IAvailabilityRepository _entries;
    private readonly IDutyShiftRepository _shifts;
    private readonly IMemberService _members;
    private readonly IAnimalService _animals;
    private readonly IVehicleService _vehicles;

    public AvailabilityService(IAvailabilityRepository entries, IDutyShiftRepository shifts,
        IMemberService members, IAnimalService animals, IVehicleService vehicles)
    {
        _entries = entries;
        _shifts = shifts;
        _members = members;
        _animals = animals;
        _vehicles = vehicles;

        // Seeding happens only when the store is empty, so user data is never mixed with demo rows
        // on later starts.
        if (_entries.Count() == 0)
            foreach (var e in DemoEntries()) _entries.Upsert(e);

        if (_shifts.Count() == 0)
            foreach (var s in DemoShifts()) _shifts.Upsert(s);
    }

    // ---------------- Availability entries ----------------

    public IReadOnlyList<AvailabilityEntry> GetEntries()
    {
        // Newest start date first.
        var list = _entries.GetAll().OrderByDescending(e => e.StartDate).ToList();
        ResolveOwners(list);
        return list;
    }

    public IReadOnlyList<AvailabilityEntry> GetEntriesFor(string ownerType, Guid ownerId)
    {
        var list = _entries.GetForOwner(ownerType, ownerId).OrderByDescending(e => e.StartDate).ToList();
        ResolveOwners(list);
        return list;
    }

    public void SaveEntry(AvailabilityEntry entry)
    {
        // Only the date parts are compared, so an end earlier the same day is kept. A reversed
        // range such as start the 10th, end the 8th becomes end = start (the 10th, with start's
        // time), mutating the caller's object before it is stored.
        if (entry.EndDate.Date < entry.StartDate.Date)
            entry.EndDate = entry.StartDate;
        _entries.Upsert(entry);
    }

    public void DeleteEntry(Guid id) => _entries.Delete(id);

    public AvailabilityEntry CreateNewEntry() => new()
    {
        OwnerType = MemberOwner,
        StartDate = DateTime.Today,
        EndDate = DateTime.Today,
        Kind = AvailabilityKind.Unavailable
    };

    // ---------------- Duty shifts ----------------

    public IReadOnlyList<DutyShift> GetShifts()
    {
        // Oldest first, unlike entries, so the rotation reads in calendar order.
        var list = _shifts.GetAll().OrderBy(s => s.StartDate).ToList();
        ResolveShiftMembers(list);
        return list;
    }

    public void SaveShift(DutyShift shift)
    {
        if (shift.EndDate.Date < shift.StartDate.Date)
            shift.EndDate = shift.StartDate;
        _shifts.Upsert(shift);
    }

    public void DeleteShift(Guid id) => _shifts.Delete(id);

    public DutyShift CreateNewShift() => new()
    {
        Role = "Duty officer",
        StartDate = DateTime.Today,
        EndDate = DateTime.Today.AddDays(6)
    };

    public IReadOnlyList<DutyShift> ShiftsOn(DateTime date)
    {
        // Every shift covering the date, grouped by role name rather than by time.
        var list = _shifts.GetAll().Where(s => s.Covers(date)).OrderBy(s => s.Role).ToList();
        ResolveShiftMembers(list);
        return list;
    }

    // ---------------- Availability checks ----------------

    public AvailabilityEntry? BlockingOn(string ownerType, Guid ownerId, DateTime date)
        => _entries.GetForOwner(ownerType, ownerId)
            .Where(e => e.IsBlocking && e.Covers(date))
            .OrderBy(e => e.StartDate)
            .FirstOrDefault();

    public bool IsAvailableOn(string ownerType, Guid ownerId, DateTime date)
        => BlockingOn(ownerType, ownerId, date) is null;

    /// <summary>
    /// Checks today plus the next days-1 days (14 gives today through today+13); zero or a negative
    /// count gives an empty list.
    /// </summary>
    public IReadOnlyList<DateTime> UncoveredDays(int days = 14)
    {
        var shifts = _shifts.GetAll();
        // With no shifts at all the empty list is returned, so an unused calendar is not reported
        // as one long gap.
        if (shifts.Count == 0) return Array.Empty<DateTime>();

        var gaps = new List<DateTime>();
        for (var i = 0; i < days; i++)
        {
            var day = DateTime.Today.AddDays(i);
            // A day counts as covered only if some shift with IsAssigned true also covers it;
            // unassigned shifts leave gaps.
            if (!shifts.Any(s => s.IsAssigned && s.Covers(day)))
                gaps.Add(day);
        }
        return gaps;
    }

    // ---------------- Helpers ----------------

    private void ResolveOwners(IReadOnlyList<AvailabilityEntry> entries)
    {
        if (entries.Count == 0) return;

        // Each lookup table is built at most once per call, and only for owner types that actually
        // appear in the list.
        Dictionary<Guid, string>? members = null, animals = null, vehicles = null;
        foreach (var e in entries)
        {
            switch (e.OwnerType)
            {
                case AnimalOwner:
                    animals ??= _animals.GetAnimals().ToDictionary(a => a.Id, a => a.Name);
                    e.OwnerName = animals.TryGetValue(e.OwnerId, out var an) ? an : null;
                    break;
                case VehicleOwner:
                    vehicles ??= _vehicles.GetVehicles().ToDictionary(v => v.Id, v => v.Name);
                    e.OwnerName = vehicles.TryGetValue(e.OwnerId, out var vn) ? vn : null;
                    break;
                // Any owner type other than the animal and vehicle tags is treated as a member. An
                // id with no match sets OwnerName to null.
                default:
                    members ??= _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
                    e.OwnerName = members.TryGetValue(e.OwnerId, out var mn) ? mn : null;
                    break;
            }
        }
    }

    private void ResolveShiftMembers(IReadOnlyList<DutyShift> shifts)
    {
        // If no shift names a member (also true for an empty list), the member service is not
        // called and MemberName is left as it was.
        if (shifts.All(s => s.MemberId is null)) return;
        var members = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        foreach (var s in shifts)
            s.MemberName = s.MemberId is { } id && members.TryGetValue(id, out var n) ? n : null;
    }

    private IEnumerable<AvailabilityEntry> DemoEntries()
    {
        var roster = _members.GetMembers();
        // Demo blocks go only to roster positions 1 to 3 that exist; a roster of two yields just
        // the vacation entry.
        if (roster.Count > 1)
            yield return new AvailabilityEntry { OwnerType = MemberOwner, OwnerId = roster[1].Id,
                StartDate = DateTime.Today.AddDays(-2), EndDate = DateTime.Today.AddDays(5),
                Kind = AvailabilityKind.Vacation, Note = "Out of state — back Monday." };
        if (roster.Count > 2)
            yield return new AvailabilityEntry { OwnerType = MemberOwner, OwnerId = roster[2].Id,
                StartDate = DateTime.Today.AddDays(10), EndDate = DateTime.Today.AddDays(14),
                Kind = AvailabilityKind.Work, Note = "Work rotation — no callouts." };
        if (roster.Count > 3)
            yield return new AvailabilityEntry { OwnerType = MemberOwner, OwnerId = roster[3].Id,
                StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(20),
                Kind = AvailabilityKind.Medical, Note = "Light duty — no field assignments." };

        var animals = _animals.GetAnimals();
        if (animals.Count > 0)
            yield return new AvailabilityEntry { OwnerType = AnimalOwner, OwnerId = animals[0].Id,
                StartDate = DateTime.Today.AddDays(1), EndDate = DateTime.Today.AddDays(3),
                Kind = AvailabilityKind.Medical, Note = "Post-vaccination rest." };

        var vehicles = _vehicles.GetVehicles();
        if (vehicles.Count > 0)
            yield return new AvailabilityEntry { OwnerType = VehicleOwner, OwnerId = vehicles.First().Id,
                StartDate = DateTime.Today.AddDays(7), EndDate = DateTime.Today.AddDays(8),
                Kind = AvailabilityKind.Unavailable, Note = "In the shop for scheduled service." };
    }

    /// <summary>
    /// Three back-to-back shifts: today-3 to today+3, today+4 to today+10, and today+11 to
    /// today+17.
    /// </summary>
    private IEnumerable<DutyShift> DemoShifts()
    {
        var roster = _members.GetMembers();
        // Returns null when the roster is too short, so the shift is stored without a member
        // instead of failing.
        Guid? member(int i) => roster.Count > i ? roster[i].Id : null;

        yield return new DutyShift { Role = "Duty officer", StartDate = DateTime.Today.AddDays(-3),
            EndDate = DateTime.Today.AddDays(3), MemberId = member(0), Notes = "Primary pager." };
        yield return new DutyShift { Role = "Duty officer", StartDate = DateTime.Today.AddDays(4),
            EndDate = DateTime.Today.AddDays(10), MemberId = member(2), Notes = "Next rotation." };
        // Left without a member on purpose to show an unfilled shift.
        yield return new DutyShift { Role = "K9 on-call", StartDate = DateTime.Today.AddDays(11),
            EndDate = DateTime.Today.AddDays(17), Notes = "Needs a handler." };
    }
}
