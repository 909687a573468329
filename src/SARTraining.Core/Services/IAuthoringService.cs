/*
 * Live-edit operations over the course catalog: Courses exposes the list, alongside create, delete
 * and reorder calls for courses, lessons, sections, quiz questions, options and downloads. Child
 * items are always addressed through their parent; DeleteQuestion, for example, takes both the
 * section and the question. Each Add method returns the new object for further editing, and Save
 * is a separate member.
 */
namespace SARTraining.Core.Services;

/// <summary>Live editing of course content: courses, lessons, sections, quiz questions and downloads.</summary>
public interface IAuthoringService
{
    IReadOnlyList<Course> Courses { get; }

    Course CreateCourse();
    void DeleteCourse(Course course);

    Lesson AddLesson(Course course);
    void DeleteLesson(Course course, Lesson lesson);
    void MoveLesson(Course course, Lesson lesson, int direction);

    LessonSection AddSection(Lesson lesson, SectionKind kind);
    void DeleteSection(Lesson lesson, LessonSection section);
    void MoveSection(Lesson lesson, LessonSection section, int direction);

    QuizQuestion AddQuestion(LessonSection section);
    void DeleteQuestion(LessonSection section, QuizQuestion question);
    QuizOption AddOption(QuizQuestion question);
    void RemoveOption(QuizQuestion question, QuizOption option);
    void SetCorrectOption(QuizQuestion question, QuizOption option);

    ResourceItem AddDownload(LessonSection section);
    void RemoveDownload(LessonSection section, ResourceItem item);

    void Save();
}
