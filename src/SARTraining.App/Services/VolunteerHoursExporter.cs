/*
 * Turns a VolunteerHoursReport into CSV, XLSX or PDF. Its period label, six totals and member rows
 * go into the SummarySheet, TableSheet, Pdf and Table builders of TrainingReportExporter, with Csv
 * from IncidentReportExporter. Columns heads the member table in every format, and each row lists
 * its fields in that same order.
 */
using ClosedXML.Excel;
using QuestPDF.Fluent;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using static SARTraining.App.Services.IncidentReportExporter;
using static SARTraining.App.Services.TrainingReportExporter;

namespace SARTraining.App.Services;

/// <summary>Renders a volunteer-hours report (period, totals, one row per member in the report's
/// order) to CSV, Excel or PDF, in the layout of <see cref="TrainingReportExporter"/>.</summary>
public class VolunteerHoursExporter : IVolunteerHoursExporter
{
    /// <summary>
    /// Sets the QuestPDF Community license the first time this type is used, before ExportPdf
    /// builds a document.
    /// </summary>
    static VolunteerHoursExporter() => QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Community;

    private const string Title = "Volunteer Hours Report";

    /// <summary>
    /// This order must match the field order in the CSV line, the workbook row and the PDF row
    /// below; Member, as the first column, gets the PDF table's wide column.
    /// </summary>
    private static readonly string[] Columns =
        ["Member", "Training Hours", "Trainings", "Incident Hours", "Incidents", "Other Hours", "Miles", "Total Hours"];

    /// <summary>
    /// Six totals make six equal boxes in the PDF's totals row; Members Credited is a count widened
    /// to double.
    /// </summary>
    private static (string Label, double Value)[] Totals(VolunteerHoursReport r) =>
    [
        ("Training Hours", r.TrainingHours), ("Incident Hours", r.IncidentHours), ("Other Hours", r.OtherHours),
        ("Total Hours", r.TotalHours), ("Miles", r.TotalMiles), ("Members Credited", r.MembersCredited),
    ];

    public void ExportCsv(VolunteerHoursReport r, string path)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine(Title);
        sb.AppendLine("Period," + Csv(r.PeriodLabel));
        sb.AppendLine();
        sb.AppendLine("Summary");
        sb.AppendLine("Metric,Value");
        foreach (var (label, value) in Totals(r)) sb.AppendLine($"{label},{Csv(H(value))}");
        sb.AppendLine();
        sb.AppendLine("Members");
        sb.AppendLine(string.Join(",", Columns));
        // Counts are written bare, while hour and mile figures are formatted and quoted like the
        // totals.
        foreach (var m in r.Rows)
            sb.AppendLine($"{Csv(m.MemberName)},{Csv(H(m.TrainingHours))},{m.TrainingCount},{Csv(H(m.IncidentHours))},{m.IncidentCount},{Csv(H(m.OtherHours))},{Csv(H(m.Miles))},{Csv(H(m.TotalHours))}");
        File.WriteAllText(path, sb.ToString(), System.Text.Encoding.UTF8);
    }

    public void ExportExcel(VolunteerHoursReport r, string path)
    {
        using var wb = new XLWorkbook();
        SummarySheet(wb, Title, r.PeriodLabel, Totals(r));
        // Figures go in as numeric cells, so the Members sheet can be summed directly.
        TableSheet(wb, "Members", Columns, r.Rows.Select(m => new XLCellValue[]
            { m.MemberName, m.TrainingHours, m.TrainingCount, m.IncidentHours, m.IncidentCount, m.OtherHours, m.Miles, m.TotalHours }));
        wb.SaveAs(path);
    }

    public void ExportPdf(VolunteerHoursReport r, string path) =>
        Pdf(Title, r.PeriodLabel, Totals(r), col => Table(col, "Members", Columns, r.Rows.Select(m => new[]
        {
            m.MemberName, H(m.TrainingHours), m.TrainingCount.ToString(), H(m.IncidentHours), m.IncidentCount.ToString(),
            H(m.OtherHours), H(m.Miles), H(m.TotalHours),
        }))).GeneratePdf(path);
}
