/*
 * Plain lesson data: a lesson holds a list of sections, and each section is tagged with a kind and
 * can carry text, bullet points, quiz questions and downloadable resources.
 */
using System;
using System.Collections.Generic;

namespace SARTraining.Core.Models;

public class Lesson
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Title { get; set; } = string.Empty;
    public string Summary { get; set; } = string.Empty;
    public int Order { get; set; }
    public int EstimatedMinutes { get; set; }
    public List<LessonSection> Sections { get; set; } = new();
}

public class LessonSection
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public SectionKind Kind { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
    public List<string> Bullets { get; set; } = new();
    public List<QuizQuestion> Questions { get; set; } = new();
    public List<ResourceItem> Downloads { get; set; } = new();
    /// <summary>
    /// Kept per section and never summed into the lesson's own EstimatedMinutes here; the two
    /// values are set independently.
    /// </summary>
    public int EstimatedMinutes { get; set; }
}
