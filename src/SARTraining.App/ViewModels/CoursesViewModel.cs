/*
 * Builds the course catalogue screen from display cards. Each card joins one course with the
 * current user's enrollment, if there is one. The card's labels and flags come from the
 * enrollment's status, and a missing enrollment counts as not started at 0%. `CoursesViewModel`
 * builds all its lists and `Has` flags once, in its constructor, and never rebuilds them. Opening
 * a card passes its course to navigation.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Wraps a course and an optional enrollment for display; every property is computed on each read
/// from these two.
/// </summary>
public class CourseCardViewModel
{
    private readonly Course _course;
    private readonly Enrollment? _enrollment;

    public CourseCardViewModel(Course course, Enrollment? enrollment)
    {
        _course = course;
        _enrollment = enrollment;
    }

    public Course Course => _course;
    public string Title => _course.Title;
    public string Subtitle => _course.Subtitle;
    public string Category => _course.Category;
    public string Glyph => _course.Glyph;
    public string AccentColor => _course.AccentColor;
    public string LevelLabel => _course.Level.ToString();
    public int LessonCount => _course.LessonCount;
    public int EstimatedMinutes => _course.EstimatedMinutes;
    public string MetaLabel => $"{LessonCount} lessons · {EstimatedMinutes} min";

    public bool IsEnrolled => _enrollment is not null;
    public int ProgressPercent => _enrollment?.PercentComplete ?? 0;
    public ProgressStatus Status => _enrollment?.Status ?? ProgressStatus.NotStarted;

    /// <summary>
    /// InProgress shows "Continue" and Completed shows "Review". Any other status, including a
    /// missing enrollment, shows "Start".
    /// </summary>
    public string ActionLabel => Status switch
    {
        ProgressStatus.InProgress => "Continue",
        ProgressStatus.Completed => "Review",
        _ => "Start"
    };

    /// <summary>
    /// For example, an in-progress enrollment at 40 shows "40% complete".
    /// </summary>
    public string StatusLabel => Status switch
    {
        ProgressStatus.InProgress => $"{ProgressPercent}% complete",
        ProgressStatus.Completed => "Completed",
        _ => "Not started"
    };

    public bool ShowProgress => Status == ProgressStatus.InProgress;
}

public partial class CoursesViewModel : ObservableObject
{
    private readonly INavigationService _nav;

    public CoursesViewModel(ICourseService courses, IUserService userService, INavigationService nav)
    {
        _nav = nav;

        var user = userService.GetCurrentUser();
        // Makes one enrollment lookup per course for the current user.
        var all = courses.GetAllCourses()
            .Select(c => new CourseCardViewModel(c, courses.GetEnrollment(user.Id, c.Id)))
            .ToList();

        AllCourses = new ObservableCollection<CourseCardViewModel>(all);
        // Takes the same card objects as `AllCourses`, keeping only in-progress ones with the
        // highest percent first. For example, cards at 20% and 75% are listed as 75%, then 20%.
        InProgress = new ObservableCollection<CourseCardViewModel>(
            all.Where(c => c.Status == ProgressStatus.InProgress).OrderByDescending(c => c.ProgressPercent));
        // These cards get a null enrollment, so they show "Start" and "Not started" even for a
        // course the user is enrolled in.
        Recommended = new ObservableCollection<CourseCardViewModel>(
            courses.GetRecommendedCourses(user.Id).Select(c => new CourseCardViewModel(c, null)));

        // These are plain values set once here and never raise change notifications.
        HasInProgress = InProgress.Count > 0;
        HasRecommended = Recommended.Count > 0;
    }

    public ObservableCollection<CourseCardViewModel> AllCourses { get; }
    public ObservableCollection<CourseCardViewModel> InProgress { get; }
    public ObservableCollection<CourseCardViewModel> Recommended { get; }
    public bool HasInProgress { get; }
    public bool HasRecommended { get; }

    [RelayCommand]
    private void OpenCourse(CourseCardViewModel card)
    {
        if (card is not null) _nav.OpenCourse(card.Course);
    }
}
