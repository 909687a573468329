namespace SARTraining.Core.Services;

/// <summary>
/// Persistence for availability entries. Uses upsert-by-key rather than a strict add/update split:
/// "save this entry's current state, whether or not it already exists" is the single operation.
/// </summary>
public interface IAvailabilityRepository
{
    IReadOnlyList<AvailabilityEntry> GetAll();
    IReadOnlyList<AvailabilityEntry> GetForOwner(string ownerType, Guid ownerId);
    /// <summary>
    /// Inserts the entry or replaces the stored one with the same id.
    /// </summary>
    void Upsert(AvailabilityEntry entry);
    void Delete(Guid id);
    int Count();
}
