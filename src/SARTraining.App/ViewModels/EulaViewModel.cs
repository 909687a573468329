using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SARTraining.App.ViewModels;

/// <summary>End-User License Agreement (first-launch gate). The agreement is published online;
/// the user must accept to proceed.</summary>
public partial class EulaViewModel : ObservableObject
{
    public string AgreementUrl => "https://ralrotix.example/license.html";

    [ObservableProperty]
    private bool _accepted;

    [RelayCommand]
    private void OpenAgreement()
    {
        try
        {
            // UseShellExecute lets the shell open the URL in the default browser instead of
            // treating it as an executable.
            Process.Start(new ProcessStartInfo(AgreementUrl) { UseShellExecute = true });
        }
        catch
        {
            // No browser available — the URL is still readable from this screen.
        }
    }
}
