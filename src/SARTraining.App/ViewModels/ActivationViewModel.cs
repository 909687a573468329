/*
 * Backs the screen shown once the trial has ended. It holds the typed key and the last error.
 * Activate rejects a blank key itself, hands a trimmed key to the license service, and copies any
 * rejection reason into Error for display.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class ActivationViewModel : ObservableObject
{
    private readonly ILicenseService _license;

    [ObservableProperty]
    private string _activationKey = string.Empty;

    [ObservableProperty]
    private string _error = string.Empty;

    public ActivationViewModel(ILicenseService license) => _license = license;

    public string HeaderTitle => "Your free trial has ended";

    public string HeaderSubtitle =>
        "Enter your activation key to keep using Rescue 712. All of your data is safe and will " +
        "be available as soon as you activate.";

    public string HelpText => "Don't have a key yet? Contact your Rescue 712 supplier to purchase a license.";

    /// <summary>True when the key activated.</summary>
    public bool Activate()
    {
        // Clearing first means a message from an earlier failed attempt does not remain after a
        // later success.
        Error = string.Empty;
        if (string.IsNullOrWhiteSpace(ActivationKey))
        {
            Error = "Paste your activation key.";
            return false;
        }

        if (_license.TryActivate(ActivationKey.Trim(), out string reason))
            return true;

        Error = reason;
        return false;
    }
}
