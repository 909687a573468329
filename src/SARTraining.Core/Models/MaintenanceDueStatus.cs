namespace SARTraining.Core.Models;

/// <summary>Derived maintenance-schedule state, like <see cref="CertificationStatus"/> — never actively set.</summary>
public enum MaintenanceDueStatus
{
    /// <summary>
    /// NotScheduled means there is no schedule to judge against.
    /// </summary>
    NotScheduled,
    Ok,
    DueSoon,
    Overdue
}
