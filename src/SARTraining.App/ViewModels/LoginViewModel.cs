/*
 * Backs the login screen. It either signs in an existing user or, when no accounts exist, creates
 * the first account with the administrator role. The constructor fixes the mode and the licence
 * summary once, and the header and button texts follow from that mode. Submit receives the
 * passwords as arguments and reports the outcome through its return value and the Error property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class LoginViewModel : ObservableObject
{
    private readonly IAccountService _accounts;

    [ObservableProperty]
    private string _username = string.Empty;

    [ObservableProperty]
    private string _displayName = string.Empty;

    [ObservableProperty]
    private string _email = string.Empty;

    [ObservableProperty]
    private string _error = string.Empty;

    public LoginViewModel(IAccountService accounts, ILicenseService license)
    {
        _accounts = accounts;

        // Checked only once here; the mode does not change if an account is added while this view
        // model exists.
        IsFirstRun = !accounts.HasAccounts();

        // A non-trial licence shows its edition and seats. A trial shows the days left with a
        // plural suffix, for example "1 day left" but "3 days left".
        LicenseLabel = license.Status != LicenseStatus.Trial
            ? $"{license.Current.EditionLabel} · {license.Current.SeatsLabel}"
            : $"Free trial · {license.TrialDaysRemaining} day{(license.TrialDaysRemaining == 1 ? "" : "s")} left";
    }

    /// <summary>Whether no accounts exist yet; controls sign in vs first-run setup.</summary>
    public bool IsFirstRun { get; }

    public bool IsSignIn => !IsFirstRun;

    public string HeaderTitle => IsFirstRun ? "Create your administrator account" : "Welcome back";

    public string HeaderSubtitle => IsFirstRun
        ? "Set up the first account for this installation."
        : "Sign in to continue.";

    public string SubmitLabel => IsFirstRun ? "Create account" : "Sign in";

    public string LicenseLabel { get; }

    /// <summary>
    /// Performs sign-in or first-run account creation. Returns true on success,
    /// or false with <see cref="Error"/> populated on failure.
    /// </summary>
    public bool Submit(string password, string confirmPassword)
    {
        // Cleared first so that an earlier failure message does not remain after a new attempt.
        Error = string.Empty;

        if (IsFirstRun)
        {
            // The confirmation is checked only on first run; sign-in ignores confirmPassword.
            if (password != confirmPassword)
            {
                Error = "Passwords don't match.";
                return false;
            }

            var created = _accounts.CreateAccount(Username, DisplayName, Email, UserRole.Administrator, password);
            if (!created.Success)
            {
                // Falls back to a generic message when the service reports failure without giving
                // text, and sign-in does the same below.
                Error = created.Error ?? "Could not create the account.";
                return false;
            }

            return true;
        }

        var result = _accounts.Authenticate(Username, password);
        if (!result.Success)
        {
            Error = result.Error ?? "Sign-in failed.";
            return false;
        }

        return true;
    }
}
