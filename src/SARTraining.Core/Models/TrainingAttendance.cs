namespace SARTraining.Core.Models;

/// <summary>One member's participation in a training session.</summary>
public class TrainingAttendance
{
    public Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>
    /// Links to the member record; MemberName is only a copy for display.
    /// </summary>
    public Guid MemberId { get; set; }

    /// <summary>Hours the member trained this session.</summary>
    public double Hours { get; set; }

    /// <summary>Display snapshot; the member record stays the source of truth.</summary>
    public string? MemberName { get; set; }
}
