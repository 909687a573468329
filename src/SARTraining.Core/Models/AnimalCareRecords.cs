using System.ComponentModel.DataAnnotations;

namespace SARTraining.Core.Models;

/// <summary>
/// A certification held by the handler or by an animal. A null expiry marks a credential
/// that never expires.
/// </summary>
public class AnimalCertification
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public CertSubject Subject { get; set; }
    public string Name { get; set; } = string.Empty;
    public string IssuingBody { get; set; } = string.Empty;
    public DateTime IssuedOn { get; set; } = DateTime.Today;
    public DateTime? ExpiresOn { get; set; }

    /// <summary>Whole days until expiry; negative once expired. Null when the credential never expires.</summary>
    public int? DaysUntilExpiration =>
        ExpiresOn is { } expiry ? (int)Math.Ceiling((expiry - DateTime.Today).TotalDays) : null;

    /// <summary>
    /// A credential with no expiry counts as Active; 0 to 30 days left is ExpiringSoon, so the
    /// expiry day itself is still not Expired.
    /// </summary>
    public CertificationStatus Status => DaysUntilExpiration switch
    {
        null => CertificationStatus.Active,
        < 0 => CertificationStatus.Expired,
        <= 30 => CertificationStatus.ExpiringSoon,
        _ => CertificationStatus.Active
    };
}

/// <summary>A logged training or working session between the handler and the animal.</summary>
public class AnimalTrainingLog
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public DateTime Date { get; set; } = DateTime.Today;
    public string SessionType { get; set; } = string.Empty;
    /// <summary>
    /// A new log defaults to one hour.
    /// </summary>
    public double DurationHours { get; set; } = 1;
    public string Location { get; set; } = string.Empty;
    public string Evaluation { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
}

/// <summary>A health event in the animal's record.</summary>
public class AnimalHealthRecord
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public DateTime Date { get; set; } = DateTime.Today;
    public HealthRecordType Type { get; set; } = HealthRecordType.Exam;
    public string Description { get; set; } = string.Empty;
    public string Provider { get; set; } = string.Empty;
    public DateTime? NextDueOn { get; set; }

    /// <summary>Whole days until the next scheduled event; negative once overdue. Null when nothing is scheduled.</summary>
    public int? DaysUntilDue =>
        NextDueOn is { } due ? (int)Math.Ceiling((due - DateTime.Today).TotalDays) : null;

    /// <summary>
    /// Same thresholds as certification status: past due is Overdue, within 30 days (including
    /// today) is DueSoon.
    /// </summary>
    public MaintenanceDueStatus DueStatus => DaysUntilDue switch
    {
        null => MaintenanceDueStatus.NotScheduled,
        < 0 => MaintenanceDueStatus.Overdue,
        <= 30 => MaintenanceDueStatus.DueSoon,
        _ => MaintenanceDueStatus.Ok
    };
}
