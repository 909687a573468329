/*
 * Signs users in against stored password hashes and creates new accounts, and keeps the signed-in
 * account in CurrentAccount. Authenticate and CreateAccount set CurrentAccount only on success,
 * and SignOut clears it. CreateAccount checks its input, username uniqueness and the license seat
 * limit, in that order, before hashing and storing. Every outcome comes back as an AuthResult with
 * a success flag, the account and a message for the user, rather than as an exception.
 */
using SARTraining.Core.Models;
using SARTraining.Core.Security;

namespace SARTraining.Core.Services;

/// <summary>Account authentication and seat-limit enforcement.</summary>
public class AccountService : IAccountService
{
    private readonly IAccountRepository _accounts;
    private readonly ILicenseService _license;

    public AccountService(IAccountRepository accounts, ILicenseService license)
    {
        _accounts = accounts;
        _license = license;
    }

    public Account? CurrentAccount { get; private set; }

    public bool HasAccounts() => _accounts.Count() > 0;

    public int AccountCount() => _accounts.Count();

    /// <summary>
    /// The comparison is strict: with MaxSeats of 3 and 3 stored accounts, no further account can
    /// be added.
    /// </summary>
    public bool CanAddAccount() => _accounts.Count() < _license.Current.MaxSeats;

    public AuthResult Authenticate(string username, string password)
    {
        // A null username becomes an empty string, and surrounding spaces are trimmed so " alice "
        // is looked up as "alice".
        var account = _accounts.GetByUsername(username?.Trim() ?? string.Empty);
        // A missing account and an inactive one give the same message.
        if (account is null || !account.IsActive)
            return new AuthResult(false, null, "No active account with that username.");
        if (!PasswordHasher.Verify(password, account.PasswordHash))
            return new AuthResult(false, null, "Incorrect password.");

        // The login time is written back through Update before the account becomes current.
        account.LastLoginUtc = DateTime.UtcNow;
        _accounts.Update(account);
        CurrentAccount = account;
        return new AuthResult(true, account, null);
    }

    public AuthResult CreateAccount(string username, string displayName, string email, UserRole role, string password)
    {
        username = username?.Trim() ?? string.Empty;
        if (username.Length < 3)
            return new AuthResult(false, null, "Username must be at least 3 characters.");
        if (string.IsNullOrWhiteSpace(displayName))
            return new AuthResult(false, null, "Please enter a display name.");
        if (password is null || password.Length < 6)
            return new AuthResult(false, null, "Password must be at least 6 characters.");
        // Uniqueness is checked before seats, so a taken name reports "taken" even when the
        // license is full.
        if (_accounts.GetByUsername(username) is not null)
            return new AuthResult(false, null, "That username is already taken.");
        if (!CanAddAccount())
            return new AuthResult(false, null, $"Your {_license.Current.EditionLabel} license allows {_license.Current.SeatsLabel}. " +
                                               "Upgrade to add more users.");

        var account = new Account
        {
            Username = username,
            DisplayName = displayName.Trim(),
            Email = email?.Trim() ?? string.Empty,
            Role = role,
            PasswordHash = PasswordHasher.Hash(password),
        };
        _accounts.Add(account);
        CurrentAccount = account;
        return new AuthResult(true, account, null);
    }

    public void SignOut() => CurrentAccount = null;
}
