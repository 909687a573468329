using System.Windows;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views;

/// <summary>
/// Sign-in, or on the first run the administrator account's creation. Closes with
/// <c>DialogResult = true</c> only when the view model accepts; closing it otherwise ends the program.
/// </summary>
public partial class LoginWindow : Window
{
    private readonly LoginViewModel _viewModel;

    public LoginWindow(LoginViewModel viewModel)
    {
        _viewModel = viewModel;
        InitializeComponent();
        DataContext = viewModel;
    }

    /// <summary>PasswordBox values are not bindable, so they are read here and handed to the view model.</summary>
    private void OnSubmit(object sender, RoutedEventArgs e)
    {
        if (_viewModel.Submit(PasswordInput.Password, ConfirmInput.Password)) DialogResult = true;
    }
}
