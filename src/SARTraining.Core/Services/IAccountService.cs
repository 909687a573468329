namespace SARTraining.Core.Services;

/// <summary>Multi-account sign-in with per-user profiles and tiered roles.</summary>
public interface IAccountService
{
    /// <summary>Whether any account has ever been created on this install (drives First Run Setup).</summary>
    bool HasAccounts();

    /// <summary>How many accounts exist.</summary>
    int AccountCount();

    /// <summary>Whether one more account may be created on this install.</summary>
    bool CanAddAccount();

    /// <summary>
    /// Null while nobody is signed in.
    /// </summary>
    Account? CurrentAccount { get; }
    /// <summary>
    /// Outcomes are reported through the result rather than thrown.
    /// </summary>
    AuthResult Authenticate(string username, string password);

    /// <summary>Creates and immediately signs in a new account.</summary>
    AuthResult CreateAccount(string username, string displayName, string email, UserRole role, string password);

    /// <summary>
    /// Clears the current account.
    /// </summary>
    void SignOut();
}
