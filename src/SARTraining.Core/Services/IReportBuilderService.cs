using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// The generic over-time report ("what happened between date X and date Y").
/// Computes a <see cref="BuiltReport"/> from existing repository reads; only
/// <see cref="SaveTemplate"/>/<see cref="DeleteTemplate"/> write, and only the
/// template catalog, never any report data.
/// </summary>
public interface IReportBuilderService
{
    /// <summary>Generates a report for the request.</summary>
    BuiltReport Build(ReportRequest request);

    /// <summary>
    /// Only the template methods write, and only to the template catalog.
    /// </summary>
    IReadOnlyList<ReportTemplate> GetTemplates();
    void SaveTemplate(ReportTemplate template);
    void DeleteTemplate(Guid id);

    /// <summary>Section kind → human-readable name, for the builder's checkbox
    /// list and the template list alike.</summary>
    IReadOnlyList<(ReportSectionKind Kind, string DisplayName)> Catalog { get; }
}

/// <summary>Renders a finished <see cref="BuiltReport"/> to disk as PDF or Excel.</summary>
public interface IReportExporter
{
    /// <summary>
    /// Both methods write the same report to path, in different formats.
    /// </summary>
    void ExportPdf(BuiltReport report, string path);
    void ExportExcel(BuiltReport report, string path);
}
