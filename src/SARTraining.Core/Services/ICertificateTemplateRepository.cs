/*
 * Loads and saves the whole certificate template set as one unit.
 */
namespace SARTraining.Core.Services;

public interface ICertificateTemplateRepository
{
    TemplateSet Load();
    void Save(TemplateSet set);
}
