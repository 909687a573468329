namespace SARTraining.Core.Models;

/// <summary>
/// Explicit numbers pin each member's stored value. Credential.Status never yields Pending, so that
/// value can only be set from elsewhere. NotEarned covers certifications never achieved.
/// </summary>
public enum CertificationStatus { Active = 0, ExpiringSoon = 1, Expired = 2, Pending = 3, NotEarned = 4 }
