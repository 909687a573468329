/*
 * Lists courses from the authoring service and sets the shell's section title and subtitle when it
 * is constructed. Create and edit go to the navigation service's course editor. Delete goes
 * through the service and then rebuilds the list from its Courses.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>The Course Builder list. Course editing is opened through <see cref="INavigationService"/>; this
/// page just lists courses and opens/creates/deletes them.</summary>
public partial class AuthoringViewModel : ObservableObject
{
    private readonly IAuthoringService _authoring;
    private readonly INavigationService _nav;

    public ObservableCollection<Course> Courses { get; } = new();

    public AuthoringViewModel(IAuthoringService authoring, INavigationService nav, MainWindowViewModel shell)
    {
        _authoring = authoring;
        _nav = nav;
        // The shell heading is set only here, each time this page is constructed.
        shell.CurrentSection = "Course Builder";
        shell.CurrentSectionSubtitle = "Create and edit courses, lessons, and quizzes";
        Reload();
    }

    private void Reload()
    {
        Courses.Clear();
        foreach (var c in _authoring.Courses) Courses.Add(c);
    }

    [RelayCommand]
    private void NewCourse() => _nav.OpenCourseEditor(_authoring.CreateCourse());

    [RelayCommand]
    private void EditCourse(Course? course)
    {
        if (course != null) _nav.OpenCourseEditor(course);
    }

    [RelayCommand]
    private void DeleteCourse(Course? course)
    {
        if (course is null) return;
        _authoring.DeleteCourse(course);
        // Rebuilds from the service rather than removing the row locally, so the list matches the
        // service's Courses.
        Reload();
    }
}
