namespace SARTraining.Data;

/// <summary>A training session with member and animal attendance in child tables (cascade delete).</summary>
public class TrainingSessionEntity
{
    public Guid Id { get; set; }
    public string Title { get; set; } = "";
    public DateTime Date { get; set; }
    public string Category { get; set; } = "";
    public string TrainingCode { get; set; } = "";
    public string Location { get; set; } = "";
    public string HostingAgency { get; set; } = "";
    public double DefaultHours { get; set; }
    public string Notes { get; set; } = "";
    public bool IsArchived { get; set; }
    public List<TrainingAttendanceEntity> Attendees { get; set; } = new();
    public List<TrainingAnimalAttendanceEntity> AnimalAttendees { get; set; } = new();
}

/// <summary>A member's attendance at a session.</summary>
public class TrainingAttendanceEntity
{
    public Guid Id { get; set; }
    public Guid SessionId { get; set; }
    public Guid MemberId { get; set; }
    public double Hours { get; set; }
}

/// <summary>An animal's attendance at a session.</summary>
public class TrainingAnimalAttendanceEntity
{
    public Guid Id { get; set; }
    public Guid SessionId { get; set; }
    public Guid AnimalId { get; set; }
    public double Hours { get; set; }
}

/// <summary>A training code; retired instead of deleted.</summary>
public class TrainingCodeEntity
{
    public Guid Id { get; set; }
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
    public bool IsRetired { get; set; }
}
