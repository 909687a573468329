namespace SARTraining.Core.Models;

/// <summary>The three states a search resource (team/animal/pool item) can be in for deployment.</summary>
public enum ResourceReadiness
{
    /// <summary>
    /// Available is first, so it is the default value.
    /// </summary>
    Available,
    Committed,
    OutOfService
}
