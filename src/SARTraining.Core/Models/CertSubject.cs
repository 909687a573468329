namespace SARTraining.Core.Models;

/// <summary>
/// Animal certifications and handler certifications are different, independently-authored items.
/// </summary>
public enum CertSubject
{
    /// <summary>
    /// Certifications for an animal and for its handler are kept apart.
    /// </summary>
    Animal,
    Handler
}
