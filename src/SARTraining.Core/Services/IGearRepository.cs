/*
 * Storage contract for gear items: list with an archived flag that defaults to false, nullable
 * lookup by id, separate add and update, archive by id.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for the personal/small gear inventory.</summary>
public interface IGearRepository
{
    IReadOnlyList<GearItem> GetAll(bool includeArchived = false);
    GearItem? GetById(Guid id);
    void Add(GearItem item);
    void Update(GearItem item);
    void Archive(Guid id);
    int Count();
}
