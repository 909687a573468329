namespace SARTraining.Core.Models;

/// <summary>A lesson the learner recently opened, for the "continue where you left off" list.</summary>
public class ActivityItem
{
    public Guid CourseId { get; set; }
    public Guid LessonId { get; set; }
    public string CourseTitle { get; set; } = string.Empty;
    public string LessonTitle { get; set; } = string.Empty;
    public string Glyph { get; set; } = string.Empty;
    public DateTime ViewedAt { get; set; }
}
