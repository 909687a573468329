namespace SARTraining.Core.Models;

/// <summary>
/// A member's service recognition: tenure, lifetime hours, awards, the milestone badges earned and
/// what comes next.
/// </summary>
public class RecognitionRow
{
    public Guid MemberId { get; set; }
    public string MemberName { get; set; } = string.Empty;
    public string Initials { get; set; } = string.Empty;
    public int TenureYears { get; set; }
    public double LifetimeHours { get; set; }
    public int AwardCount { get; set; }

    /// <summary>Highest service-years milestone reached, or null.</summary>
    public string? ServiceBadge { get; set; }

    /// <summary>Highest lifetime-hours milestone reached, or null.</summary>
    public string? HoursBadge { get; set; }
    public string NextUp { get; set; } = string.Empty;

    /// <summary>True when a next milestone is close.</summary>
    public bool Approaching { get; set; }
}
