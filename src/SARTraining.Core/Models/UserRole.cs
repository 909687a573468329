namespace SARTraining.Core.Models;

/// <summary>Access tiers, most to least privileged.</summary>
public enum UserRole
{
    /// <summary>
    /// Members are declared in privilege order, so comparisons rely on it.
    /// </summary>
    Administrator,
    Coordinator,
    Instructor,
    Member,
    ReadOnly
}
