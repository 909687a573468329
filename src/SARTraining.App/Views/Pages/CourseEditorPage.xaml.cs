/*
 * Course editor view that loads its markup, then sets the supplied CourseEditorViewModel as the
 * DataContext for its bindings.
 */
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class CourseEditorPage : Page
{
    public CourseEditorPage(CourseEditorViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
