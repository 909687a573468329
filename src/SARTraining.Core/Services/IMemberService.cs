using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Service over the member roster, enforcing the cap set by MaxMembers.
/// </summary>
public interface IMemberService
{
    /// <summary>Active (non-archived) members.</summary>
    IReadOnlyList<Member> GetMembers();

    /// <summary>
    /// Returns null when no member has that id.
    /// </summary>
    Member? GetMember(Guid id);

    /// <summary>Inserts a new member or updates an existing one.</summary>
    void Save(Member member);

    /// <summary>The number of roster entries counted against
    /// <see cref="MaxMembers"/>.</summary>
    int RosterCount { get; }

    /// <summary>The most roster entries this installation allows.</summary>
    int MaxMembers { get; }

    /// <summary>True while a new member can still be added within the cap.</summary>
    bool CanAddMember();

    /// <summary>Soft delete — see <see cref="IMemberRepository.Archive"/>.</summary>
    void Archive(Guid id);

    /// <summary>A fresh, unsaved member with defaults.</summary>
    Member CreateNew();

    /// <summary>Distinct qualifications already in use, for the editor's combo box.</summary>
    IReadOnlyList<string> KnownQualifications();
}
