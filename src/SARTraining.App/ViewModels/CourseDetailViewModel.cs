/*
 * Builds the read-only detail screen for one course. The constructor takes the course from the
 * navigation service's pending course, falling back to the first course, and looks up the current
 * user's enrollment. It copies course fields into display properties, sets the shell's section
 * header, builds ordered lesson rows flagged as completed or current, and picks the lesson to
 * resume. Two commands pass a chosen lesson back to navigation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using System.Collections.ObjectModel;

namespace SARTraining.App.ViewModels;

public partial class CourseDetailViewModel : ObservableObject
{
    private readonly INavigationService _nav;
    private readonly Course _course;
    private readonly Lesson? _resumeLesson;

    public CourseDetailViewModel(INavigationService nav, ICourseService courses, IUserService users, MainWindowViewModel shell)
    {
        _nav = nav;
        // First() throws if the service returns no courses and no course is pending.
        _course = nav.PendingCourse ?? courses.GetAllCourses().First();
        var user = users.GetCurrentUser();
        var enrollment = courses.GetEnrollment(user.Id, _course.Id);

        Title = _course.Title;
        Subtitle = _course.Subtitle;
        Description = _course.Description;
        Category = _course.Category;
        Glyph = _course.Glyph;
        AccentColor = _course.AccentColor;
        LevelLabel = _course.Level.ToString();
        MetaLabel = $"{_course.LessonCount} lessons · {_course.EstimatedMinutes} min";
        ProgressPercent = enrollment?.PercentComplete ?? 0;

        shell.CurrentSection = _course.Title;
        shell.CurrentSectionSubtitle = _course.Subtitle;

        // Without an enrollment this is an empty set, so every lesson counts as not completed and
        // none is current.
        var completed = enrollment?.CompletedLessonIds ?? new HashSet<Guid>();
        var currentId = enrollment?.CurrentLessonId;
        Lessons = new ObservableCollection<LessonRowViewModel>(
            _course.Lessons.OrderBy(l => l.Order).Select(l => new LessonRowViewModel(
                l,
                isCompleted: completed.Contains(l.Id),
                isCurrent: l.Id == currentId)));

        // The resume target is the enrollment's current lesson, else the lowest-Order incomplete
        // lesson, else the first stored lesson. For example, with Orders 1, 2, 3, lesson 1
        // completed and no current id, lesson 2 is chosen. It is null only when the course has no
        // lessons.
        _resumeLesson = _course.Lessons.FirstOrDefault(l => l.Id == currentId)
                        ?? _course.Lessons.OrderBy(l => l.Order).FirstOrDefault(l => !completed.Contains(l.Id))
                        ?? _course.Lessons.FirstOrDefault();
        // A null or zero Progress gives "Start course".
        PrimaryActionLabel = (enrollment?.Progress ?? 0) > 0 ? "Resume course" : "Start course";
    }

    public string Title { get; }
    public string Subtitle { get; }
    public string Description { get; }
    public string Category { get; }
    public string Glyph { get; }
    public string AccentColor { get; }
    public string LevelLabel { get; }
    public string MetaLabel { get; }
    public int ProgressPercent { get; }
    public string PrimaryActionLabel { get; }
    public ObservableCollection<LessonRowViewModel> Lessons { get; }

    [RelayCommand]
    private void OpenLesson(LessonRowViewModel row)
    {
        // A null command parameter is ignored.
        if (row == null) return;
        _nav.OpenLesson(_course, row.Lesson);
    }

    [RelayCommand]
    private void PrimaryAction()
    {
        // Does nothing when the course has no lessons.
        if (_resumeLesson != null) _nav.OpenLesson(_course, _resumeLesson);
    }
}
