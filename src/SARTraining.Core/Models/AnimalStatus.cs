namespace SARTraining.Core.Models;

/// <summary>Deployment status of a search animal.</summary>
public enum AnimalStatus
{
    /// <summary>
    /// Values are ordinal; inserting a member in the middle shifts the later ones.
    /// </summary>
    Active,
    InTraining,
    Retired,
    Inactive
}
