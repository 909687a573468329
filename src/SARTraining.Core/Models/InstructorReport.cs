using System;
using System.Collections.Generic;

namespace SARTraining.Core.Models;

/// <summary>Enrollment + completion stats for one course, across the org's roster.</summary>
public class CourseStat
{
    public string Course { get; init; } = string.Empty;
    /// <summary>
    /// Learner count for this course, which the percentages below are taken against.
    /// </summary>
    public int Enrolled { get; init; }
    /// <summary>Share of learners who've finished all the lessons, 0-100.</summary>
    public int CompletionPercent { get; init; }
    /// <summary>Average graded quiz score across all of this course's learners, 0-100.</summary>
    public int AverageScore { get; init; }
    /// <summary>Color for the little progress bar next to the course name.</summary>
    public string AccentColor { get; init; } = "#2F6FED";
}

/// <summary>A quiz question the org as a whole has gotten wrong the most.</summary>
public class MissedQuestionStat
{
    public string Question { get; init; } = string.Empty;
    public string Lesson { get; init; } = string.Empty;
    /// <summary>Miss rate across every learner's attempts at this question, 0-100.</summary>
    public int MissPercent { get; init; }
}

/// <summary>
/// Everything the instructor report needs, computed from progress/quiz data across the whole
/// roster. Plain data.
/// </summary>
public class InstructorReport
{
    public string Organization { get; init; } = string.Empty;
    /// <summary>
    /// Stamped with local time when the report object is built.
    /// </summary>
    public DateTime GeneratedOn { get; init; } = DateTime.Now;
    public int ActiveLearners { get; init; }
    /// <summary>
    /// Whole-number percent on the same 0-100 scale as the per-course CompletionPercent.
    /// </summary>
    public int AverageCompletion { get; init; }
    public int AverageScore { get; init; }
    /// <summary>Certifications expiring and due for a refresher.</summary>
    public int CertsExpiring { get; init; }
    public IReadOnlyList<CourseStat> Courses { get; init; } = new List<CourseStat>();
    /// <summary>
    /// Starts empty, so a roster with no quiz attempts renders an empty list rather than null.
    /// </summary>
    public IReadOnlyList<MissedQuestionStat> MissedQuestions { get; init; } = new List<MissedQuestionStat>();
}
