/*
 * Turns one TrainingReport into a CSV, XLSX or PDF file. Period, Totals and Breakdowns lift the
 * report's fields into shared lists, so all three formats carry the same figures in the same
 * order. The workbook and PDF builders (SummarySheet, TableSheet, Header, Pdf, Table) are internal
 * static so another exporter can reuse them, and they take Csv, Accent, Ink and Muted from
 * IncidentReportExporter. Each export call writes its file straight to the given path.
 */
using ClosedXML.Excel;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using static SARTraining.App.Services.IncidentReportExporter;

namespace SARTraining.App.Services;

/// <summary>Renders a training-hours report (period, totals and five breakdowns) to CSV, Excel or
/// PDF. Its layout pieces are shared with <see cref="VolunteerHoursExporter"/>.</summary>
public class TrainingReportExporter : ITrainingReportExporter
{
    /// <summary>
    /// Sets the QuestPDF Community license the first time this type is used, before Pdf builds any
    /// document.
    /// </summary>
    static TrainingReportExporter() => QuestPDF.Settings.License = LicenseType.Community;

    /// <summary>
    /// Dates use the current culture's month abbreviations and are joined by an en dash; the same
    /// string heads all three formats.
    /// </summary>
    private static string Period(TrainingReport r) => $"{r.FromDate:MMM d, yyyy} – {r.ToDate:MMM d, yyyy}";

    /// <summary>
    /// This order sets the order of the CSV tables, the worksheets after Summary and the PDF
    /// tables. Title also names each worksheet, so titles must differ from each other and from
    /// "Summary", because adding a duplicate sheet name throws.
    /// </summary>
    private static (string Title, string Key, List<TrainingHoursRow> Rows)[] Breakdowns(TrainingReport r) =>
    [
        ("By Category", "Category", r.ByCategory), ("By Code", "Training Code", r.ByCode),
        ("By Member", "Member", r.ByMember), ("By Agency", "Hosting Agency", r.ByHostingAgency),
        ("By Animal", "Animal", r.ByAnimal),
    ];

    /// <summary>
    /// Counts such as sessions and members widen to double, so one tuple type carries all four
    /// figures into every format.
    /// </summary>
    private static (string Label, double Value)[] Totals(TrainingReport r) =>
    [
        ("Sessions", r.TotalSessions), ("Attendee-Hours", r.TotalAttendeeHours),
        ("Animal-Hours", r.TotalAnimalHours), ("Participating Members", r.ParticipatingMembers),
    ];

    public void ExportCsv(TrainingReport r, string filePath)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("Training Hours Report");
        sb.AppendLine("Period," + Csv(Period(r)));
        sb.AppendLine();
        sb.AppendLine("Summary");
        sb.AppendLine("Metric,Value");
        // Values are formatted as text and then quoted; the labels are fixed and written bare.
        foreach (var (label, value) in Totals(r))
            sb.AppendLine($"{label},{Csv(H(value))}");
        // One stacked table per breakdown, each after a blank line with its own header row.
        foreach (var (title, key, rows) in Breakdowns(r))
        {
            sb.AppendLine();
            sb.AppendLine(title);
            sb.AppendLine($"{key},Sessions,Hours");
            // Labels come from the data and go through Csv; Sessions is an integer and is written
            // bare.
            foreach (var row in rows) sb.AppendLine($"{Csv(row.Label)},{row.Sessions},{Csv(H(row.Hours))}");
        }
        // Encoding.UTF8 writes a byte-order mark before the text, and any file already at the path
        // is replaced.
        File.WriteAllText(filePath, sb.ToString(), System.Text.Encoding.UTF8);
    }

    public void ExportXlsx(TrainingReport r, string filePath)
    {
        using var wb = new XLWorkbook();
        SummarySheet(wb, "Training Hours Report", Period(r), Totals(r));
        foreach (var (title, key, rows) in Breakdowns(r))
            TableSheet(wb, title, [key, "Sessions", "Hours"], rows.Select(x => new XLCellValue[] { x.Label, x.Sessions, x.Hours }));
        wb.SaveAs(filePath);
    }

    public void ExportPdf(TrainingReport r, string filePath) =>
        Pdf("Training Hours Report", Period(r), Totals(r), col =>
        {
            // The body runs inside Pdf's content column, so the five tables follow the totals row
            // in Breakdowns order.
            foreach (var (title, key, rows) in Breakdowns(r))
                Table(col, title, [key, "Sessions", "Hours"], rows.Select(x => new[] { x.Label, x.Sessions.ToString(), H(x.Hours) }));
        }).GeneratePdf(filePath);

    /// <summary>The "Summary" sheet: title, period, then a Metric/Value table of the totals.</summary>
    internal static void SummarySheet(XLWorkbook wb, string title, string period, IEnumerable<(string Label, double Value)> totals)
    {
        // A second sheet named Summary in the same workbook would throw, so this is called once
        // per workbook.
        var ws = wb.Worksheets.Add("Summary");
        ws.Cell(1, 1).Value = title;
        ws.Cell(1, 1).Style.Font.Bold = true; ws.Cell(1, 1).Style.Font.FontSize = 15;
        ws.Cell(2, 1).Value = "Period"; ws.Cell(2, 2).Value = period;
        ws.Cell(4, 1).Value = "Metric"; ws.Cell(4, 2).Value = "Value";
        Header(ws.Range(4, 1, 4, 2));
        // Row 3 stays empty as a gap; with four totals, the labels and values fill rows 5 through
        // 8.
        int row = 5;
        foreach (var (label, value) in totals) { ws.Cell(row, 1).Value = label; ws.Cell(row, 2).Value = value; row++; }
        ws.Columns().AdjustToContents();
    }

    /// <summary>A sheet named <paramref name="name"/> with a header row and one row per item;
    /// numbers stay numeric and unrounded so spreadsheet sums are exact.</summary>
    internal static void TableSheet(XLWorkbook wb, string name, string[] headers, IEnumerable<XLCellValue[]> rows)
    {
        var ws = wb.Worksheets.Add(name);
        for (int c = 0; c < headers.Length; c++) ws.Cell(1, c + 1).Value = headers[c];
        // The styled range spans exactly the header count, so each row array is expected to hold
        // one value per header.
        Header(ws.Range(1, 1, 1, headers.Length));
        int row = 2;
        foreach (var values in rows)
        {
            for (int c = 0; c < values.Length; c++) ws.Cell(row, c + 1).Value = values[c];
            row++;
        }
        ws.Columns().AdjustToContents();
    }

    /// <summary>
    /// Shared header style: bold white text on the Accent fill.
    /// </summary>
    private static void Header(IXLRange range)
    {
        range.Style.Font.Bold = true;
        range.Style.Fill.BackgroundColor = XLColor.FromHtml(Accent);
        range.Style.Font.FontColor = XLColor.White;
    }

    /// <summary>An A4 report: title and period on top, a row of total boxes, then
    /// <paramref name="body"/>, with page numbers in the footer.</summary>
    internal static Document Pdf(string title, string period, IEnumerable<(string Label, double Value)> totals, Action<ColumnDescriptor> body) =>
        Document.Create(container => container.Page(page =>
        {
            page.Size(PageSizes.A4);
            // Margins are in points, QuestPDF's default unit.
            page.Margin(36);
            page.DefaultTextStyle(t => t.FontSize(10).FontColor(Ink));
            page.Header().Column(col =>
            {
                col.Item().Text(title).FontSize(20).Bold().FontColor(Accent);
                col.Item().Text("Period: " + period).FontSize(10).FontColor(Muted);
                col.Item().PaddingTop(6).LineHorizontal(1).LineColor(Accent);
            });
            page.Content().PaddingTop(14).Column(col =>
            {
                col.Item().Row(row =>
                {
                    // Each total gets an equal-width box, so four totals take a quarter of the row
                    // each.
                    foreach (var (label, value) in totals)
                        row.RelativeItem().PaddingRight(8).Border(0.75f).BorderColor("#DDE3EC").Padding(8).Column(c =>
                        {
                            c.Item().Text(label.ToUpperInvariant()).FontSize(7).SemiBold().FontColor(Muted);
                            c.Item().PaddingTop(2).Text(H(value)).FontSize(16).Bold();
                        });
                });
                // The caller's content goes after the totals row in the same column and flows onto
                // later pages as needed.
                body(col);
            });
            // QuestPDF fills in CurrentPageNumber and TotalPages at render time, giving text such
            // as "Page 2 of 3".
            page.Footer().AlignCenter().Text(t =>
            {
                t.Span("Page ").FontSize(8).FontColor(Muted);
                t.CurrentPageNumber().FontSize(8).FontColor(Muted);
                t.Span(" of ").FontSize(8).FontColor(Muted);
                t.TotalPages().FontSize(8).FontColor(Muted);
            });
        }));

    /// <summary>A titled table: a wide first column for the label, narrow ones for the figures.</summary>
    internal static void Table(ColumnDescriptor col, string title, string[] headers, IEnumerable<string[]> rows)
    {
        col.Item().PaddingTop(18).Text(title).FontSize(13).SemiBold();
        col.Item().PaddingTop(6).Table(table =>
        {
            table.ColumnsDefinition(c =>
            {
                // With three headers the widths are 3 : 1.2 : 1.2, so the label column gets 3/5.4
                // of the width, about 56%.
                c.RelativeColumn(3f);
                for (int i = 1; i < headers.Length; i++) c.RelativeColumn(1.2f);
            });
            // As the table header, these cells repeat at the top of each page the table spans.
            table.Header(h =>
            {
                foreach (var text in headers)
                    h.Cell().Background(Accent).Padding(5).Text(text).FontSize(9).SemiBold().FontColor("#FFFFFF");
            });
            // Cells are placed left to right and wrap after headers.Length cells, so a row array
            // of a different length shifts every later cell.
            foreach (var cells in rows)
                foreach (var text in cells)
                    table.Cell().BorderBottom(0.5f).BorderColor("#E5E9F0").PaddingVertical(5).PaddingHorizontal(5).Text(text).FontSize(9);
        });
    }
}
