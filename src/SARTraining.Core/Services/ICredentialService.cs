/*
 * Manages credentials keyed by an owner type string plus an owner Guid, and also returns every
 * credential that has an expiry.
 */
namespace SARTraining.Core.Services;

public interface ICredentialService
{
    IReadOnlyList<Credential> GetForOwner(string ownerType, Guid ownerId);
    IReadOnlyList<Credential> GetAllWithExpiry();
    void Save(Credential credential);
    void Delete(Guid id);
    Credential CreateNew(string ownerType, Guid ownerId);
}
