namespace SARTraining.Core.Models;

/// <summary>
/// A unit training course — sections-only structure with binary per-section progress (no scored quizzes).
/// </summary>
public class Course
{
    public Guid Id { get; init; } = Guid.NewGuid();

    public string Title { get; set; } = string.Empty;

    public string Subtitle { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public CourseLevel Level { get; set; } = CourseLevel.Fundamentals;

    /// <summary>Multi-select — the roles this course targets.</summary>
    public List<LearnerRole> TargetRoles { get; set; } = new();

    /// <summary>Free-text grouping category.</summary>
    public string Category { get; set; } = string.Empty;

    /// <summary>
    /// These are the defaults when a course is created without its own colour and glyph.
    /// </summary>
    public string AccentColor { get; set; } = "#2D9CDB";
    public string Glyph { get; set; } = "🧭";

    /// <summary>Name of the certification this course grants — blank means a course with no
    /// credential side-effect.</summary>
    public string? GrantsCertification { get; set; }

    /// <summary>
    /// EstimatedMinutes and LessonCount are read live from this list, so an empty course totals 0
    /// minutes and 0 lessons.
    /// </summary>
    public List<Lesson> Lessons { get; set; } = new();

    /// <summary>Computed sum of each lesson's own <see cref="Lesson.EstimatedMinutes"/>, not free-typed.</summary>
    public int EstimatedMinutes => Lessons.Sum(l => l.EstimatedMinutes);
    public int LessonCount => Lessons.Count;
}
