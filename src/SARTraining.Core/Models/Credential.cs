namespace SARTraining.Core.Models;

/// <summary>
/// A credential/certification a member holds — whatever a certifying agency issued them (a medical
/// certification, a rope-skill card, OSHA 10, etc.) — with its issue date, optional expiration, and issuing body.
/// </summary>
public class Credential
{
    public Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>Which member this credential belongs to — a plain Guid reference.</summary>
    public Guid OwnerId { get; set; }

    /// <summary>
    /// Free text kept alongside OwnerId; it is not validated here.
    /// </summary>
    public string OwnerType { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string IssuingBody { get; set; } = string.Empty;
    /// <summary>
    /// Expiry compares by calendar day against DateTime.Today. A credential expiring today gives 0
    /// days and reads ExpiringSoon, one that expired yesterday gives -1 and reads Expired, and one
    /// 31 days out reads Active.
    /// </summary>
    public DateTime IssuedOn { get; set; } = DateTime.Today;

    /// <summary>A missing value means this credential doesn't expire.</summary>
    public DateTime? ExpiresOn { get; set; }

    public string Notes { get; set; } = string.Empty;

    /// <summary>Days until <see cref="ExpiresOn"/> — null when there's no expiration at all (a credential
    /// that doesn't expire), otherwise negative once expired.</summary>
    public int? DaysUntilExpiration => ExpiresOn is { } d ? (int)Math.Ceiling((d.Date - DateTime.Today).TotalDays) : null;

    /// <summary>At-a-glance status — purely computed off <see cref="DaysUntilExpiration"/>, never stored itself.
    /// <see cref="CertificationStatus.Pending"/> is never produced here.</summary>
    public CertificationStatus Status => DaysUntilExpiration switch
    {
        null => CertificationStatus.Active,
        < 0 => CertificationStatus.Expired,
        <= 30 => CertificationStatus.ExpiringSoon,
        _ => CertificationStatus.Active
    };
}
