using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for one user's progress. All reads/writes are scoped to the given user.</summary>
public interface IProgressRepository
{
    /// <summary>
    /// Every call is scoped to userId, so one user's data never mixes with another's.
    /// </summary>
    IReadOnlyList<Enrollment> LoadEnrollments(Guid userId);
    void SaveEnrollment(Enrollment enrollment);

    UserProgressState LoadUserState(Guid userId);
    void SaveUserState(Guid userId, UserProgressState state);

    IReadOnlyList<Certification> LoadCertifications(Guid userId);
    /// <summary>
    /// The enrollment carries its own user, while certifications and state take userId explicitly.
    /// </summary>
    void SaveCertification(Guid userId, Certification certification);
}
