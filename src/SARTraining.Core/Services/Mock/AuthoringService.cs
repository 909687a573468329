/*
 * Edits the course catalog held by the store: it creates, deletes and reorders courses, lessons,
 * sections, quiz questions, options and downloads, and fills new items with placeholder text. Each
 * method changes the in-memory objects first and then calls Save, which hands off to the store's
 * SaveCatalog. The early exits in MoveLesson, MoveSection and RemoveOption return before anything
 * changes, so they do not save. Lesson order is kept in each lesson's Order number, while section
 * order is simply list position.
 */
using SARTraining.Core.Content;
using SARTraining.Core.Models;

namespace SARTraining.Core.Services.Mock;

/// <summary>
/// In-memory authoring: mutates the shared <see cref="Course"/> catalog and persists each
/// change through <see cref="MockDataStore"/> so it survives an app restart.
/// </summary>
public class AuthoringService : IAuthoringService
{
    private MockDataStore _store;

    public AuthoringService(MockDataStore store) => _store = store;

    /// <summary>
    /// Reads through to the store's Courses on every access rather than keeping its own copy of the
    /// list.
    /// </summary>
    public IReadOnlyList<Course> Courses => _store.Courses;

    public Course CreateCourse()
    {
        var course = new Course
        {
            Id = Guid.NewGuid(),
            Title = "New Course",
            Subtitle = "Add a subtitle",
            Description = "Describe what this course covers.",
            Category = "General",
            Level = CourseLevel.Fundamentals,
            AccentColor = "#2F6FED",
            Glyph = "📚",
        };
        // The starter lesson gets Order 1, the same value AddLesson would compute for an empty
        // course.
        course.Lessons.Add(ContentFactory.CreateLesson(Guid.NewGuid(), 1, "Lesson 1", "Add a summary.", 15));
        _store.Courses.Add(course);
        Save();
        return course;
    }

    public void DeleteCourse(Course course)
    {
        _store.Courses.Remove(course);
        Save();
    }

    public Lesson AddLesson(Course course)
    {
        // The next number is the highest Order plus one, not Count plus one, so existing gaps are
        // kept: orders 1, 2 and 5 give 6. The Count check is needed because Max throws on an empty
        // sequence.
        var nextOrder = course.Lessons.Count == 0 ? 1 : course.Lessons.Max(l => l.Order) + 1;
        var lesson = ContentFactory.CreateLesson(Guid.NewGuid(), nextOrder, $"Lesson {nextOrder}", "Add a summary.", 15);
        course.Lessons.Add(lesson);
        Save();
        return lesson;
    }

    public void DeleteLesson(Course course, Lesson lesson)
    {
        course.Lessons.Remove(lesson);
        // Renumber closes the gap left by the removal, so deleting the middle lesson of orders 1,
        // 2 and 3 leaves 1 and 2.
        Renumber(course);
        Save();
    }

    public void MoveLesson(Course course, Lesson lesson, int direction)
    {
        // Lessons are sorted by Order before the swap because their list position need not match
        // their Order.
        var ordered = course.Lessons.OrderBy(l => l.Order).ToList();
        var index = ordered.IndexOf(lesson);
        var target = index + direction;
        // A move of the first lesson up, a move of the last lesson down, or a lesson not in this
        // course is ignored.
        if (index < 0 || target < 0 || target >= ordered.Count) return;

        (ordered[index], ordered[target]) = (ordered[target], ordered[index]);
        // Every Order is rewritten from the new positions. With orders 1, 2 and 3, moving the
        // third lesson by -1 swaps it with the second, and both get new numbers to match.
        for (var i = 0; i < ordered.Count; i++) ordered[i].Order = i + 1;

        course.Lessons = ordered;
        Save();
    }

    public LessonSection AddSection(Lesson lesson, SectionKind kind)
    {
        var section = new LessonSection
        {
            Kind = kind,
            Title = DefaultTitle(kind),
            EstimatedMinutes = 2,
            Content = string.Empty,
        };
        lesson.Sections.Add(section);
        Save();
        return section;
    }

    public void DeleteSection(Lesson lesson, LessonSection section)
    {
        lesson.Sections.Remove(section);
        Save();
    }

    public void MoveSection(Lesson lesson, LessonSection section, int direction)
    {
        // Sections have no Order field, so only their list position changes. For a direction of ±1
        // the remove and insert act as a swap. A larger step shifts the sections in between: index
        // 0 moved by 2 lands at index 2, and the others move up by one.
        var index = lesson.Sections.IndexOf(section);
        var target = index + direction;
        if (index < 0 || target < 0 || target >= lesson.Sections.Count) return;

        lesson.Sections.RemoveAt(index);
        lesson.Sections.Insert(target, section);
        Save();
    }

    public QuizQuestion AddQuestion(LessonSection section)
    {
        var q = ContentFactory.CreateBlankQuestion();
        section.Questions.Add(q);
        Save();
        return q;
    }

    public void DeleteQuestion(LessonSection section, QuizQuestion question)
    {
        section.Questions.Remove(question);
        Save();
    }

    public ResourceItem AddDownload(LessonSection section)
    {
        var item = new ResourceItem
        {
            Title = "New resource",
            FileType = "PDF",
            SizeLabel = "0 KB",
            Kind = ResourceKind.QuickReference,
            UpdatedOn = DateTime.Today,
            Glyph = "📄",
        };
        section.Downloads.Add(item);
        Save();
        return item;
    }

    public void RemoveDownload(LessonSection section, ResourceItem item)
    {
        section.Downloads.Remove(item);
        Save();
    }

    /// <summary>
    /// A kind not listed here gets the generic title "Section".
    /// </summary>
    private static string DefaultTitle(SectionKind kind) => kind switch
    {
        SectionKind.Introduction => "Introduction",
        SectionKind.LearningObjectives => "Learning Objectives",
        SectionKind.Video => "Video Briefing",
        SectionKind.Reading => "Reading",
        SectionKind.InteractiveGraphic => "Interactive Graphic",
        SectionKind.KnowledgeCheck => "Knowledge Check",
        SectionKind.ScenarioExercise => "Scenario Exercise",
        SectionKind.Summary => "Summary",
        SectionKind.Quiz => "Quiz",
        SectionKind.DownloadResources => "Download Resources",
        _ => "Section",
    };

    public QuizOption AddOption(QuizQuestion question)
    {
        var option = new QuizOption { Text = "New option" };
        question.Options.Add(option);
        Save();
        return option;
    }

    public void RemoveOption(QuizQuestion question, QuizOption option)
    {
        if (question.Options.Count <= 2) return; // keep at least two choices
        question.Options.Remove(option);
        // If removing the option leaves CorrectOption null, the first remaining option is marked
        // correct.
        if (question.CorrectOption == null && question.Options.Count > 0)
            question.Options[0].IsCorrect = true;
        Save();
    }

    public void SetCorrectOption(QuizQuestion question, QuizOption option)
    {
        // Only the exact instance passed in becomes correct. If that option is not in the list,
        // every option ends up marked incorrect.
        foreach (var o in question.Options) o.IsCorrect = ReferenceEquals(o, option);
        Save();
    }

    public void Save() => _store.SaveCatalog();

    private static void Renumber(Course course)
    {
        // Sorts by the current Order and then assigns 1 to n, so any gaps or duplicate numbers are
        // flattened into a clean sequence.
        var ordered = course.Lessons.OrderBy(l => l.Order).ToList();
        for (var i = 0; i < ordered.Count; i++) ordered[i].Order = i + 1;
        course.Lessons = ordered;
    }
}
