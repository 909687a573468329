using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// The Settings page: the licence this install runs under, an on-demand licence check and
/// deactivation of this computer.
/// </summary>
public partial class SettingsViewModel : ObservableObject
{
    private readonly ILicenseService _license;

    /// <summary>The answer of the last licence check or deactivation, shown under its button.</summary>
    [ObservableProperty]
    private string _message = string.Empty;

    public SettingsViewModel(ILicenseService license) => _license = license;

    public string Licensee => _license.Current.Licensee;
    public string EditionLabel => _license.Current.EditionLabel;
    public string SeatsLabel => _license.Current.SeatsLabel;
    public string RosterLabel => _license.Current.RosterLabel;
    public LicenseStatus Status => _license.Status;
    public bool IsTrial => Status == LicenseStatus.Trial;
    public int TrialDaysRemaining => _license.TrialDaysRemaining;

    [RelayCommand]
    private void CheckNow()
    {
        Message = _license.CheckNow() switch
        {
            LicenseCheckResult.Active => "The licence server confirms this licence is active.",
            LicenseCheckResult.Revoked => "The licence server reports this licence has been revoked.",
            LicenseCheckResult.Unreachable => "The licence server could not be reached. Try again later.",
            _ => "This install is not activated online, so there is nothing to check.",
        };
        Refresh();
    }

    [RelayCommand]
    private void Deactivate()
    {
        Message = _license.DeactivateThisComputer(out var error)
            ? "This computer has been deactivated and its licence cleared."
            : error;
        Refresh();
    }

    /// <summary>The licence may have changed, so every figure is read again.</summary>
    private void Refresh()
    {
        OnPropertyChanged(nameof(Licensee));
        OnPropertyChanged(nameof(EditionLabel));
        OnPropertyChanged(nameof(SeatsLabel));
        OnPropertyChanged(nameof(RosterLabel));
        OnPropertyChanged(nameof(Status));
        OnPropertyChanged(nameof(IsTrial));
        OnPropertyChanged(nameof(TrialDaysRemaining));
    }
}
