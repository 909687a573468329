using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Persistence boundary for the organization-wide medical/fitness record, one row
/// per member.
/// </summary>
public interface IMedicalRepository
{
    /// <summary>
    /// Returns one record per member.
    /// </summary>
    IReadOnlyList<MedicalRecord> GetAll();
    /// <summary>Returns null when this member has no medical record yet.</summary>
    MedicalRecord? GetForMember(Guid memberId);
    /// <summary>
    /// The record is stored by member, so saving again for the same member replaces the earlier
    /// one.
    /// </summary>
    void Upsert(MedicalRecord record);
    void Delete(Guid memberId);
    int Count();
}
