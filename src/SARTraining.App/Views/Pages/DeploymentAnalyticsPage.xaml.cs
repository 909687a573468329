/*
 * Deployment analytics view that loads its markup and sets the given view model, named by its full
 * namespace, as the page's DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace SARTraining.App.Views.Pages;

public partial class DeploymentAnalyticsPage : Page
{
    public DeploymentAnalyticsPage(SARTraining.App.ViewModels.DeploymentAnalyticsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
