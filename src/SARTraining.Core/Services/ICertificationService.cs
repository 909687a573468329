/*
 * Returns the certifications held by one user, looked up by id.
 */
namespace SARTraining.Core.Services;

public interface ICertificationService
{
    IReadOnlyList<Certification> GetCertifications(Guid userId);
}
