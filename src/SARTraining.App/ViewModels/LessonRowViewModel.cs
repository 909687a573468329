using SARTraining.Core.Models;

namespace SARTraining.App.ViewModels;

/// <summary>One lesson in the course detail's list, marked completed or current for the learner.</summary>
public class LessonRowViewModel
{
    public LessonRowViewModel(Lesson lesson, bool isCompleted, bool isCurrent)
    {
        Lesson = lesson;
        IsCompleted = isCompleted;
        IsCurrent = isCurrent;
    }

    public Lesson Lesson { get; }
    public bool IsCompleted { get; }
    public bool IsCurrent { get; }
    public string Title => Lesson.Title;
    public string Summary => Lesson.Summary;
    public string OrderLabel => $"Lesson {Lesson.Order}";
    public string MinutesLabel => $"{Lesson.EstimatedMinutes} min";

    /// <summary>"Completed", "Continue" for the current lesson, else "Start".</summary>
    public string StatusLabel => IsCompleted ? "Completed" : IsCurrent ? "Continue" : "Start";
}
