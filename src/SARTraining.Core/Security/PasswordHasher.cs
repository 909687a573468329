/*
 * Hashes passwords with PBKDF2-SHA256 and a random 16-byte salt, storing version tag, iteration
 * count, salt and hash as dot-separated text. Verify parses that text and re-derives with the
 * stored iteration count and stored hash length, so strings made with other counts still check
 * out.
 */
using System.Security.Cryptography;

namespace SARTraining.Core.Security;

/// <summary>Offline PBKDF2 password hasher. Produces "v1.{iter}.{salt}.{hash}".</summary>
public static class PasswordHasher
{
    private const int Iterations = 120_000;
    private const int SaltSize = 16;
    private const int HashSize = 32;

    public static string Hash(string password)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
        return $"v1.{Iterations}.{Convert.ToBase64String(salt)}.{Convert.ToBase64String(hash)}";
    }

    public static bool Verify(string password, string encoded)
    {
        var parts = encoded.Split('.');
        // Base64 never contains a dot, so a well-formed string splits into exactly four parts.
        if (parts.Length != 4 || parts[0] != "v1") return false;
        if (!int.TryParse(parts[1], out var iterations)) return false;

        try
        {
            var salt = Convert.FromBase64String(parts[2]);
            var stored = Convert.FromBase64String(parts[3]);
            var candidate = Rfc2898DeriveBytes.Pbkdf2(
                password, salt, iterations, HashAlgorithmName.SHA256, stored.Length);
            // Comparing in fixed time keeps the timing independent of where the bytes first
            // differ.
            return CryptographicOperations.FixedTimeEquals(candidate, stored);
        }
        catch
        {
            // Bad Base64 or an iteration count Pbkdf2 rejects throws, and this turns it into a
            // plain mismatch.
            return false;
        }
    }
}
