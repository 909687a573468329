namespace SARTraining.Core.Models;

/// <summary>Logistics-oriented lifecycle state of a gear item.</summary>
public enum GearStatus
{
    /// <summary>
    /// Available is first, so it is the default value.
    /// </summary>
    Available,
    Assigned,
    OutForRepair,
    Retired
}
