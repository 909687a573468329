/*
 * Gear list view that loads its markup and binds it to the GearViewModel it is given.
 */
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class GearPage : Page
{
    public GearPage(GearViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
