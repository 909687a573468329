using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Read-only resources reference list; each source module remains the owner of
/// its items (see <see cref="ResourceItem"/>).
/// </summary>
public interface IResourceService
{
    /// <summary>
    /// Read-only: edits belong in each source module.
    /// </summary>
    IReadOnlyList<ResourceItem> GetResources();
}
