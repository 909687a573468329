using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for the resource inventory and the resource request list.</summary>
public interface IResourceRepository
{
    /// <summary>
    /// The inventory and request lists are each saved whole, replacing what was stored.
    /// </summary>
    IReadOnlyList<TypedResource> GetInventory();
    void SaveInventory(IReadOnlyList<TypedResource> resources);
    IReadOnlyList<ResourceRequest> GetRequests();
    void SaveRequests(IReadOnlyList<ResourceRequest> requests);

    /// <summary>Counts inventory items.</summary>
    int InventoryCount();
}
