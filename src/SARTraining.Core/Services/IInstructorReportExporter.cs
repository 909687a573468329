using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Writes a finished <see cref="InstructorReport"/> to disk as CSV, Excel (.xlsx),
/// or PDF.
/// </summary>
public interface IInstructorReportExporter
{
    /// <summary>
    /// Each method writes the same report in a different file format to filePath.
    /// </summary>
    void ExportCsv(InstructorReport report, string filePath);
    void ExportXlsx(InstructorReport report, string filePath);
    void ExportPdf(InstructorReport report, string filePath);
}
