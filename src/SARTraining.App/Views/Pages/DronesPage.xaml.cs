/*
 * Drone list view that loads its markup and binds it to the DronesViewModel it is given.
 */
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class DronesPage : Page
{
    public DronesPage(DronesViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
