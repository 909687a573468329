/*
 * Course detail view bound to a CourseDetailViewModel; its one handler turns a mouse click on a
 * lesson row into the view model's open-lesson command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class CourseDetailPage : Page
{
    public CourseDetailPage(CourseDetailViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }

    private void LessonRow_Click(object sender, MouseButtonEventArgs e)
    {
        // Runs only when the clicked element is bound to a LessonRowViewModel, the page is still
        // bound to a CourseDetailViewModel, and CanExecute accepts that lesson; otherwise the
        // click is ignored.
        if (sender is FrameworkElement fe &&
            fe.DataContext is LessonRowViewModel lesson &&
            DataContext is CourseDetailViewModel vm &&
            vm.OpenLessonCommand.CanExecute(lesson))
        {
            vm.OpenLessonCommand.Execute(lesson);
        }
    }
}
