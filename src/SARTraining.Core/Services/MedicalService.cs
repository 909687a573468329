/*
 * Serves per-member medical records from a repository and seeds demo records from the roster when
 * the store is empty and the PHI protector is either unconfigured or unlocked. Each read fills
 * MemberName on the returned records from the member service. Most encryption calls pass straight
 * to the protector. SetupEncryption also reads existing rows before configuring, re-saves them
 * afterwards and has the attachment store reprotect everything under the Medical owner label.
 * ExamsDue is built on GetRecords, so its items carry resolved names.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public class MedicalService : IMedicalService
{
    /// <summary>Owner type label for attachments whose DEK is wrapped by this feature's protected data.</summary>
    public const string DocumentOwnerType = "Medical";

    private readonly IMedicalRepository _repo;
    private readonly IMemberService _members;
    private readonly IPhiProtector _phi;
    private readonly IAttachmentRepository _attachments;

    public MedicalService(IMedicalRepository repo, IMemberService members,
        IPhiProtector phi, IAttachmentRepository attachments)
    {
        _repo = repo;
        _members = members;
        _phi = phi;
        _attachments = attachments;

        // Seeding is skipped while encryption is configured but locked, and it runs only when the
        // repository holds no records, so the demo data is not added again on later constructions.
        if (!_phi.IsConfigured || _phi.IsUnlocked)
            if (_repo.Count() == 0)
                foreach (var r in DemoRecords()) _repo.Upsert(r);
    }

    public bool IsEncryptionConfigured => _phi.IsConfigured;
    public bool IsUnlocked => _phi.IsUnlocked;

    public string SetupEncryption(string passphrase)
    {
        // Capture legacy plaintext rows so they are re-saved under the new key.
        var loaded = _phi.IsConfigured ? new List<MedicalRecord>() : _repo.GetAll().ToList();
        // Configure runs after the rows are read and before they are upserted, so the plaintext
        // copies are written back under the newly configured key; its returned string is handed to
        // the caller.
        var key = _phi.Configure(passphrase);
        // When encryption was already configured the list is empty, and only the attachment
        // reprotection below takes effect.
        foreach (var r in loaded) _repo.Upsert(r);
        // Re-wrap document keys protected by the previous data key.
        _attachments.ReprotectOwner(DocumentOwnerType);
        return key;
    }

    public bool Unlock(string passphrase) => _phi.Unlock(passphrase);
    public bool UnlockWithRecoveryKey(string recoveryKey) => _phi.UnlockWithRecoveryKey(recoveryKey);
    public void Lock() => _phi.Lock();
    public void ChangePassphrase(string newPassphrase) => _phi.ChangePassphrase(newPassphrase);
    public string RotateRecoveryKey() => _phi.RotateRecoveryKey();

    public IReadOnlyList<MedicalRecord> GetRecords()
    {
        var records = _repo.GetAll();
        Resolve(records);
        return records;
    }

    public MedicalRecord GetRecord(Guid memberId)
    {
        // A member with no stored record gets a blank, unsaved record that carries only the
        // MemberId; HasRecord tells the two cases apart.
        var record = _repo.GetForMember(memberId) ?? new MedicalRecord { MemberId = memberId };
        Resolve(new[] { record });
        return record;
    }

    public bool HasRecord(Guid memberId) => _repo.GetForMember(memberId) is not null;
    public void Save(MedicalRecord record) => _repo.Upsert(record);
    public void Delete(Guid memberId) => _repo.Delete(memberId);

    public IReadOnlyList<MedicalDueItem> ExamsDue()
    {
        var items = new List<MedicalDueItem>();
        // Going through GetRecords resolves names first; a member missing from the roster is
        // labelled "Member".
        foreach (var record in GetRecords())
            foreach (var exam in record.Exams)
                if (exam.Status is CertificationStatus.ExpiringSoon
                    or CertificationStatus.Expired)
                    items.Add(new MedicalDueItem(record.MemberId, record.MemberName ?? "Member", exam));
        // The soonest expiry comes first and exams without a day count sort last, so an exam at
        // -35 days sorts before one at 15 days.
        return items.OrderBy(d => d.Exam.DaysUntilExpiration ?? int.MaxValue).ToList();
    }

    public IReadOnlyList<string> KnownExamTypes() => ExamTypes;

    private void Resolve(IReadOnlyList<MedicalRecord> records)
    {
        if (records.Count == 0) return;
        // ToDictionary throws if the roster holds two members with the same Id.
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        foreach (var record in records)
            record.MemberName = names.TryGetValue(record.MemberId, out var n) ? n : null;
    }

    /// <summary>
    /// Lazily yields up to three records, for roster positions 0, 2 and 3 when they exist; position
    /// 1 gets none, so with three members only positions 0 and 2 are seeded. Dates are offsets from
    /// DateTime.Today, so expiries sit at the same distance from the day of seeding.
    /// </summary>
    private IEnumerable<MedicalRecord> DemoRecords()
    {
        var roster = _members.GetMembers();
        if (roster.Count > 0) yield return new MedicalRecord
        {
            MemberId = roster[0].Id, BloodType = BloodType.OPositive,
            Allergies = "Penicillin; bee stings (carries an EpiPen).",
            CurrentMedications = "None", Conditions = "Cleared for full field duty.",
            PhysicianName = "Dr. Alvarez", PhysicianPhone = "(555) 210-8890",
            InsuranceProvider = "BlueCross", InsurancePolicyNumber = "BC-4471290",
            EmergencyNotes = "EpiPen in left cargo pocket of field vest.",
            Exams =
            {
                new MedicalExam { Type = "Physical Exam", Date = DateTime.Today.AddMonths(-8),
                    ExpiresOn = DateTime.Today.AddMonths(4), Result = "Cleared", Provider = "County Occ-Health" },
                new MedicalExam { Type = "Respirator Fit Test", Date = DateTime.Today.AddDays(-350),
                    ExpiresOn = DateTime.Today.AddDays(15), Result = "Fit — N95/P100", Provider = "SafetyFirst" },
            },
        };
        if (roster.Count > 2) yield return new MedicalRecord
        {
            MemberId = roster[2].Id, BloodType = BloodType.ANegative,
            Conditions = "Light duty — no pack loads over 25 lb (recovering knee).",
            DietaryRestrictions = "Vegetarian",
            Exams =
            {
                new MedicalExam { Type = "Respirator Fit Test", Date = DateTime.Today.AddDays(-400),
                    ExpiresOn = DateTime.Today.AddDays(-35), Result = "Fit — N95", Provider = "SafetyFirst" },
                new MedicalExam { Type = "TB Test", Date = DateTime.Today.AddMonths(-3), Result = "Negative", Provider = "County Occ-Health" },
            },
        };
        if (roster.Count > 3) yield return new MedicalRecord
        {
            MemberId = roster[3].Id, BloodType = BloodType.ABPositive,
            CurrentMedications = "Metformin (well controlled).",
            Exams =
            {
                new MedicalExam { Type = "Physical Exam", Date = DateTime.Today.AddMonths(-2),
                    ExpiresOn = DateTime.Today.AddMonths(10), Result = "Cleared", Provider = "County Occ-Health" },
            },
        };
    }

    /// <summary>
    /// The fixed exam type list handed out by KnownExamTypes.
    /// </summary>
    private static readonly string[] ExamTypes =
    { "Physical Exam", "Respirator Fit Test", "Immunization", "TB Test", "Bloodwork",
      "Driver Medical", "Hearing Test", "Vision Test", "Other" };
}
