using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Typed resource inventory and resource requests.
/// </summary>
public interface IResourceManagementService
{
    /// <summary>Inventory items.</summary>
    IReadOnlyList<TypedResource> GetInventory();
    /// <summary>
    /// Saving with an existing id replaces that resource.
    /// </summary>
    void SaveResource(TypedResource resource);
    void DeleteResource(Guid id);

    IReadOnlyList<ResourceRequest> GetRequests();
    /// <summary>
    /// Saving with an existing id replaces that request.
    /// </summary>
    void SaveRequest(ResourceRequest request);
    void DeleteRequest(Guid id);

    /// <summary>The next sequential request number.</summary>
    string NextRequestNumber();

    /// <summary>The NIMS resource reference definitions, read-only.</summary>
    IReadOnlyList<NimsResourceDefinition> ReferenceDefinitions();
}
