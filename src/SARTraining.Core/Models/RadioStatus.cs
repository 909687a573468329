namespace SARTraining.Core.Models;

public enum RadioStatus
{
    /// <summary>Genuinely ready to go in the field.</summary>
    InService,

    /// <summary>Physically present but not yet programmed for its assigned channel/unit.</summary>
    NeedsProgramming,
    /// <summary>
    /// Only InService is ready for the field.
    /// </summary>
    InRepair,
    Spare,
    Retired,
    InUse,
    Charging
}
