namespace SARTraining.Data;

/// <summary>A learner's enrollment in one course; keyed by (UserId, CourseId).</summary>
public class EnrollmentEntity
{
    public Guid UserId { get; set; }
    public Guid CourseId { get; set; }
    /// <summary>ProgressStatus as int.</summary>
    public int Status { get; set; }
    public double Progress { get; set; }
    public Guid? CurrentLessonId { get; set; }
    public DateTime? LastAccessed { get; set; }
    /// <summary>Completed lesson ids, comma-joined.</summary>
    public string CompletedLessonIds { get; set; } = "";
}

/// <summary>Gamification state of one user; keyed by UserId.</summary>
public class UserStateEntity
{
    public Guid UserId { get; set; }
    public int ExperiencePoints { get; set; }
    public int Level { get; set; }
    public int StreakDays { get; set; }
    public int WeeklyCompletedMinutes { get; set; }
}

/// <summary>Single row (Id = 1) holding the whole course catalog as JSON.</summary>
public class ContentCatalogEntity
{
    public int Id { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>A certification earned by a user; keyed by (UserId, CertificateId).</summary>
public class CertificationEntity
{
    public Guid UserId { get; set; }
    public string CertificateId { get; set; } = "";
    public string Name { get; set; } = "";
    public string IssuingBody { get; set; } = "";
    public DateTime IssuedOn { get; set; }
    public DateTime? ExpiresOn { get; set; }
}

/// <summary>Single row (Id = 1) holding the certificate template set as JSON.</summary>
public class CertTemplateEntity
{
    public int Id { get; set; }
    public string Json { get; set; } = "";
}
