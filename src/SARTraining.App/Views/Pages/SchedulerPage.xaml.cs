/*
 * Loads its XAML, then makes the supplied SchedulerViewModel the DataContext its bindings read.
 */
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class SchedulerPage : Page
{
    public SchedulerPage(SchedulerViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
