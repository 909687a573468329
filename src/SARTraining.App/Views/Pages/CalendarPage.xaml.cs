/*
 * Calendar view with no logic of its own: it loads its markup and binds it to the given
 * CalendarViewModel.
 */
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class CalendarPage : Page
{
    public CalendarPage(CalendarViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
