using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Renders an incident's after-action page or a set of reports to a file.</summary>
public interface IIncidentReportExporter
{
    /// <summary>
    /// The after-action page is for one incident; the Summary exports take an IncidentReport built
    /// over a date range.
    /// </summary>
    void ExportAfterActionPdf(Incident incident, string filePath);
    void ExportSummaryCsv(IncidentReport report, string filePath);
    void ExportSummaryXlsx(IncidentReport report, string filePath);
    void ExportSummaryPdf(IncidentReport report, string filePath);
}
