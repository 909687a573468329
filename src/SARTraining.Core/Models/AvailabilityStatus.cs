namespace SARTraining.Core.Models;

/// <summary>Used to filter notifications so off-duty members are not contacted by default.</summary>
public enum AvailabilityStatus
{
    /// <summary>
    /// Listed from most to least reachable.
    /// </summary>
    Available,
    OnCall,
    OutOfTown,
    Unavailable
}
