using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Writes a finished <see cref="VolunteerHoursReport"/> to disk as CSV,
/// Excel (.xlsx), or PDF.</summary>
public interface IVolunteerHoursExporter
{
    /// <summary>
    /// Each method writes the same report in a different file format to path.
    /// </summary>
    void ExportCsv(VolunteerHoursReport report, string path);
    void ExportExcel(VolunteerHoursReport report, string path);
    void ExportPdf(VolunteerHoursReport report, string path);
}
