using System;
using System.Collections.Generic;
using System.Linq;

namespace SARTraining.Core.Models;

/// <summary>A dated medical exam or physical for a member, with its due/expired status.</summary>
public class MedicalExam
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Type { get; set; } = "Physical Exam";
    public DateTime Date { get; set; } = DateTime.Today;
    public string Result { get; set; } = string.Empty;
    public string Provider { get; set; } = string.Empty;
    public DateTime? ExpiresOn { get; set; }
    public string Notes { get; set; } = string.Empty;

    /// <summary>Days remaining until this exam lapses; negative once expired, null when it has no expiry.</summary>
    public int? DaysUntilExpiration => ExpiresOn is { } d ? (int)Math.Ceiling((d - DateTime.Today).TotalDays) : null;

    /// <summary>Active / expiring soon (within 30 days) / expired — which badge shows beside it.</summary>
    public CertificationStatus Status => DaysUntilExpiration switch
    {
        < 0 => CertificationStatus.Expired,
        <= 30 => CertificationStatus.ExpiringSoon,
        _ => CertificationStatus.Active
    };
}

/// <summary>
/// One responder's medical-information profile — blood type, allergies, medications, physician,
/// emergency notes, plus a history of dated medical exams. These are operational responder
/// management facts ("can this person be assigned?").
/// </summary>
public class MedicalRecord
{
    public Guid MemberId { get; set; }
    public BloodType BloodType { get; set; } = BloodType.Unknown;
    public string Allergies { get; set; } = string.Empty;
    public string CurrentMedications { get; set; } = string.Empty;
    public string Conditions { get; set; } = string.Empty;
    public string DietaryRestrictions { get; set; } = string.Empty;
    public string PhysicianName { get; set; } = string.Empty;
    public string PhysicianPhone { get; set; } = string.Empty;
    public string InsuranceProvider { get; set; } = string.Empty;
    public string InsurancePolicyNumber { get; set; } = string.Empty;
    public string EmergencyNotes { get; set; } = string.Empty;
    public List<MedicalExam> Exams { get; set; } = new();

    // Display-only name, never persisted.
    [System.Text.Json.Serialization.JsonIgnore]
    public string MemberName { get; set; }

    /// <summary>
    /// Minus signs are Unicode (−) rather than ASCII hyphens; Unknown shows an em dash.
    /// </summary>
    public string BloodTypeLabel => BloodType switch
    {
        BloodType.OPositive => "O+", BloodType.ONegative => "O−",
        BloodType.APositive => "A+", BloodType.ANegative => "A−",
        BloodType.BPositive => "B+", BloodType.BNegative => "B−",
        BloodType.ABPositive => "AB+", BloodType.ABNegative => "AB−",
        _ => "—"
    };

    /// <summary>Anything an assigning officer should see at a glance: allergies / conditions / medications on file.</summary>
    public bool HasFlags => !string.IsNullOrWhiteSpace(Allergies)
        || !string.IsNullOrWhiteSpace(Conditions)
        || !string.IsNullOrWhiteSpace(CurrentMedications);

    public int ExpiredExamCount => Exams.Count(e => e.Status == CertificationStatus.Expired);
    public int ExpiringExamCount => Exams.Count(e => e.Status == CertificationStatus.ExpiringSoon);

    /// <summary>Most recent exam whose type contains <paramref name="keyword"/>.</summary>
    public MedicalExam? LatestExam(string keyword) =>
        Exams.Where(e => e.Type.Contains(keyword, StringComparison.OrdinalIgnoreCase))
             .OrderByDescending(e => e.Date).FirstOrDefault();

    /// <summary>
    /// Insurance policy number, medications-only and physician phone data count only through
    /// HasFlags or not at all; a record with only PhysicianPhone set reads as empty.
    /// </summary>
    public bool HasContent => BloodType != BloodType.Unknown
        || HasFlags
        || Exams.Count > 0
        || !string.IsNullOrWhiteSpace(DietaryRestrictions)
        || !string.IsNullOrWhiteSpace(PhysicianName)
        || !string.IsNullOrWhiteSpace(EmergencyNotes)
        || !string.IsNullOrWhiteSpace(InsuranceProvider);
}
