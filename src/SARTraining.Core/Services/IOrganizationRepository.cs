using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for the organization profile.</summary>
public interface IOrganizationRepository
{
    /// <summary>
    /// Loads the single organization profile.
    /// </summary>
    OrganizationProfile Load();
    void Save(OrganizationProfile profile);
}
