using System.Windows;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views;

/// <summary>
/// The licence agreement, shown at start-up until it has been accepted. Continuing records the
/// acceptance and closes with <c>DialogResult = true</c>; closing it otherwise ends the program.
/// </summary>
public partial class EulaWindow : Window
{
    private readonly EulaViewModel _viewModel;

    public EulaWindow(EulaViewModel viewModel)
    {
        _viewModel = viewModel;
        InitializeComponent();
        DataContext = viewModel;
    }

    private void OnContinue(object sender, RoutedEventArgs e)
    {
        if (!_viewModel.Accepted) return;
        EulaAcceptance.Accept();
        DialogResult = true;
    }
}
