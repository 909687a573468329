namespace SARTraining.Data;

/// <summary>Single row (Id = 1) holding the organization profile as JSON.</summary>
public class OrganizationProfileEntity
{
    public int Id { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>Single row (Id = 1) holding all report templates as one JSON array.</summary>
public class ReportTemplatesEntity
{
    public int Id { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>Single row (Id = 1) holding the PHI key salts and wrapped keys.</summary>
public class PhiConfigEntity
{
    public int Id { get; set; }
    public string SaltPass { get; set; } = "";
    public string SaltRecovery { get; set; } = "";
    public string WrappedByPass { get; set; } = "";
    public string WrappedByRecovery { get; set; } = "";
}

/// <summary>Volunteer hours logged by a member.</summary>
public class VolunteerHourEntryEntity
{
    public Guid Id { get; set; }
    public Guid MemberId { get; set; }
    public DateTime Date { get; set; }
    public string Category { get; set; } = "";
    public double Hours { get; set; }
    public string Notes { get; set; } = "";
}

/// <summary>An award given to a member.</summary>
public class AwardEntity
{
    public Guid Id { get; set; }
    public Guid MemberId { get; set; }
    public string Title { get; set; } = "";
    public DateTime Date { get; set; }
    public string Category { get; set; } = "";
    public string Notes { get; set; } = "";
}

/// <summary>A meeting stored as JSON, with its date as its own column.</summary>
public class MeetingEntity
{
    public Guid Id { get; set; }
    public DateTime Date { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>A member's dues for one year.</summary>
public class DuesRecordEntity
{
    public Guid Id { get; set; }
    public Guid MemberId { get; set; }
    public int Year { get; set; }
    public decimal Amount { get; set; }
    /// <summary>DuesStatus as int.</summary>
    public int Status { get; set; }
    public DateTime? DatePaid { get; set; }
    public string Method { get; set; } = "";
    public string Notes { get; set; } = "";
}

/// <summary>A donation received by the team.</summary>
public class DonationEntity
{
    public Guid Id { get; set; }
    public string DonorName { get; set; } = "";
    /// <summary>DonorType as int.</summary>
    public int DonorType { get; set; }
    public decimal Amount { get; set; }
    public DateTime Date { get; set; }
    /// <summary>DonationKind as int.</summary>
    public int Kind { get; set; }
    public string Fund { get; set; } = "";
    public bool Acknowledged { get; set; }
    public string Notes { get; set; } = "";
}
