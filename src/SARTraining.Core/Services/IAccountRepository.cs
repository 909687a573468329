namespace SARTraining.Core.Services;

/// <summary>Multi-account persistence: one stored record per sign-in profile.</summary>
public interface IAccountRepository
{
    /// <summary>
    /// Returns every stored account, one record per sign-in profile.
    /// </summary>
    IReadOnlyList<Account> GetAll();
    /// <summary>
    /// Returns null when no account has the given username.
    /// </summary>
    Account? GetByUsername(string username);
    int Count();
    void Add(Account account);
    void Update(Account account);
}
