namespace SARTraining.Core.Models;

/// <summary>
/// One member's enrollment in one course — who, which course, binary-per-section progress state (not a
/// scored quiz result), when they last touched it, and where they left off.
/// </summary>
public class Enrollment
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid UserId { get; set; }
    public Guid CourseId { get; set; }

    /// <summary>
    /// Status is stored separately from Progress and CompletedLessonIds, and nothing in this class
    /// derives one from the others. PercentComplete rounds Progress, so 0.666 shows as 67.
    /// </summary>
    public ProgressStatus Status { get; set; } = ProgressStatus.NotStarted;
    /// <summary>0–1, not 0–100 — <see cref="PercentComplete"/> scales it for display.</summary>
    public double Progress { get; set; }
    public DateTime? LastAccessed { get; set; }
    /// <summary>Ids of the lessons completed in this course; set membership = "done".  Not a scored grade.</summary>
    public HashSet<Guid> CompletedLessonIds { get; set; } = new();

    public Guid? CurrentLessonId { get; set; }
    public Guid? CurrentSectionId { get; set; }

    /// <summary>Whole-number percent for display — rounds once, here, so <see cref="Progress"/> stays the
    /// canonical 0–1 value and nothing else has to remember to.</summary>
    public int PercentComplete => (int)Math.Round(Progress * 100.0);
}
