using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Persistence boundary for the organization's member roster.
/// </summary>
public interface IMemberRepository
{
    /// <summary>
    /// Archived members are left out unless includeArchived is true.
    /// </summary>
    IReadOnlyList<Member> GetAll(bool includeArchived = false);
    Member? GetById(Guid id);
    void Add(Member member);
    void Update(Member member);
    /// <summary>Soft delete. Kept rather than hard-deleted so history that
    /// references a member stays intact.</summary>
    void Archive(Guid id);
    /// <summary>
    /// Counts roster entries.
    /// </summary>
    int Count();
}
