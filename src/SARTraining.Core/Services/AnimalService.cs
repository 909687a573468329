/*
 * Stores and returns animal records, filling in each animal's handler name from the member roster
 * whenever animals are read. When the repository is empty at construction, it seeds two demo
 * animals whose handlers are picked from the current members; with no members, nothing is seeded.
 * Reads go through Resolve, which maps HandlerMemberId to a member's FullName. Save inserts or
 * updates depending on whether the Id already exists. Training session types come from fixed lists
 * chosen by animal type.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Animal (search dog / horse) CRUD and reference data. Seeds demo animals on first run.</summary>
public class AnimalService : IAnimalService
{
    private readonly IAnimalRepository _repo;
    private readonly IMemberService _members;

    public AnimalService(IAnimalRepository repo, IMemberService members)
    {
        _repo = repo;
        _members = members;

        // Seeding runs in the constructor and only while the repository is empty, so a repository
        // that already holds animals is never reseeded.
        if (_repo.Count() == 0)
            foreach (var a in DemoAnimals())
                _repo.Add(a);
    }

    public IReadOnlyList<Animal> GetAnimals()
    {
        // Results are ordered by name, and Resolve writes HandlerName onto these same instances
        // before they are returned.
        var animals = _repo.GetAll().OrderBy(a => a.Name).ToList();
        Resolve(animals);
        return animals;
    }

    public Animal? GetAnimal(Guid id)
    {
        var animal = _repo.GetById(id);
        if (animal is not null) Resolve(new[] { animal });
        return animal;
    }

    public void Save(Animal animal)
    {
        // This acts as an upsert: an Id that is not yet stored is added, and a known Id is
        // updated.
        if (_repo.GetById(animal.Id) is null) _repo.Add(animal);
        else _repo.Update(animal);
    }

    public void Archive(Guid id) => _repo.Archive(id);

    /// <summary>
    /// New animals start in the InTraining status rather than the enum default.
    /// </summary>
    public Animal CreateNew() => new() { Status = AnimalStatus.InTraining };

    /// <summary>
    /// Every type other than Equine, including any future type, gets the canine list.
    /// </summary>
    public IReadOnlyList<string> SessionTypesFor(AnimalType type) =>
        type == AnimalType.Equine ? EquineSessionTypes : CanineSessionTypes;

    private void Resolve(IReadOnlyList<Animal> animals)
    {
        // When no animal has a handler, the member roster is not loaded at all.
        if (animals.All(a => a.HandlerMemberId is null)) return;
        // ToDictionary requires member Ids to be unique.
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        // If a handler Id has no matching member, HandlerName is set to null, which overwrites any
        // earlier value.
        foreach (var a in animals)
            a.HandlerName = a.HandlerMemberId is { } id && names.TryGetValue(id, out var n) ? n : null;
    }

    private static readonly string[] CanineSessionTypes =
        { "Tracking", "Trailing", "Air-Scent", "Area Search", "Live-Find", "HRD / Cadaver", "Water", "Avalanche", "Obedience", "Agility" };
    private static readonly string[] EquineSessionTypes =
        { "Air-Scenting", "Desensitization", "Trail & Terrain", "Crew-Safety Cues", "Mounted Search", "Obstacle", "Conditioning" };

    // ---------------- seed data ----------------

    private IEnumerable<Animal> DemoAnimals()
    {
        var roster = _members.GetMembers();
        // Returning nothing when there are no members means no animal is created with a handler Id
        // that points nowhere.
        if (roster.Count == 0) yield break;
        // Pick takes the first member whose Positions text contains the hint, ignoring case.
        // Otherwise it wraps the fallback index around the roster; with one member and a fallback
        // of 1, 1 % 1 = 0 picks that member.
        Guid? Pick(string positionHint, int fallback) =>
            (roster.FirstOrDefault(m => m.Positions.Contains(positionHint, StringComparison.OrdinalIgnoreCase)) ?? roster[fallback % roster.Count]).Id;

        // All seed dates are relative to today. The handler certification expiring in 20 days and
        // the rabies vaccination due five days ago give fresh data records that are near or past
        // due.
        yield return new Animal
        {
            Name = "Argos",
            Type = AnimalType.Canine,
            Breed = "German Shepherd",
            DateOfBirth = DateTime.Today.AddYears(-4),
            HandlerMemberId = Pick("K9", 1),
            Status = AnimalStatus.Active,
            Notes = "Primary air-scent dog; strong in wooded terrain.",
            Certifications =
            {
                new AnimalCertification { Name = "Air-Scent Certification", IssuingBody = "NASAR", Subject = CertSubject.Animal, IssuedOn = DateTime.Today.AddMonths(-10), ExpiresOn = DateTime.Today.AddMonths(14) },
                new AnimalCertification { Name = "Handler Field Certification", IssuingBody = "NASAR", Subject = CertSubject.Handler, IssuedOn = DateTime.Today.AddMonths(-20), ExpiresOn = DateTime.Today.AddDays(20) },
            },
            TrainingLogs =
            {
                new AnimalTrainingLog { Date = DateTime.Today.AddDays(-12), SessionType = "Air-Scent", DurationHours = 2.5, Location = "Basin Loop", Evaluation = "Pass", Notes = "Strong alerts on 3 of 3 subjects." },
                new AnimalTrainingLog { Date = DateTime.Today.AddDays(-5), SessionType = "Area Search", DurationHours = 3, Location = "County Fairgrounds", Evaluation = "Pass" },
                new AnimalTrainingLog { Date = DateTime.Today.AddDays(-2), SessionType = "Obedience", DurationHours = 1, Location = "Station 1" },
            },
            Deployments =
            {
                new AnimalDeployment { Date = DateTime.Today.AddDays(-20), Summary = "Overdue hiker — Eagle Ridge", Hours = 5, Notes = "Assisted grid search; no find (subject self-recovered)." },
            },
            HealthRecords =
            {
                new AnimalHealthRecord { Date = DateTime.Today.AddMonths(-11), Type = HealthRecordType.Vaccination, Description = "Rabies (3-yr)", Provider = "Cascade Vet", NextDueOn = DateTime.Today.AddDays(-5) },
                new AnimalHealthRecord { Date = DateTime.Today.AddMonths(-2), Type = HealthRecordType.Exam, Description = "Annual wellness exam — healthy", Provider = "Cascade Vet" },
            },
        };

        // The second seed animal is equine and falls back to index 0 when no member's position
        // mentions "Field".
        yield return new Animal
        {
            Name = "Ranger",
            Type = AnimalType.Equine,
            Breed = "Quarter Horse",
            DateOfBirth = DateTime.Today.AddYears(-9),
            HandlerMemberId = Pick("Field", 0),
            Status = AnimalStatus.Active,
            Notes = "Steady mounted-search horse; good on technical terrain.",
            Certifications =
            {
                new AnimalCertification { Name = "Mounted SAR (ASTM F32)", IssuingBody = "State Mounted SAR", Subject = CertSubject.Animal, IssuedOn = DateTime.Today.AddMonths(-6), ExpiresOn = DateTime.Today.AddMonths(18) },
            },
            TrainingLogs =
            {
                new AnimalTrainingLog { Date = DateTime.Today.AddDays(-9), SessionType = "Desensitization", DurationHours = 2, Location = "Arena", Evaluation = "Needs work", Notes = "Reactive to helicopter audio; continue exposure." },
                new AnimalTrainingLog { Date = DateTime.Today.AddDays(-3), SessionType = "Trail & Terrain", DurationHours = 3.5, Location = "Ridge Trail", Evaluation = "Pass" },
            },
            HealthRecords =
            {
                new AnimalHealthRecord { Date = DateTime.Today.AddMonths(-1), Type = HealthRecordType.Farrier, Description = "Trim & shoe", Provider = "J. Farrier", NextDueOn = DateTime.Today.AddDays(25) },
            },
        };
    }
}
