namespace SARTraining.Core.Models;

/// <summary>A certification the learner earned, identified by its certificate number.</summary>
public class Certification
{
    public string Name { get; set; } = string.Empty;
    public string IssuingBody { get; set; } = string.Empty;

    /// <summary>Printed certificate number, e.g. "WFA-33917".</summary>
    public string CertificateId { get; set; } = string.Empty;
    public DateTime IssuedOn { get; set; } = DateTime.Today;

    /// <summary>A missing value means the certification doesn't expire.</summary>
    public DateTime? ExpiresOn { get; set; }

    /// <summary>Days until <see cref="ExpiresOn"/>; null when it doesn't expire, negative once expired.</summary>
    public int? DaysUntilExpiration => ExpiresOn is { } d ? (int)Math.Ceiling((d - DateTime.Today).TotalDays) : null;

    /// <summary>Computed from the expiry with the same 30-day window as <see cref="Credential.Status"/>.</summary>
    public CertificationStatus Status => DaysUntilExpiration switch
    {
        null => CertificationStatus.Active,
        < 0 => CertificationStatus.Expired,
        <= 30 => CertificationStatus.ExpiringSoon,
        _ => CertificationStatus.Active
    };
}
