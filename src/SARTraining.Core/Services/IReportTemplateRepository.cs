using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence for saved report templates only — a generated
/// <see cref="BuiltReport"/> is never saved, only the choices that produce one.</summary>
public interface IReportTemplateRepository
{
    /// <summary>
    /// Returns the saved templates.
    /// </summary>
    IReadOnlyList<ReportTemplate> Load();

    /// <summary>Replaces the whole template list.</summary>
    void SaveAll(IReadOnlyList<ReportTemplate> templates);
}
