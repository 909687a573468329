using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Instructor analytics: an <see cref="InstructorReport"/> built from the courses, their
/// enrollments and the certifications the services hold, exported to CSV, Excel or PDF.
/// </summary>
public partial class InstructorViewModel : ObservableObject
{
    private readonly IInstructorReportExporter _exporter;

    public InstructorViewModel(ICourseService courses, IUserService users, ICertificationService certifications,
        IInstructorReportExporter exporter)
    {
        _exporter = exporter;
        var user = users.GetCurrentUser();
        var enrollments = courses.GetEnrollments(user.Id);

        Report = new InstructorReport
        {
            Organization = user.OrganizationName,
            ActiveLearners = enrollments.Select(e => e.UserId).Distinct().Count(),
            AverageCompletion = enrollments.Count == 0 ? 0 : (int)Math.Round(enrollments.Average(e => e.PercentComplete)),
            CertsExpiring = certifications.GetCertifications(user.Id).Count(c => c.Status == CertificationStatus.ExpiringSoon),
            // One row per course; no quiz scores are stored, so the score columns stay 0.
            Courses = courses.GetAllCourses().Select(c =>
            {
                var enrolled = enrollments.Where(e => e.CourseId == c.Id).ToList();
                return new CourseStat
                {
                    Course = c.Title,
                    Enrolled = enrolled.Count,
                    CompletionPercent = enrolled.Count == 0 ? 0
                        : (int)Math.Round(100.0 * enrolled.Count(e => e.Status == ProgressStatus.Completed) / enrolled.Count),
                    AccentColor = c.AccentColor,
                };
            }).ToList(),
        };
    }

    public InstructorReport Report { get; }

    /// <summary>Writes the report in the format the path's extension names: .xlsx, .pdf, else CSV.</summary>
    public void ExportTo(string path)
    {
        switch (Path.GetExtension(path).ToLowerInvariant())
        {
            case ".xlsx": _exporter.ExportXlsx(Report, path); break;
            case ".pdf": _exporter.ExportPdf(Report, path); break;
            default: _exporter.ExportCsv(Report, path); break;
        }
    }

    [RelayCommand]
    private void ExportCsv() => Export("CSV file (*.csv)|*.csv", "csv");

    [RelayCommand]
    private void ExportExcel() => Export("Excel workbook (*.xlsx)|*.xlsx", "xlsx");

    [RelayCommand]
    private void ExportPdf() => Export("PDF document (*.pdf)|*.pdf", "pdf");

    private void Export(string filter, string extension) =>
        ExportFile.SaveAndOpen(filter, $"Instructor-Report_{Report.GeneratedOn:yyyyMMdd}.{extension}", ExportTo);
}
