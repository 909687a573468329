using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Local one-row organization profile.
/// </summary>
public interface IOrganizationService
{
    /// <summary>
    /// The profile is a single local row, so there is no id.
    /// </summary>
    OrganizationProfile Get();
    void Save(OrganizationProfile profile);
}
