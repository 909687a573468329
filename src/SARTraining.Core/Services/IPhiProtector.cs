namespace SARTraining.Core.Services;

/// <summary>Passphrase-protected encryption of sensitive text and binary data.</summary>
public interface IPhiProtector
{
    /// <summary>
    /// IsConfigured means a passphrase has been set; IsUnlocked means this session can encrypt and
    /// decrypt.
    /// </summary>
    bool IsConfigured { get; }
    bool IsUnlocked { get; }
    /// <summary>Sets up protection with a passphrase; returns the recovery key.</summary>
    string Configure(string passphrase);
    bool Unlock(string passphrase);
    bool UnlockWithRecoveryKey(string recoveryKey);
    void Lock();
    void ChangePassphrase(string newPassphrase);
    /// <summary>Issues a new recovery key and returns it.</summary>
    string RotateRecoveryKey();
    /// <summary>
    /// Protect and Unprotect work in pairs on text; the Bytes methods are the same for binary data.
    /// </summary>
    string Protect(string plaintext);
    string Unprotect(string wrapped);
    /// <summary>
    /// Lets callers tell stored ciphertext from plaintext before they call Unprotect.
    /// </summary>
    bool IsEncrypted(string stored);
    byte[] ProtectBytes(byte[] plaintext);
    byte[] UnprotectBytes(byte[] wrapped);
    bool IsEncryptedBytes(byte[] data);
}
