/*
 * Keeps the team roster in a member repository and enforces a license-based seat limit on new
 * members. The constructor fills an empty store with five sample members, adding them straight
 * through the repository so the limit check in Save does not apply to them. Reads come back sorted
 * by last name, then first name, and the same roster query feeds both the seat count and the list
 * of qualification names. Save decides between insert and update by looking the id up first, and
 * only inserts are checked against the limit.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// The roster as stored data.
/// Seeds itself with a believable starter roster only when the store is empty.
/// </summary>
public class MemberService : IMemberService
{
    private readonly IMemberRepository _repo;
    private readonly ILicenseService _license;

    /// <summary>
    /// Seeding runs on every construction but only writes when Count() returns zero, so a store
    /// that already holds members is left as it is.
    /// </summary>
    public MemberService(IMemberRepository repo, ILicenseService license)
    {
        _repo = repo;
        _license = license;
        // Seed only — and bypass the cap so onboarding always gets a full roster start.
        if (_repo.Count() == 0)
            foreach (var m in DemoRoster())
                _repo.Add(m);
    }

    /// <summary>
    /// GetAll(false) is the same query used for the seat count and the qualification list. Sorting
    /// happens in memory, so two members with equal last names are ordered by first name.
    /// </summary>
    public IReadOnlyList<Member> GetMembers() =>
        _repo.GetAll(false).OrderBy(m => m.LastName).ThenBy(m => m.FirstName).ToList();

    public Member? GetMember(Guid id) => _repo.GetById(id);

    /// <summary>Count toward the license cap = members returned by the roster store.
    /// Probationary and inactive members still count — they occupy a seat.</summary>
    public int RosterCount => _repo.GetAll(false).Count;
    public int MaxMembers => _license.Current.MaxMembers;

    /// <summary>
    /// Unlimited plans skip the comparison entirely. Otherwise adding is allowed only while the
    /// count is strictly below the cap, so with a cap of 10 and 10 members on the roster the answer
    /// is false.
    /// </summary>
    public bool CanAddMember() => _license.Current.IsUnlimitedRoster || RosterCount < MaxMembers;

    public void Save(Member member)
    {
        // A member whose id is not yet in the repository is treated as new. Only new members are
        // checked against the cap, so editing an existing member still works when the roster is
        // full.
        bool creating = _repo.GetById(member.Id) == null;
        if (creating && !CanAddMember())
            throw new InvalidOperationException(
                $"You've reached your plan's roster limit of {MaxMembers} members. " +
                "Archive an inactive member or upgrade your license to add more.");

        if (creating) _repo.Add(member); else _repo.Update(member);
    }

    public void Archive(Guid id) => _repo.Archive(id);

    /// <summary>
    /// Returns an unsaved member with today's join date. It reaches the repository, and the cap
    /// check, only when it is passed to Save.
    /// </summary>
    public Member CreateNew() => new()
    {
        JoinDate = DateTime.Today,
        Status = MemberStatus.Probationary,
        Availability = AvailabilityStatus.Available,
    };

    /// <summary>
    /// Collects distinct qualification names across the roster, skipping blank names and comparing
    /// without regard to case, so two entries that differ only in case collapse to one. The
    /// spelling kept is whichever appears first in repository order.
    /// </summary>
    public IReadOnlyList<string> KnownQualifications() =>
        _repo.GetAll(false)
             .SelectMany(m => m.Qualifications)
             .Select(q => q.Name)
             .Where(n => !string.IsNullOrWhiteSpace(n))
             .Distinct(StringComparer.OrdinalIgnoreCase)
             .OrderBy(n => n)
             .ToList();

    /// <summary>
    /// Lazily yields the sample members used only by the constructor's empty-store seed. Every date
    /// is computed from today at the moment of seeding.
    /// </summary>
    private static IEnumerable<Member> DemoRoster()
    {
        yield return new Member
        {
            FirstName = "Dana", LastName = "Reyes",
            Phone = "(555) 201-4471", Email = "dana.reyes@example.org",
            Address = "418 Ridgeline Rd", EmergencyContactName = "Marco Reyes", EmergencyContactPhone = "(555) 201-9930",
            JoinDate = DateTime.Today.AddYears(-6),
            Status = MemberStatus.Active, Availability = AvailabilityStatus.Available,
            Positions = "Field Team Leader, Incident Commander",
            Qualifications =
            {
                Qual("ICS-200", "FEMA", 2),
                Qual("Wilderness First Aid", "NOLS", 1, 2),
                Qual("Rope Rescue Technician", "NFPA", 3, 3),
            },
        };
        yield return new Member
        {
            FirstName = "Sam", LastName = "Okafor",
            Phone = "(555) 338-7712", Email = "sam.okafor@example.org",
            Address = "27 Alder Creek Ln", EmergencyContactName = "Ada Okafor", EmergencyContactPhone = "(555) 338-2201",
            JoinDate = DateTime.Today.AddYears(-3),
            Status = MemberStatus.Active, Availability = AvailabilityStatus.OnCall,
            Positions = "K9 Handler",
            Qualifications =
            {
                Qual("ICS-100", "FEMA", 3),
                Qual("Wilderness First Aid", "NOLS", 2, 2),
                Qual("K9 Air-Scent Certification", "NASAR", 1, 2),
            },
        };
        yield return new Member
        {
            FirstName = "Priya", LastName = "Nair",
            Phone = "(555) 662-0148", Email = "priya.nair@example.org",
            Address = "9 Summit View Ct", EmergencyContactName = "Ravi Nair", EmergencyContactPhone = "(555) 662-8890",
            JoinDate = DateTime.Today.AddMonths(-8),
            Status = MemberStatus.Probationary, Availability = AvailabilityStatus.Available,
            Positions = "Field Searcher",
            Qualifications =
            {
                Qual("ICS-100", "FEMA", 0),
                Qual("CPR / AED", "American Red Cross", 0, 2),
            },
        };
        yield return new Member
        {
            FirstName = "Tomás", LastName = "Villarreal",
            Phone = "(555) 774-5093", Email = "tomas.v@example.org",
            Address = "1140 Basin St", EmergencyContactName = "Lucia Villarreal", EmergencyContactPhone = "(555) 774-1120",
            JoinDate = DateTime.Today.AddYears(-9),
            Status = MemberStatus.Active, Availability = AvailabilityStatus.OutOfTown,
            Positions = "Search Manager, Communications",
            Qualifications =
            {
                Qual("ICS-300", "FEMA", 4),
                Qual("Wilderness First Responder", "NOLS", 4, 3),
                Qual("Swiftwater Rescue", "Rescue3", 2, 3),
            },
        };
        yield return new Member
        {
            FirstName = "Grace", LastName = "Bennett",
            Phone = "(555) 903-6614", Email = "grace.bennett@example.org",
            Address = "56 Pinewood Ave", EmergencyContactName = "Owen Bennett", EmergencyContactPhone = "(555) 903-4432",
            JoinDate = DateTime.Today.AddYears(-2),
            Status = MemberStatus.Inactive, Availability = AvailabilityStatus.Unavailable,
            Positions = "Medic",
            Qualifications =
            {
                Qual("EMT-Basic", "NREMT", 2, 2),
                Qual("ICS-200", "FEMA", 2),
            },
        };
    }

    /// <summary>
    /// Builds a qualification issued the given number of years before today. With validYears it
    /// expires that many years after issue, so issued 3 years ago and valid for 2 gives an expiry
    /// one year in the past. A null validYears leaves ExpiresOn null.
    /// </summary>
    internal static MemberQualification Qual(string name, string body, int issuedYearsAgo, int? validYears = null) =>
        new()
        {
            Name = name,
            IssuingBody = body,
            IssuedOn = DateTime.Today.AddYears(-issuedYearsAgo),
            ExpiresOn = validYears is int v ? DateTime.Today.AddYears(-issuedYearsAgo + v) : null,
        };
}
