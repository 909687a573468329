/*
 * Course list view that loads its markup and binds it to the CoursesViewModel passed to the
 * constructor.
 */
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class CoursesPage : Page
{
    public CoursesPage(CoursesViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
