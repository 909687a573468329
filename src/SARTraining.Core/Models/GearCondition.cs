namespace SARTraining.Core.Models;

/// <summary>How well a pool item has held up.</summary>
public enum GearCondition
{
    /// <summary>
    /// Listed from best to worst condition.
    /// </summary>
    New,
    Good,
    Fair,
    Poor,
    Unserviceable
}
