using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
///   Concrete <see cref="ICredentialService"/>. Delegates persistence to
///   <see cref="ICredentialRepository"/> and adds two things the interface deliberately
///   keeps out of the UI: OwnerType discrimination and demo seeding.
/// </summary>
public class CredentialService : ICredentialService
{
    /// <summary>
    ///   The string token identifying credentials that belong to the team itself rather
    ///   than to an individual member. Pass this as <c>ownerType</c> in
    ///   <see cref="GetForOwner"/> with <c>Guid.Empty</c> as the owner id.
    /// </summary>
    public const string TeamOwnerType = "Team";

    private readonly ICredentialRepository _repo;

    /// <summary>
    ///   Constructor-seeds demo team credentials when the team bucket is empty so the
    ///   credential list is not blank on a fresh install.
    /// </summary>
    public CredentialService(ICredentialRepository repo)
    {
        _repo = repo;

        // Seed demo team credentials on first run
        if (_repo.GetForOwner(TeamOwnerType, Guid.Empty).Count == 0)
            foreach (var c in SeedTeam())
                _repo.Add(c);
    }

    #region ICredentialService

    /// <summary>
    ///   Returns credentials for the specified owner sorted soonest-expiry first, with
    ///   no-expiry credentials appended at the end (using
    ///   <see cref="DateTime.MaxValue"/> as the sort sentinel), then alphabetical by name.
    /// </summary>
    public IReadOnlyList<Credential> GetForOwner(string ownerType, Guid ownerId)
        => _repo.GetForOwner(ownerType, ownerId)
                .OrderBy(c => c.ExpiresOn ?? DateTime.MaxValue)
                .ThenBy(c => c.Name)
                .ToList();

    /// <summary>
    ///   Returns all credentials that have an expiry date set, for the caller to filter or
    ///   sort as needed.
    /// </summary>
    public IReadOnlyList<Credential> GetAllWithExpiry() => _repo.GetAllWithExpiry();

    /// <summary>
    ///   Inserts a new credential or updates an existing one. Distinguishes by checking
    ///   whether the id already exists within the same owner bucket rather than
    ///   globally — this prevents a UUID collision (astronomically unlikely, but correct
    ///   to guard against) from silently overwriting a different owner's record.
    /// </summary>
    public void Save(Credential credential)
    {
        // The existence check reads the whole list for this owner on every save and matches by id
        // only within it.
        if (_repo.GetForOwner(credential.OwnerType, credential.OwnerId).Any(c => c.Id == credential.Id))
            _repo.Update(credential);
        else
            _repo.Add(credential);
    }

    /// <summary>Deletes the credential with the specified id.</summary>
    public void Delete(Guid id) => _repo.Delete(id);

    /// <summary>
    ///   Returns a new blank credential pre-stamped with the caller's owner reference and
    ///   defaulting to <see cref="DateTime.Today"/> as its issued date.
    /// </summary>
    public Credential CreateNew(string ownerType, Guid ownerId)
        => new() { OwnerType = ownerType, OwnerId = ownerId, IssuedOn = DateTime.Today };

    #endregion

    #region Demo data

    /// <summary>
    ///   Yields demo team-level credentials for constructor seeding. Covers a range of
    ///   expiry states (valid, soon-expiring, expired) so the list is useful out of the
    ///   box without requiring an import.
    /// </summary>
    private static IEnumerable<Credential> SeedTeam()
    {
        // This expires in 20 days, giving the demo list a soon-to-expire entry.
        yield return new Credential
        {
            OwnerType = TeamOwnerType,
            Name = "NASAR Team Certification",
            IssuingBody = "NASAR",
            IssuedOn = DateTime.Today.AddMonths(-10),
            ExpiresOn = DateTime.Today.AddDays(20),
        };
        // This is valid for six more years.
        yield return new Credential
        {
            OwnerType = TeamOwnerType,
            Name = "FCC Radio License (GMRS)",
            IssuingBody = "FCC",
            IssuedOn = DateTime.Today.AddYears(-4),
            ExpiresOn = DateTime.Today.AddYears(6),
        };
        // This expired 15 days ago, so it sorts first in GetForOwner.
        yield return new Credential
        {
            OwnerType = TeamOwnerType,
            Name = "State SAR Resource Typing",
            IssuingBody = "State Emergency Management",
            IssuedOn = DateTime.Today.AddYears(-2),
            ExpiresOn = DateTime.Today.AddDays(-15),
        };
    }

    #endregion
}
