/*
 * Holds one course open for editing and keeps a sorted, bindable copy of its lessons. The course
 * is fixed once, in the constructor. Each lesson command first changes the course through the
 * authoring service and then rebuilds `Lessons` from `Course.Lessons`, so the list shows the
 * service's result, not local edits. Save writes the changes through the authoring service and
 * records the time it ran.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class CourseEditorViewModel : ObservableObject
{
    private readonly IAuthoringService _authoring;
    private readonly INavigationService _nav;

    public CourseEditorViewModel(INavigationService nav, IAuthoringService authoring, MainWindowViewModel shell)
    {
        _nav = nav;
        _authoring = authoring;

        // The course is chosen in order: the pending course from navigation, then the first
        // authored course, then a new empty `Course`. For example, with no pending course and no
        // authored courses, the editor works on a blank course.
        Course = nav.PendingCourse
                 ?? authoring.Courses.FirstOrDefault()
                 ?? new Course();

        shell.CurrentSection = "Edit Course";
        // The title string is read once here, so a title changed later in the editor is not passed
        // to the shell.
        shell.CurrentSectionSubtitle = Course.Title;

        ReloadLessons();
    }

    public Course Course { get; }
    public CourseLevel[] Levels { get; } = Enum.GetValues<CourseLevel>();
    public ObservableCollection<Lesson> Lessons { get; } = new();

    [ObservableProperty]
    private string _saveStatus = string.Empty;

    private void ReloadLessons()
    {
        Lessons.Clear();
        // Sorting by `Order` here makes list position follow the stored order after add, delete or
        // move.
        foreach (var l in Course.Lessons.OrderBy(l => l.Order)) Lessons.Add(l);
    }

    [RelayCommand]
    private void AddLesson()
    {
        var lesson = _authoring.AddLesson(Course);
        // Reloading before navigating means the new lesson is already in the list.
        ReloadLessons();
        _nav.OpenLessonEditor(Course, lesson);
    }

    [RelayCommand]
    private void EditLesson(Lesson lesson)
    {
        if (lesson is not null) _nav.OpenLessonEditor(Course, lesson);
    }

    [RelayCommand]
    private void DeleteLesson(Lesson lesson)
    {
        if (lesson is null) return;
        _authoring.DeleteLesson(Course, lesson);
        ReloadLessons();
    }

    [RelayCommand]
    private void MoveUp(Lesson lesson)
    {
        if (lesson is null) return;
        // A delta of -1 moves the lesson one place toward the front; the authoring service decides
        // what happens at either end.
        _authoring.MoveLesson(Course, lesson, -1);
        ReloadLessons();
    }

    [RelayCommand]
    private void MoveDown(Lesson lesson)
    {
        if (lesson is null) return;
        _authoring.MoveLesson(Course, lesson, 1);
        ReloadLessons();
    }

    [RelayCommand]
    private void Save()
    {
        _authoring.Save();
        // The `t` format gives a short time in the current culture.
        SaveStatus = $"Saved at {DateTime.Now:t}";
    }

    [RelayCommand]
    private void Back() => _nav.OpenAuthoring();
}
