namespace SARTraining.Core.Models;

public enum CertificationStatus
{
    /// <summary>
    /// Shown as a state; NotEarned covers certifications never achieved.
    /// </summary>
    Active,
    ExpiringSoon,
    Expired,
    NotEarned
}
