namespace SARTraining.Core.Models;

/// <summary>Where a resource is in its assignment lifecycle.</summary>
public enum AssignmentStatus
{
    /// <summary>
    /// Listed in lifecycle order, from planning through completion.
    /// </summary>
    Planned,
    Assigned,
    InProgress,
    Complete
}
