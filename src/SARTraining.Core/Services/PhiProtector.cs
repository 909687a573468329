/*
 * Encrypts sensitive text and byte fields with AES-GCM under one random 32-byte data key that is
 * held only in memory. Configure creates that key and stores it twice in the config repository:
 * once encrypted under a key derived from the passphrase, and once under a key derived from a
 * generated recovery key, each with its own salt. Unlocking derives the wrapping key again and
 * restores the data key only when the authenticated decryption succeeds. The protect methods throw
 * while locked, and the unprotect methods return null when locked or on any failure.
 */
using System.Security.Cryptography;
using System.Text;

namespace SARTraining.Core.Services;
using SARTraining.Core.Models;

/// <summary>
/// Field-level authenticated encryption with a per-database data key (DEK),
/// wrapped twice — by a passphrase KEK and by a recovery-key KEK — each
/// wrapping derived via PBKDF2-SHA256 (210k iterations). The DEK lives only
/// in memory; unlocking re-runs PBKDF2 once per unlock so a failed wrap is
/// the tamper signal. Locking is memory-only: nothing is decrypted at rest.
/// </summary>
public class PhiProtector : IPhiProtector
{
    private const string Prefix = "ENC1:";
    private const int Iterations = 210_000;
    private const int SaltBytes = 16;
    private const int NonceBytes = 12;
    private const int TagBytes = 16;
    private const int DekBytes = 32;
    /// <summary>
    /// Base32 carries 5 bits per character, so 120 bits make exactly 24 characters with no padding.
    /// </summary>
    private const int RecoveryBytes = 15; // 15 random bytes -> 24-char base32 (120 bits)
    private const string Base32Alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
    private static readonly byte[] Magic = "ENC1"u8.ToArray();

    private readonly IPhiConfigRepository _config;
    /// <summary>
    /// Null means locked. Configure or a successful unwrap sets it, and Lock clears it.
    /// </summary>
    private byte[]? _dek;

    public PhiProtector(IPhiConfigRepository config) => _config = config;

    public bool IsConfigured => _config.Get() is not null;
    public bool IsUnlocked => _dek is not null;

    public string Configure(string passphrase)
    {
        if (string.IsNullOrEmpty(passphrase))
            throw new ArgumentException("Passphrase is required.", nameof(passphrase));

        var dek = RandomNumberGenerator.GetBytes(DekBytes);
        var recoveryKey = NewRecoveryKey();

        var saltPass = RandomNumberGenerator.GetBytes(SaltBytes);
        var saltRec = RandomNumberGenerator.GetBytes(SaltBytes);

        var wrappedPass = WrapKey(Derive(passphrase, saltPass), dek);
        // The recovery key is normalized before derivation, so the same characters typed with
        // other separators or in lower case derive the same key.
        var wrappedRec = WrapKey(Derive(Normalize(recoveryKey), saltRec), dek);

        _config.Save(new PhiConfig(
            Convert.ToBase64String(saltPass),
            Convert.ToBase64String(saltRec),
            wrappedPass,
            wrappedRec));

        _dek = dek; // leave unlocked: the DB was empty, there is nothing to protect yet

        return recoveryKey;
    }

    /// <summary>
    /// A wrong passphrase shows up as an authentication failure inside TryUnwrap and returns false.
    /// </summary>
    public bool Unlock(string passphrase)
    {
        var cfg = _config.Get();
        if (cfg is null) return false;
        return TryUnwrap(passphrase, cfg.SaltPass, cfg.WrappedByPass);
    }

    public bool UnlockWithRecoveryKey(string recoveryKey)
    {
        var cfg = _config.Get();
        if (cfg is null) return false;
        return TryUnwrap(Normalize(recoveryKey), cfg.SaltRecovery, cfg.WrappedByRecovery);
    }

    /// <summary>
    /// Only drops the in-memory key. Stored values stay encrypted, and the config is unchanged.
    /// </summary>
    public void Lock() => _dek = null;

    public void ChangePassphrase(string newPassphrase)
    {
        if (_dek is null) throw new InvalidOperationException("Unlock before changing the passphrase.");
        if (string.IsNullOrEmpty(newPassphrase)) throw new ArgumentException("Passphrase is required.", nameof(newPassphrase));

        var cfg = _config.Get() ?? throw new InvalidOperationException("Not configured.");
        var saltPass = RandomNumberGenerator.GetBytes(SaltBytes);
        // Only the passphrase wrapping is replaced. The data key and the recovery wrapping stay
        // the same, so existing ciphertext and the current recovery key remain valid.
        var wrappedPass = WrapKey(Derive(newPassphrase, saltPass), _dek);

        _config.Save(cfg with
        {
            SaltPass = Convert.ToBase64String(saltPass),
            WrappedByPass = wrappedPass,
        });
    }

    public string RotateRecoveryKey()
    {
        if (_dek is null) throw new InvalidOperationException("Unlock before rotating the recovery key.");

        var cfg = _config.Get() ?? throw new InvalidOperationException("Not configured.");
        var recoveryKey = NewRecoveryKey();
        var saltRec = RandomNumberGenerator.GetBytes(SaltBytes);
        // Once this is saved the previous recovery key no longer unwraps the data key, while the
        // passphrase wrapping is left as it is.
        var wrappedRec = WrapKey(Derive(Normalize(recoveryKey), saltRec), _dek);

        _config.Save(cfg with
        {
            SaltRecovery = Convert.ToBase64String(saltRec),
            WrappedByRecovery = wrappedRec,
        });

        return recoveryKey;
    }

    public string Protect(string plaintext)
    {
        if (_dek is null) throw new InvalidOperationException("PHI store is locked.");
        // The text output is the prefix followed by base64 of the nonce, tag and ciphertext.
        return Prefix + Convert.ToBase64String(EncryptBytes(_dek, Encoding.UTF8.GetBytes(plaintext)));
    }

    public string? Unprotect(string wrapped)
    {
        // Returns null instead of throwing for a locked store, input without the prefix, bad
        // base64 or a failed tag check, so callers cannot tell these cases apart.
        if (_dek is null || !IsEncrypted(wrapped)) return null;
        try
        {
            var buf = Convert.FromBase64String(wrapped[Prefix.Length..]);
            return Encoding.UTF8.GetString(DecryptBytes(_dek, buf));
        }
        catch
        {
            return null;
        }
    }

    public bool IsEncrypted(string? stored) => stored is not null && stored.StartsWith(Prefix, StringComparison.Ordinal);

    public byte[] ProtectBytes(byte[] plaintext)
    {
        if (_dek is null) throw new InvalidOperationException("PHI store is locked.");
        var enc = EncryptBytes(_dek, plaintext);
        // The byte output is the four magic bytes followed by the same nonce, tag and ciphertext
        // layout used for strings.
        var outBuf = new byte[Magic.Length + enc.Length];
        Buffer.BlockCopy(Magic, 0, outBuf, 0, Magic.Length);
        Buffer.BlockCopy(enc, 0, outBuf, Magic.Length, enc.Length);
        return outBuf;
    }

    public byte[]? UnprotectBytes(byte[] wrapped)
    {
        if (_dek is null || !IsEncryptedBytes(wrapped)) return null;
        try
        {
            return DecryptBytes(_dek, wrapped[Magic.Length..]);
        }
        catch
        {
            return null;
        }
    }

    public bool IsEncryptedBytes(byte[]? data)
    {
        // Only the four magic bytes are compared. Arrays shorter than four bytes are rejected.
        if (data is null || data.Length < 4) return false;
        return data[0] == Magic[0] && data[1] == Magic[1] && data[2] == Magic[2] && data[3] == Magic[3];
    }

    // ------- internals -------

    private bool TryUnwrap(string secret, string saltB64, string wrappedB64)
    {
        // Any exception, including a tag mismatch from a wrong secret or a bad base64 value,
        // returns false and leaves _dek as it was, because the assignment never runs.
        try
        {
            var kek = Derive(secret, Convert.FromBase64String(saltB64));
            _dek = DecryptBytes(kek, Convert.FromBase64String(wrappedB64));
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Produces a 32-byte key with PBKDF2-SHA256 at 210,000 iterations, so every configure, unlock
    /// or rewrap pays for one full derivation.
    /// </summary>
    private static byte[] Derive(string secret, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(secret, salt, Iterations, HashAlgorithmName.SHA256, DekBytes);

    private static string WrapKey(byte[] kek, byte[] dek) => Convert.ToBase64String(EncryptBytes(kek, dek));

    private static byte[] EncryptBytes(byte[] key, byte[] plaintext)
    {
        // Each call uses a fresh random 12-byte nonce. The layout is nonce (12), tag (16),
        // ciphertext, so 5 bytes of plaintext produce 33 bytes.
        var nonce = RandomNumberGenerator.GetBytes(NonceBytes);
        var ciphertext = new byte[plaintext.Length];
        var tag = new byte[TagBytes];
        using (var aes = new AesGcm(key, TagBytes))
            aes.Encrypt(nonce, plaintext, ciphertext, tag);

        var buf = new byte[NonceBytes + TagBytes + ciphertext.Length];
        Buffer.BlockCopy(nonce, 0, buf, 0, NonceBytes);
        Buffer.BlockCopy(tag, 0, buf, NonceBytes, TagBytes);
        Buffer.BlockCopy(ciphertext, 0, buf, NonceBytes + TagBytes, ciphertext.Length);
        return buf;
    }

    private static byte[] DecryptBytes(byte[] key, byte[] buf)
    {
        // Splits the buffer by the fixed layout. A buffer shorter than 28 bytes makes the slicing
        // throw, and every caller catches that.
        var nonce = buf[..NonceBytes];
        var tag = buf[NonceBytes..(NonceBytes + TagBytes)];
        var ciphertext = buf[(NonceBytes + TagBytes)..];
        var plaintext = new byte[ciphertext.Length];
        using (var aes = new AesGcm(key, TagBytes))
            aes.Decrypt(nonce, ciphertext, tag, plaintext);
        return plaintext;
    }

    private static string NewRecoveryKey()
    {
        // The 24 Base32 characters are cut into groups of four, giving six groups joined by
        // dashes.
        var raw = Base32(RandomNumberGenerator.GetBytes(RecoveryBytes));
        return string.Join("-", Enumerable.Range(0, (raw.Length + 3) / 4)
            .Select(i => raw.Substring(i * 4, Math.Min(4, raw.Length - i * 4))));
    }

    /// <summary>
    /// Keeps only letters and digits and upper-cases them, so dashes, spaces and case are ignored
    /// when the key is typed back in.
    /// </summary>
    private static string Normalize(string recoveryKey) =>
        new(recoveryKey.Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());

    /// <summary>
    /// Shifts each byte into an accumulator and emits a character for every full 5 bits, highest
    /// bits first. A leftover of 1 to 4 bits is filled with zero bits on the right to make one last
    /// character. The accumulator's high bits overflow, but only its low bits are ever read.
    /// </summary>
    private static string Base32(byte[] data)
    {
        var sb = new StringBuilder();
        int buffer = 0, bits = 0;
        foreach (var b in data)
        {
            buffer = (buffer << 8) | b;
            bits += 8;
            while (bits >= 5)
            {
                bits -= 5;
                sb.Append(Base32Alphabet[(buffer >> bits) & 31]);
            }
        }
        if (bits > 0) sb.Append(Base32Alphabet[(buffer << (5 - bits)) & 31]);
        return sb.ToString();
    }
}
