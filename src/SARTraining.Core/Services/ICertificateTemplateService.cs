/*
 * Manages a list of certificate templates with at most one Active template, which may be null.
 * Create, Duplicate, Delete and SetActive change the set, and Save is a separate call.
 */
namespace SARTraining.Core.Services;

public interface ICertificateTemplateService
{
    IReadOnlyList<CertificateTemplate> Templates { get; }
    CertificateTemplate? Active { get; }

    CertificateTemplate Create();
    CertificateTemplate Duplicate(CertificateTemplate template);
    void Delete(CertificateTemplate template);
    void SetActive(CertificateTemplate template);
    void Save();
}
