namespace SARTraining.Core.Models;

/// <summary>
/// What an availability block represents. <see cref="Unavailable"/>, <see cref="Vacation"/>,
/// <see cref="Work"/>, and <see cref="Medical"/> mark a member/animal as unavailable;
/// <see cref="Limited"/> restricts a specific function without ruling out other deployments;
/// <see cref="Available"/> is an explicit "I'm free / OK to call" marker.
/// </summary>
public enum AvailabilityKind
{
    /// <summary>
    /// Only Limited and Available leave the owner deployable.
    /// </summary>
    Unavailable,
    Vacation,
    Work,
    Medical,
    Limited,
    Available
}
