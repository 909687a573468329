namespace SARTraining.Core.Models;

/// <summary>
/// A sign-in account for the desktop program. The number of accounts is capped by the licence's seats.
/// </summary>
public class Account
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Username { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public UserRole Role { get; set; }

    /// <summary>Hash produced by <c>PasswordHasher.Hash</c>; the password itself is never stored.</summary>
    public string PasswordHash { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAtUtc { get; set; } = DateTime.UtcNow;

    /// <summary>Null until the account first signs in.</summary>
    public DateTime? LastLoginUtc { get; set; }
}
