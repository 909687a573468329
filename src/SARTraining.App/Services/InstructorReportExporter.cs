/*
 * Writes one instructor report to a file in one of three formats: CSV text, an XLSX workbook or an
 * A4 PDF. Each export lays out the same three sections in the same order: the summary metrics, a
 * per-course completion table and a most-missed-questions list. The methods share only the colour
 * constants and a few static helpers that format cells or escape text. No state is kept between
 * calls, so the exports can run in any order.
 */
using System.Text;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using ClosedXML.Excel;

namespace SARTraining.App.Services;

/// <summary>
/// CSV (dependency free), XLSX (ClosedXML) and PDF (QuestPDF) exports for the instructor report.
/// </summary>
public class InstructorReportExporter : IInstructorReportExporter
{
    /// <summary>
    /// Hex colours shared by the PDF text and rules; Accent also fills the XLSX header rows.
    /// </summary>
    private const string Ink = "#16324F";
    private const string Accent = "#2F6FED";
    private const string Muted = "#5A6B84";

    /// <summary>
    /// A static constructor runs once before the class is first used, so the QuestPDF license is
    /// set before any PDF is generated.
    /// </summary>
    static InstructorReportExporter()
        => QuestPDF.Settings.License = LicenseType.Professional;

    #region CSV

    /// <summary>
    /// Sections are separated by blank lines, and each section has its own column header row, so
    /// the file is readable rather than one rectangular table.
    /// </summary>
    public void ExportCsv(InstructorReport r, string filePath)
    {
        var sb = new StringBuilder();
        sb.AppendLine("Rescue 712 — Instructor Report");
        sb.AppendLine($"Organization,{Csv(r.Organization)}");
        sb.AppendLine($"Generated,{Csv(r.GeneratedOn.ToString("f"))}");
        sb.AppendLine();
        sb.AppendLine("Summary");
        sb.AppendLine("Metric,Value");
        sb.AppendLine($"Active Learners,{r.ActiveLearners}");
        sb.AppendLine($"Average Completion,{r.AverageCompletion}%");
        sb.AppendLine($"Average Score,{r.AverageScore}%");
        sb.AppendLine($"Certifications Expiring,{r.CertsExpiring}");
        sb.AppendLine();
        sb.AppendLine("Course Completion");
        sb.AppendLine("Course,Enrolled,Completion %,Average Score %");
        foreach (var c in r.Courses)
            sb.AppendLine($"{Csv(c.Course)},{c.Enrolled},{c.CompletionPercent},{c.AverageScore}");
        sb.AppendLine();
        sb.AppendLine("Most Missed Questions");
        sb.AppendLine("Question,Lesson,Missed %");
        foreach (var q in r.MissedQuestions)
            sb.AppendLine($"{Csv(q.Question)},{Csv(q.Lesson)},{q.MissPercent}");

        // Writes the file with UTF-8 and replaces any file already at filePath.
        File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
    }

    /// <summary>
    /// Quotes a field only if it contains a comma, a quote or a newline, doubling any inner quotes;
    /// for example a,"b" becomes "a,""b""" while plain text passes through unchanged.
    /// </summary>
    private static string Csv(string value)
        => value.Contains(',') || value.Contains('"') || value.Contains('\n')
            ? "\"" + value.Replace("\"", "\"\"") + "\""
            : value;

    #endregion

    /// <summary>
    /// Builds three worksheets (Summary, Course Completion, Most Missed) and saves the workbook
    /// when the method ends; the using disposes the workbook afterwards.
    /// </summary>
    public void ExportXlsx(InstructorReport r, string filePath)
    {
        using var wb = new XLWorkbook();
        var accent = XLColor.FromHtml(Accent);

        var s = wb.Worksheets.Add("Summary");
        s.Cell(1, 1).Value = "Rescue 712 — Instructor Report";
        s.Cell(1, 1).Style.Font.Bold = true;
        s.Cell(1, 1).Style.Font.FontSize = 15;
        s.Cell(2, 1).Value = "Organization";
        s.Cell(2, 2).Value = r.Organization;
        s.Cell(3, 1).Value = "Generated";
        // Assigned as a date value rather than text, so the cell keeps a date type.
        s.Cell(3, 2).Value = r.GeneratedOn;
        var metrics = new (string Metric, object Value)[]
        {
            ("Active Learners", r.ActiveLearners),
            ("Average Completion %", r.AverageCompletion),
            ("Average Score %", r.AverageScore),
            ("Certifications Expiring", r.CertsExpiring),
        };
        // The layout is title row 1, organization row 2, generated row 3, row 4 blank, header row
        // 5, and the four metrics on rows 6 to 9.
        s.Cell(5, 1).Value = "Metric"; s.Cell(5, 2).Value = "Value";
        s.Range(5, 1, 5, 2).Style.Font.Bold = true;
        s.Range(5, 1, 5, 2).Style.Fill.BackgroundColor = accent;
        s.Range(5, 1, 5, 2).Style.Font.FontColor = XLColor.White;
        for (var i = 0; i < metrics.Length; i++)
        {
            s.Cell(6 + i, 1).Value = metrics[i].Metric;
            // Values are converted with ToString, so the summary metrics are stored as text cells,
            // unlike the course and missed sheets, which keep numbers.
            s.Cell(6 + i, 2).Value = metrics[i].Value.ToString();
        }
        // Runs after all cells are filled so the column widths fit the longest value.
        s.Columns().AdjustToContents();

        var courses = wb.Worksheets.Add("Course Completion");
        WriteHeader(courses, accent, "Course", "Enrolled", "Completion %", "Average Score %");
        // Data starts at row 2 because WriteHeader takes row 1.
        var row = 2;
        foreach (var c in r.Courses)
        {
            courses.Cell(row, 1).Value = c.Course;
            courses.Cell(row, 2).Value = c.Enrolled;
            courses.Cell(row, 3).Value = c.CompletionPercent;
            courses.Cell(row, 4).Value = c.AverageScore;
            row++;
        }
        courses.Columns().AdjustToContents();

        var missed = wb.Worksheets.Add("Most Missed");
        WriteHeader(missed, accent, "Question", "Lesson", "Missed %");
        row = 2;
        foreach (var q in r.MissedQuestions)
        {
            missed.Cell(row, 1).Value = q.Question;
            missed.Cell(row, 2).Value = q.Lesson;
            missed.Cell(row, 3).Value = q.MissPercent;
            row++;
        }
        missed.Columns().AdjustToContents();

        wb.SaveAs(filePath);
    }

    /// <summary>
    /// Puts the headers in row 1, one per column, then styles only as many columns as there are
    /// headers; three headers style A1:C1.
    /// </summary>
    private static void WriteHeader(IXLWorksheet ws, XLColor color, params string[] headers)
    {
        for (var i = 0; i < headers.Length; i++)
            ws.Cell(1, i + 1).Value = headers[i];
        var range = ws.Range(1, 1, 1, headers.Length);
        range.Style.Font.Bold = true;
        range.Style.Fill.BackgroundColor = color;
        range.Style.Font.FontColor = XLColor.White;
    }

    #region PDF

    /// <summary>
    /// Builds one page definition, and QuestPDF spills the content onto further pages as needed.
    /// Header and footer are drawn on every page.
    /// </summary>
    public void ExportPdf(InstructorReport r, string filePath)
    {
        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                // A margin of 36 points is half an inch on each side.
                page.Margin(36);
                page.DefaultTextStyle(t => t.FontColor(Ink).FontSize(10));

                page.Header().Column(col =>
                {
                    col.Item().Text("Instructor Analytics Report")
                        .FontSize(20).Bold().FontColor(Accent);
                    col.Item().Text($"{r.Organization}  ·  Generated {r.GeneratedOn:f}")
                        .FontSize(10).FontColor(Muted);
                    col.Item().PaddingTop(6).LineHorizontal(1).LineColor(Accent);
                });

                page.Content().PaddingTop(14).Column(col =>
                {
                    // KPI tiles
                    col.Item().Row(row =>
                    {
                        Kpi(row, "ACTIVE LEARNERS", r.ActiveLearners.ToString());
                        Kpi(row, "AVG COMPLETION", $"{r.AverageCompletion}%");
                        Kpi(row, "AVG SCORE", $"{r.AverageScore}%");
                        Kpi(row, "CERTS EXPIRING", r.CertsExpiring.ToString());
                    });

                    col.Item().PaddingTop(18).Text("Course Completion").FontSize(13).SemiBold();
                    col.Item().PaddingTop(6).Table(table =>
                    {
                        // Relative weights 4, 1, 1.4 and 1.4 total 7.8, so the course name gets
                        // about 51% of the width and each score column about 18%.
                        table.ColumnsDefinition(c =>
                        {
                            c.RelativeColumn(4);
                            c.RelativeColumn(1);
                            c.RelativeColumn(1.4f);
                            c.RelativeColumn(1.4f);
                        });
                        table.Header(h =>
                        {
                            HeaderCell(h.Cell(), "Course");
                            HeaderCell(h.Cell(), "Enrolled");
                            HeaderCell(h.Cell(), "Completion");
                            HeaderCell(h.Cell(), "Avg Score");
                        });
                        // Cells fill the table left to right, so each group of four calls makes
                        // one row, and their order must match the column order.
                        foreach (var cs in r.Courses)
                        {
                            BodyCell(table.Cell(), cs.Course);
                            BodyCell(table.Cell(), cs.Enrolled.ToString());
                            BodyCell(table.Cell(), $"{cs.CompletionPercent}%");
                            BodyCell(table.Cell(), $"{cs.AverageScore}%");
                        }
                    });

                    col.Item().PaddingTop(18).Text("Most Missed Questions").FontSize(13).SemiBold();
                    foreach (var q in r.MissedQuestions)
                    {
                        col.Item().PaddingTop(8).Row(row =>
                        {
                            row.RelativeItem().Column(c =>
                            {
                                c.Item().Text(q.Question).SemiBold();
                                c.Item().Text(q.Lesson).FontSize(9).FontColor(Muted);
                            });
                            // A fixed 80-point column, right-aligned, holds the miss rate, and the
                            // question and lesson take the rest of the width.
                            row.ConstantItem(80).AlignRight()
                                .Text($"{q.MissPercent}% missed").SemiBold().FontColor("#E04352");
                        });
                    }
                });

                page.Footer().AlignCenter()
                    .Text(t => t.Span("Rescue 712").FontSize(8).FontColor(Muted));
            });
        }).GeneratePdf(filePath);
    }

    /// <summary>
    /// The right padding sits outside the border and leaves an 8-point gap between tiles.
    /// </summary>
    private static void Kpi(RowDescriptor row, string label, string value)
    {
        row.RelativeItem().PaddingRight(8).Border(0.75f).BorderColor("#DDE3EC")
            .Padding(10).Column(c =>
            {
                c.Item().Text(label).FontSize(8).SemiBold().FontColor(Muted);
                c.Item().PaddingTop(2).Text(value).FontSize(20).Bold().FontColor(Ink);
            });
    }

    private static void HeaderCell(IContainer cell, string text)
        => cell.Background(Accent).Padding(5).Text(text).FontSize(9).FontColor("#FFFFFF").SemiBold();

    /// <summary>
    /// A thin bottom border under each body cell draws a line between table rows.
    /// </summary>
    private static void BodyCell(IContainer cell, string text)
        => cell.BorderBottom(0.5f).BorderColor("#E5E9F0").PaddingVertical(5).PaddingHorizontal(5)
            .Text(text).FontSize(9);

    #endregion
}
