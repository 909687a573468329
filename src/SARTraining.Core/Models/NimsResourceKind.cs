namespace SARTraining.Core.Models;

/// <summary>Kind of resource being assigned.</summary>
public enum NimsResourceKind
{
    /// <summary>
    /// Listed from whole teams down to supplies.
    /// </summary>
    Team,
    Personnel,
    Vehicle,
    Aircraft,
    Canine,
    Equine,
    Equipment,
    Supplies
}
