/*
 * Shows the alerts page, with its bindings resolved against the injected view model.
 */
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class AlertsPage : Page
{
    public AlertsPage(AlertsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
