using System.Security.Cryptography;
using System.Text;

namespace SARTraining.Core.Content;

/// <summary>
/// Deterministic ids derived from a key, so content rebuilt on every launch keeps the ids that
/// saved progress refers to.
/// </summary>
public static class StableId
{
    /// <summary>The same key always gives the same Guid (the first 16 bytes of its SHA-256).</summary>
    public static Guid For(string key) => new(SHA256.HashData(Encoding.UTF8.GetBytes(key)).AsSpan(0, 16));
}
