namespace SARTraining.Data;

/// <summary>An incident with responders in a child table (cascade delete).</summary>
public class IncidentEntity
{
    public Guid Id { get; set; }
    public string Number { get; set; } = "";
    public string Title { get; set; } = "";
    /// <summary>IncidentType as int.</summary>
    public int Type { get; set; }
    /// <summary>IncidentStatus as int.</summary>
    public int Status { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime? CloseTime { get; set; }
    public string LocationName { get; set; } = "";
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public string RequestingAgency { get; set; } = "";
    public string SubjectInfo { get; set; } = "";
    public string Narrative { get; set; } = "";
    public string Outcome { get; set; } = "";
    public string Weather { get; set; } = "";
    public bool IsArchived { get; set; }
    public List<IncidentResponderEntity> Responders { get; set; } = new();
}

/// <summary>A member responding to an incident.</summary>
public class IncidentResponderEntity
{
    public Guid Id { get; set; }
    public Guid IncidentId { get; set; }
    public Guid MemberId { get; set; }
    public string Role { get; set; } = "";
    public DateTime? CheckInTime { get; set; }
    public DateTime? CheckOutTime { get; set; }
    public double? Miles { get; set; }
}

/// <summary>At most one plan per incident (keyed by IncidentId), stored as JSON.</summary>
public class IncidentPlanEntity
{
    public Guid IncidentId { get; set; }
    public string Json { get; set; } = "";
}
