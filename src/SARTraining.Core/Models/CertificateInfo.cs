namespace SARTraining.Core.Models;

/// <summary>What a course certificate shows.</summary>
public class CertificateInfo
{
    public string RecipientName { get; set; } = string.Empty;
    public string CourseTitle { get; set; } = string.Empty;
    public double Hours { get; set; }

    /// <summary>The certification's printed number, e.g. "WFA-33917".</summary>
    public string CertificateNumber { get; set; } = string.Empty;
    public DateTime IssuedOn { get; set; }

    /// <summary>A missing value means the certificate doesn't expire.</summary>
    public DateTime? ExpiresOn { get; set; }
    public string IssuingBody { get; set; } = string.Empty;
}
