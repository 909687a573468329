namespace SARTraining.Core.Services;

public interface ICredentialRepository
{
    IReadOnlyList<Credential> GetForOwner(string ownerType, Guid ownerId);

    /// <summary>Every credential across every owner — Compliance console's expiration sweep.</summary>
    IReadOnlyList<Credential> GetAllWithExpiry();
    void Add(Credential credential);
    void Update(Credential credential);
    /// <summary>
    /// Removes the credential by id.
    /// </summary>
    void Delete(Guid id);
}
