/*
 * Renders a prepared report to two formats: an A4 PDF composed with QuestPDF, and a multi-sheet
 * workbook built with ClosedXML. On the PDF path, ExportPdf lays out a header with the
 * organisation's identity, a content column and a dated footer. It hands each section to Section,
 * which draws KPI cards, then an optional bar chart through BarChart, then tables through Table.
 * The Excel path writes a Summary sheet, then one sheet per section named by SheetName, stacking
 * KPIs, raw chart points and tables down the sheet. Both exporters write directly to the given
 * path and keep no state between calls.
 */
using ClosedXML.Excel;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.Services;

/// <summary>
/// Export is a presentation concern (QuestPDF / ClosedXML are app-side
/// dependencies), implementing the core <see cref="IReportExporter"/>.
/// </summary>
public class ReportExporter : IReportExporter
{
    /// <summary>
    /// These hex colours are shared by both exporters. Accent is also parsed by XLColor.FromHtml
    /// for Excel fills, so it must stay a valid HTML colour string.
    /// </summary>
    private const string Ink = "#16324F";
    private const string Accent = "#2F6FED";
    private const string Muted = "#5A6B84";

    /// <summary>
    /// A static constructor runs once before the type is first used, so the QuestPDF licence is set
    /// before any Document is generated.
    /// </summary>
    static ReportExporter()
    {
        QuestPDF.Settings.License = LicenseType.Community;
    }

    /// <summary>
    /// The layout is only declared inside the lambdas. Nothing is rendered until GeneratePdf writes
    /// the file, and QuestPDF repeats the header and footer on every page when the content
    /// overflows.
    /// </summary>
    public void ExportPdf(BuiltReport report, string path)
    {
        var org = report.Org;
        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(36);
                page.DefaultTextStyle(t => t.FontSize(10).FontColor(Ink));

                page.Header().Column(col =>
                {
                    col.Item().Text(org.DisplayName).FontSize(20).Bold().FontColor(Accent);
                    // The legal name prints only when it is set and differs from the display name,
                    // so the same name never appears twice.
                    if (!string.IsNullOrWhiteSpace(org.LegalName) && org.LegalName != org.DisplayName)
                        col.Item().Text(org.LegalName).FontSize(9).FontColor(Muted);
                    // Null entries are dropped before joining, so a missing ID leaves no stray
                    // separator. For example, if only TaxStatus and Uei are set, this gives
                    // "<TaxStatus>   UEI <Uei>". If none are set it gives an empty string, which
                    // the next check skips.
                    var ids = string.Join("   ",
                        new[]
                        {
                            string.IsNullOrWhiteSpace(org.TaxStatus) ? null : org.TaxStatus,
                            string.IsNullOrWhiteSpace(org.Ein) ? null : $"EIN {org.Ein}",
                            string.IsNullOrWhiteSpace(org.Uei) ? null : $"UEI {org.Uei}",
                        }.Where(s => s != null));
                    if (ids.Length > 0)
                        col.Item().Text(ids).FontSize(8).FontColor(Muted);
                    col.Item().PaddingTop(6).LineHorizontal(1).LineColor(Accent);
                });

                page.Content().PaddingTop(12).Column(col =>
                {
                    col.Item().Text("Impact & Activity Report").FontSize(15).SemiBold();
                    col.Item().Text($"Reporting period: {report.PeriodLabel}").FontSize(10).FontColor(Muted);
                    if (!string.IsNullOrWhiteSpace(org.MissionStatement))
                        col.Item().PaddingTop(6).Text(org.MissionStatement).FontSize(9).Italic().FontColor(Muted);

                    // This placeholder keeps an empty selection from producing a page with nothing
                    // under the title block.
                    if (report.Sections.Count == 0)
                        col.Item().PaddingTop(20).Text("No sections selected.").FontColor(Muted);

                    foreach (var section in report.Sections)
                        Section(col, section);
                });

                page.Footer().AlignCenter().Text(t =>
                {
                    // The date format gives an abbreviated month, an unpadded day and a four-digit
                    // year.
                    t.Span($"{org.DisplayName}  ·  Generated {report.GeneratedOn:MMM d, yyyy}")
                        .FontSize(8).FontColor(Muted);
                });
            });
        }).GeneratePdf(path);
    }

    /// <summary>
    /// Adds one section to the shared content column. The KPI row splits the width equally among
    /// all KPIs with no wrapping, so more KPIs means narrower cards.
    /// </summary>
    private static void Section(ColumnDescriptor col, ReportSection section)
    {
        col.Item().PaddingTop(20).Text(section.Title).FontSize(14).Bold().FontColor(Accent);

        if (section.Kpis.Count > 0)
        {
            col.Item().PaddingTop(6).Row(row =>
            {
                foreach (var k in section.Kpis)
                {
                    row.RelativeItem().PaddingRight(6).Border(0.75f).BorderColor("#DDE3EC")
                        .Padding(8).Column(c =>
                        {
                            c.Item().Text(k.Label.ToUpperInvariant()).FontSize(7).SemiBold().FontColor(Muted);
                            c.Item().PaddingTop(2).Text(k.Value).FontSize(16).Bold().FontColor(Ink);
                        });
                }
            });
        }

        // This property pattern both null-checks Chart and requires at least one point. BarChart
        // depends on that, because Max throws on an empty sequence.
        if (section.Chart is { Points.Count: > 0 } chart)
            col.Item().PaddingTop(12).Element(e => BarChart(e, chart));

        foreach (var table in section.Tables)
            Table(col, table);
    }

    /// <summary>
    /// Draws one column per point, scaling each bar against the largest value inside a fixed
    /// 96-point plot height.
    /// </summary>
    private static void BarChart(IContainer container, ReportChart chart)
    {
        var max = chart.Points.Max(p => p.Value);
        // If every value is zero or negative, no bar is drawn anyway. Resetting max only keeps the
        // later division from using zero or a negative divisor.
        if (max <= 0) max = 1;

        container.Column(col =>
        {
            col.Item().Text(chart.Title + " · by period").FontSize(9).SemiBold();
            col.Item().PaddingTop(6).Row(row =>
            {
                foreach (var p in chart.Points)
                {
                    // A value equal to max fills the full 96 points. Any positive value whose
                    // scaled height falls under 2 is raised to 2 so it stays visible, and zero or
                    // negative values get no bar.
                    var barH = p.Value <= 0 ? 0f : (float)Math.Max(2, p.Value / max * 96);
                    row.RelativeItem().PaddingHorizontal(2).Column(c =>
                    {
                        // Zero shows an empty label rather than "0". chart.Format is passed to
                        // ToString, so it must be a valid format for the value type.
                        c.Item().AlignCenter().Text(p.Value == 0 ? "" : p.Value.ToString(chart.Format))
                            .FontSize(7).FontColor(Muted);
                        // A fixed-height box with bottom alignment makes every bar grow up from a
                        // shared baseline, so the labels below line up.
                        c.Item().Height(96).AlignBottom().Column(inner =>
                        {
                            inner.Item().Height(barH).Background(Accent);
                        });
                        c.Item().AlignCenter().PaddingTop(3).Text(p.Label).FontSize(6.5f).FontColor(Ink);
                    });
                }
            });
        });
    }

    /// <summary>
    /// A table with no rows is skipped completely, title included. The first column is weighted 2.4
    /// against 1.1 for each other column, so three columns split roughly 52%, 24% and 24%.
    /// </summary>
    private static void Table(ColumnDescriptor col, ReportTable table)
    {
        if (table.Rows.Count == 0) return;
        col.Item().PaddingTop(12).Text(table.Title).FontSize(11).SemiBold();
        col.Item().PaddingTop(4).Table(t =>
        {
            t.ColumnsDefinition(c =>
            {
                c.RelativeColumn(2.4f);
                for (int i = 1; i < table.Columns.Count; i++) c.RelativeColumn(1.1f);
            });
            t.Header(h =>
            {
                foreach (var name in table.Columns)
                    h.Cell().Background(Accent).Padding(4)
                        .Text(name).FontSize(9).SemiBold().FontColor("#FFFFFF");
            });
            // Cells flow left to right and wrap by column count. Row boundaries therefore depend
            // only on each row having exactly Columns.Count cells.
            foreach (var row in table.Rows)
                foreach (var cell in row)
                    t.Cell().BorderBottom(0.5f).BorderColor("#E5E9F0")
                        .PaddingVertical(4).PaddingHorizontal(4)
                        .Text(cell).FontSize(9);
        });
    }

    /// <summary>
    /// The workbook is built in memory and saved to path at the end. The using declaration disposes
    /// it once the method returns.
    /// </summary>
    public void ExportExcel(BuiltReport report, string path)
    {
        using var wb = new XLWorkbook();
        var accent = XLColor.FromHtml(Accent);

        // Sheet 1: Summary block.
        var cover = wb.Worksheets.Add("Summary");
        cover.Cell(1, 1).Value = report.Org.DisplayName;
        cover.Cell(1, 1).Style.Font.Bold = true;
        cover.Cell(1, 1).Style.Font.FontSize = 15;
        cover.Cell(2, 1).Value = "Impact & Activity Report";
        cover.Cell(3, 1).Value = "Period";
        cover.Cell(3, 2).Value = report.PeriodLabel;
        // Rows 4 and 5 are fixed slots, so a missing EIN leaves row 4 blank instead of moving UEI
        // up. The section list always starts at row 8.
        if (!string.IsNullOrWhiteSpace(report.Org.Ein))
        {
            cover.Cell(4, 1).Value = "EIN";
            cover.Cell(4, 2).Value = report.Org.Ein;
        }
        if (!string.IsNullOrWhiteSpace(report.Org.Uei))
        {
            cover.Cell(5, 1).Value = "UEI";
            cover.Cell(5, 2).Value = report.Org.Uei;
        }
        cover.Cell(7, 1).Value = "Sections included";
        cover.Cell(7, 1).Style.Font.Bold = true;
        int cr = 8;
        foreach (var s in report.Sections)
            cover.Cell(cr++, 1).Value = s.Title;
        cover.Columns().AdjustToContents();

        // Names are tracked per workbook, ignoring case as Excel does, and start with the summary's.
        // Each section gets its own sheet, in section order, after the summary.
        var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Summary" };
        foreach (var section in report.Sections)
        {
            var ws = wb.Worksheets.Add(SheetName(section.Title, used));
            // r is the running row cursor, and each block leaves one blank row after itself. For
            // example, a section with two KPIs and a three-point chart puts the KPIs in rows 3–4,
            // the chart title in row 6, its header in row 7, the points in rows 8–10 and the first
            // table title in row 12.
            int r = 1;

            ws.Cell(r, 1).Value = section.Title;
            ws.Cell(r, 1).Style.Font.Bold = true;
            ws.Cell(r, 1).Style.Font.FontSize = 14;
            r += 2;

            if (section.Kpis.Count > 0)
            {
                foreach (var k in section.Kpis)
                {
                    ws.Cell(r, 1).Value = k.Label;
                    ws.Cell(r, 2).Value = k.Value;
                    r++;
                }
                r++;
            }

            if (section.Chart is { Points.Count: > 0 } chart)
            {
                // Real data rows (raw values) so Excel can chart them natively.
                ws.Cell(r, 1).Value = chart.Title + " by period";
                ws.Cell(r, 1).Style.Font.Bold = true;
                r++;
                ws.Cell(r, 1).Value = "Period";
                ws.Cell(r, 2).Value = chart.ValueLabel;
                ws.Range(r, 1, r, 2).Style.Fill.BackgroundColor = accent;
                ws.Range(r, 1, r, 2).Style.Font.FontColor = XLColor.White;
                r++;
                foreach (var p in chart.Points)
                {
                    ws.Cell(r, 1).Value = p.Label;
                    // Points are written as raw values, not passed through chart.Format, so the
                    // sheet keeps the underlying numbers.
                    ws.Cell(r, 2).Value = p.Value;
                    r++;
                }
                r++;
            }

            foreach (var table in section.Tables)
            {
                ws.Cell(r, 1).Value = table.Title;
                ws.Cell(r, 1).Style.Font.Bold = true;
                r++;
                // Unlike the PDF, the Excel output writes a title and header for a table even when
                // it has no rows.
                for (int i = 0; i < table.Columns.Count; i++)
                    ws.Cell(r, i + 1).Value = table.Columns[i];
                ws.Range(r, 1, r, table.Columns.Count).Style.Fill.BackgroundColor = accent;
                ws.Range(r, 1, r, table.Columns.Count).Style.Font.FontColor = XLColor.White;
                r++;
                foreach (var row in table.Rows)
                {
                    // Each row is written at its own length, so rows are neither padded nor cut to
                    // the header width.
                    for (int i = 0; i < row.Length; i++)
                        ws.Cell(r, i + 1).Value = row[i];
                    r++;
                }
                r++;
            }

            ws.Columns().AdjustToContents();
        }

        wb.SaveAs(path);
    }

    /// <summary>
    /// Replaces each character Excel forbids in sheet names with '-' and cuts the result to 28
    /// characters. It then appends " 2", " 3" and so on until the name is new, since HashSet.Add
    /// both tests for the name and records it. Two sections titled "Q1/Q2" become "Q1-Q2" and
    /// "Q1-Q2 2", and a section titled "summary" becomes "summary 2" because the set is
    /// case-insensitive. The 28-character cut keeps suffixes up to " 99" within Excel's
    /// 31-character limit.
    /// </summary>
    private static string SheetName(string title, HashSet<string> used)
    {
        var invalid = new[] { '[', ']', ':', '*', '?', '/', '\\' };
        var baseName = new string(title.Select(c => invalid.Contains(c) ? '-' : c).ToArray());
        if (baseName.Length > 28) baseName = baseName[..28];
        var candidate = baseName;
        int n = 2;
        while (!used.Add(candidate)) candidate = $"{baseName} {n++}";
        return candidate;
    }
}
