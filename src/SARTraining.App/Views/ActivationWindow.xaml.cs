using System.Windows;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views;

/// <summary>
/// Shown at start-up when neither a licence nor the trial makes the program usable. Closes with
/// <c>DialogResult = true</c> only once a key activates; closing it otherwise ends the program.
/// </summary>
public partial class ActivationWindow : Window
{
    private readonly ActivationViewModel _viewModel;

    public ActivationWindow(ActivationViewModel viewModel)
    {
        _viewModel = viewModel;
        InitializeComponent();
        DataContext = viewModel;
    }

    private void OnActivate(object sender, RoutedEventArgs e)
    {
        if (_viewModel.Activate()) DialogResult = true;
    }
}
