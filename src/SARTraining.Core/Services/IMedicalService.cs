using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Medical records, exam-validity tracking, and the passphrase-protected
/// encryption of the records' sensitive data.
/// </summary>
public interface IMedicalService
{
    /// <summary>
    /// Records may hold encrypted sensitive data; IsUnlocked shows whether the passphrase has been
    /// supplied this session.
    /// </summary>
    IReadOnlyList<MedicalRecord> GetRecords();
    MedicalRecord GetRecord(Guid memberId);
    bool HasRecord(Guid memberId);
    void Save(MedicalRecord record);
    void Delete(Guid memberId);
    /// <summary>Examination entries whose expiration has lapsed or falls within the
    /// warning window — surfaced by the dashboard.</summary>
    IReadOnlyList<MedicalDueItem> ExamsDue();
    /// <summary>Standard SAR exam types for the picker.</summary>
    IReadOnlyList<string> KnownExamTypes();
    bool IsEncryptionConfigured { get; }
    bool IsUnlocked { get; }
    /// <summary>Sets up encryption with a passphrase; returns the recovery key.</summary>
    string SetupEncryption(string passphrase);
    bool Unlock(string passphrase);
    bool UnlockWithRecoveryKey(string recoveryKey);
    void Lock();
    /// <summary>
    /// Changing the passphrase needs an unlocked state, since the key it protects must be
    /// available.
    /// </summary>
    void ChangePassphrase(string newPassphrase);
    /// <summary>Issues a new recovery key and returns it.</summary>
    string RotateRecoveryKey();
}
