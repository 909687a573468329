using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Writes a finished <see cref="TrainingReport"/> to disk as CSV, Excel (.xlsx),
/// or PDF.
/// </summary>
public interface ITrainingReportExporter
{
    /// <summary>
    /// Each method writes the same report in a different file format to filePath.
    /// </summary>
    void ExportCsv(TrainingReport report, string filePath);
    void ExportXlsx(TrainingReport report, string filePath);
    void ExportPdf(TrainingReport report, string filePath);
}
