namespace SARTraining.Core.Models;

/// <summary>Why a drone went up.</summary>
public enum FlightPurpose
{
    /// <summary>
    /// Other is the catch-all for flights not listed.
    /// </summary>
    Search,
    Mapping,
    Overwatch,
    Recon,
    Training,
    Maintenance,
    Other,
    Damage
}
