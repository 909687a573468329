/*
 * Renders incident data with QuestPDF, ClosedXML and plain text. ExportAfterActionPdf lays out one
 * Incident as a header, labelled fields and a personnel table. The three summary exporters write
 * one IncidentReport as a PDF, a workbook or a CSV: its period, four totals, and breakdowns by
 * type, member and agency. The colour constants, H and Csv are shared statics, HeaderCell and
 * BodyCell give both PDFs the same table styling, and each export writes straight to filePath.
 */
using ClosedXML.Excel;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.Services;

/// <summary>Renders the incident reports — a per-incident ICS after-action summary
/// and a generated period summary report — to PDF, Excel or CSV.</summary>
public class IncidentReportExporter : IIncidentReportExporter
{
    /// <summary>
    /// Runs once before the class is first used, so the QuestPDF license is set before any
    /// Document.Create call here.
    /// </summary>
    static IncidentReportExporter() => QuestPDF.Settings.License = LicenseType.Community;

    /// <summary>
    /// Hex colours used by both PDFs; Accent also fills the workbook header rows.
    /// </summary>
    internal const string Ink = "#16324F";
    internal const string Accent = "#2F6FED";
    internal const string Muted = "#5A6B84";

    /// <summary>
    /// Formats with at most one decimal and no trailing zero, using the current culture: 12.0 gives
    /// "12" and 3.46 gives "3.5".
    /// </summary>
    internal static string H(double v) => v.ToString("0.#");

    /// <summary>ICS 214-style after-action summary for one incident.</summary>
    public void ExportAfterActionPdf(Incident inc, string filePath)
    {
        // Content flows onto further A4 pages as needed with the same header and footer, and the
        // result is written to filePath.
        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(36);
                page.DefaultTextStyle(t => t.FontSize(10).FontColor(Ink));

                page.Header().Column(col =>
                {
                    col.Item().Text("Incident After-Action Report").FontSize(20).Bold().FontColor(Accent);
                    col.Item().Text($"{inc.Number}  ·  {inc.Title}").FontSize(11).SemiBold();
                    col.Item().Text($"{inc.Type} · {inc.Status} · {inc.StartTime:g}").FontSize(9).FontColor(Muted);
                    col.Item().PaddingTop(6).LineHorizontal(1).LineColor(Accent);
                });

                page.Content().PaddingTop(12).Column(col =>
                {
                    // Adds a label/value row to the enclosing column only when the value has
                    // visible text, so absent optional details leave no empty rows.
                    void field(string label, string? value)
                    {
                        if (string.IsNullOrWhiteSpace(value)) return;
                        col.Item().PaddingTop(6).Row(row =>
                        {
                            row.ConstantItem(120).Text(label).FontSize(9).SemiBold().FontColor(Muted);
                            row.RelativeItem().Text(value);
                        });
                    }
                    field("Location", inc.LocationName);
                    // Coordinates appear only when both latitude and longitude are present,
                    // printed to four decimals.
                    if (inc.Latitude is { } lat && inc.Longitude is { } lon)
                        field("Coordinates", $"{lat:0.0000}, {lon:0.0000}");
                    field("Requesting agency", inc.RequestingAgency);
                    field("Subject", inc.SubjectInfo);
                    field("Weather", inc.Weather);
                    field("Started", inc.StartTime.ToString("g"));
                    if (inc.CloseTime is { } closed) field("Closed", closed.ToString("g"));
                    field("Narrative", inc.Narrative);
                    field("Outcome", inc.Outcome);

                    col.Item().PaddingTop(16).Text("Personnel (ICS-211)").FontSize(13).SemiBold();
                    col.Item().PaddingTop(6).Table(table =>
                    {
                        // Six relative widths. Table cells fill left to right, row by row, so each
                        // responder below must add exactly six cells in header order.
                        table.ColumnsDefinition(c =>
                        {
                            c.RelativeColumn(2.4f); c.RelativeColumn(2f); c.RelativeColumn(1.6f);
                            c.RelativeColumn(1.6f); c.RelativeColumn(1f); c.RelativeColumn(1f);
                        });
                        table.Header(h =>
                        {
                            HeaderCell(h.Cell(), "Responder"); HeaderCell(h.Cell(), "Role");
                            HeaderCell(h.Cell(), "Check-in"); HeaderCell(h.Cell(), "Check-out");
                            HeaderCell(h.Cell(), "Hours"); HeaderCell(h.Cell(), "Miles");
                        });
                        foreach (var r in inc.Responders)
                        {
                            // A missing member name still adds an empty cell; skipping the cell
                            // would shift every later value one column left.
                            BodyCell(table.Cell(), r.MemberName ?? "");
                            BodyCell(table.Cell(), r.Role);
                            // An absent check-in or check-out time shows a dash; a present one
                            // shows month/day and 24-hour time.
                            BodyCell(table.Cell(), r.CheckInTime?.ToString("MM/dd HH:mm") ?? "—");
                            BodyCell(table.Cell(), r.CheckOutTime?.ToString("MM/dd HH:mm") ?? "—");
                            BodyCell(table.Cell(), H(r.Hours));
                            BodyCell(table.Cell(), H(r.Miles ?? 0));
                        }
                    });

                    // These totals come from the Incident itself, not from summing the rows shown
                    // above.
                    col.Item().PaddingTop(8).Row(row =>
                    {
                        row.RelativeItem().Text($"{inc.ResponderCount} responders").SemiBold();
                        row.ConstantItem(160).AlignRight().Text(H(inc.TotalResponderHours) + " hrs · " + H(inc.TotalMiles) + " mi").SemiBold();
                    });
                });

                page.Footer().AlignCenter().Text(t => t.Span("Northfield Search Team").FontColor(Muted).FontSize(8));
            });
        }).GeneratePdf(filePath);
    }

    public void ExportSummaryCsv(IncidentReport r, string filePath)
    {
        // Builds the whole file in memory: a title, the period, a metric/value block, then three
        // sections, each set off by a blank line.
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("Northfield Search Team — Incident Response Report");
        // The MMM d, yyyy pattern puts a comma after the day, so Csv quotes the period to keep it
        // in one field.
        sb.AppendLine("Period," + Csv($"{r.FromDate:MMM d, yyyy} to {r.ToDate:MMM d, yyyy}"));
        sb.AppendLine();
        sb.AppendLine("Summary");
        sb.AppendLine("Metric,Value");
        sb.AppendLine($"Incidents,{r.TotalIncidents}");
        // Totals use the same one-decimal format as the PDF so all outputs show matching figures,
        // quoted through Csv where the culture writes a comma as the decimal separator.
        sb.AppendLine($"Responder-Hours,{Csv(H(r.TotalResponderHours))}");
        sb.AppendLine($"Miles,{Csv(H(r.TotalMiles))}");
        sb.AppendLine($"Responding Members,{r.RespondingMembers}");

        // Writes one breakdown: a blank line, the title, a header row whose first column is named
        // by key, then one line per row in the order given.
        void Section(string title, string key, IEnumerable<IncidentStatRow> rows)
        {
            sb.AppendLine();
            sb.AppendLine(title);
            sb.AppendLine($"{key},Incidents,Hours,Miles");
            // The counts are whole numbers; the hours and miles go through Csv with the label,
            // because H uses the current culture, which may write a comma as the decimal separator.
            foreach (var s in rows) sb.AppendLine($"{Csv(s.Label)},{s.Incidents},{Csv(H(s.Hours))},{Csv(H(s.Miles))}");
        }
        Section("By Type", "Type", r.ByType);
        Section("By Member", "Member", r.ByMember);
        Section("By Requesting Agency", "Agency", r.ByAgency);
        // Encoding.UTF8 keeps the em dash in the title intact, and File.WriteAllText writes a
        // UTF-8 byte-order mark with it.
        System.IO.File.WriteAllText(filePath, sb.ToString(), System.Text.Encoding.UTF8);
    }

    /// <summary>
    /// Quotes a field only when it contains a comma, double quote or newline, doubling the inner
    /// quotes: a"b becomes "a""b" wrapped in quotes. Plain text passes through unchanged.
    /// </summary>
    internal static string Csv(string v) => v.Contains(',') || v.Contains('"') || v.Contains('\n')
        ? "\"" + v.Replace("\"", "\"\"") + "\"" : v;

    public void ExportSummaryXlsx(IncidentReport r, string filePath)
    {
        // The workbook is disposed when the method returns, after SaveAs has written it.
        using var wb = new XLWorkbook();
        var accent = XLColor.FromHtml(Accent);

        var summary = wb.Worksheets.Add("Summary");
        summary.Cell(1, 1).Value = "Northfield Search Team — Incident Response Report";
        summary.Cell(1, 1).Style.Font.Bold = true; summary.Cell(1, 1).Style.Font.FontSize = 15;
        summary.Cell(2, 1).Value = "Period"; summary.Cell(2, 2).Value = $"{r.FromDate:MMM d, yyyy} – {r.ToDate:MMM d, yyyy}";
        // Each value is boxed to object so metrics of different numeric types fit one tuple array.
        var kpis = new[] { ("Incidents", (object)r.TotalIncidents), ("Responder-Hours", (object)r.TotalResponderHours), ("Miles", (object)r.TotalMiles), ("Responding Members", (object)r.RespondingMembers) };
        summary.Cell(4, 1).Value = "Metric"; summary.Cell(4, 2).Value = "Value";
        summary.Range(4, 1, 4, 2).Style.Font.Bold = true; summary.Range(4, 1, 4, 2).Style.Fill.BackgroundColor = accent;
        summary.Range(4, 1, 4, 2).Style.Font.FontColor = XLColor.White;
        // Metrics fill rows 5 to 8 under the header in row 4. Values go through ToString, so they
        // land as text, while the breakdown sheets store the numbers themselves.
        for (int i = 0; i < kpis.Length; i++) { summary.Cell(5 + i, 1).Value = kpis[i].Item1; summary.Cell(5 + i, 2).Value = kpis[i].Item2.ToString(); }
        summary.Columns().AdjustToContents();

        // Adds one worksheet per breakdown, with a styled header in row 1 and one row per
        // IncidentStatRow from row 2 on.
        void Sheet(string name, string key, IReadOnlyList<IncidentStatRow> rows)
        {
            var ws = wb.Worksheets.Add(name);
            ws.Cell(1, 1).Value = key; ws.Cell(1, 2).Value = "Incidents"; ws.Cell(1, 3).Value = "Hours"; ws.Cell(1, 4).Value = "Miles";
            var hdr = ws.Range(1, 1, 1, 4);
            hdr.Style.Font.Bold = true; hdr.Style.Fill.BackgroundColor = accent; hdr.Style.Font.FontColor = XLColor.White;
            int row = 2;
            foreach (var s in rows)
            {
                ws.Cell(row, 1).Value = s.Label; ws.Cell(row, 2).Value = s.Incidents; ws.Cell(row, 3).Value = s.Hours; ws.Cell(row, 4).Value = s.Miles;
                row++;
            }
            // Widths are fitted after the data is written, so they take the longest label into
            // account.
            ws.Columns().AdjustToContents();
        }
        Sheet("By Type", "Type", r.ByType);
        Sheet("By Member", "Member", r.ByMember);
        Sheet("By Agency", "Requesting Agency", r.ByAgency);

        wb.SaveAs(filePath);
    }

    /// <summary>Generated (on-command) PDF summary of incident activity for a period.</summary>
    public void ExportSummaryPdf(IncidentReport r, string filePath)
    {
        // Uses the same page setup and styling as the after-action report, but with a four-box KPI
        // row and three breakdown tables in place of the incident fields.
        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(36);
                page.DefaultTextStyle(t => t.FontSize(10).FontColor(Ink));

                page.Header().Column(col =>
                {
                    col.Item().Text("Incident Response Report").FontSize(20).Bold().FontColor(Accent);
                    col.Item().Text($"Period: {r.FromDate:MMM d, yyyy} – {r.ToDate:MMM d, yyyy}")
                        .FontSize(10).FontColor(Muted);
                    col.Item().PaddingTop(6).LineHorizontal(1).LineColor(Accent);
                });

                page.Content().PaddingTop(14).Column(col =>
                {
                    // KPI row
                    col.Item().Row(row =>
                    {
                        Kpi(row, "INCIDENTS", r.TotalIncidents.ToString());
                        Kpi(row, "RESPONDER-HOURS", H(r.TotalResponderHours));
                        Kpi(row, "MILES", H(r.TotalMiles));
                        Kpi(row, "MEMBERS", r.RespondingMembers.ToString());
                    });

                    // Appends a titled table for one breakdown to the content column; each row
                    // adds four cells to match the four column widths.
                    void Breakdown(string title, string key, IReadOnlyList<IncidentStatRow> rows)
                    {
                        col.Item().PaddingTop(18).Text(title).FontSize(13).SemiBold();
                        col.Item().PaddingTop(6).Table(table =>
                        {
                            table.ColumnsDefinition(c =>
                            {
                                c.RelativeColumn(3.5f); c.RelativeColumn(1.2f); c.RelativeColumn(1.2f); c.RelativeColumn(1.2f);
                            });
                            table.Header(h =>
                            {
                                HeaderCell(h.Cell(), key); HeaderCell(h.Cell(), "Incidents");
                                HeaderCell(h.Cell(), "Hours"); HeaderCell(h.Cell(), "Miles");
                            });
                            foreach (var s in rows)
                            {
                                BodyCell(table.Cell(), s.Label);
                                BodyCell(table.Cell(), s.Incidents.ToString());
                                BodyCell(table.Cell(), H(s.Hours));
                                BodyCell(table.Cell(), H(s.Miles));
                            }
                        });
                    }
                    Breakdown("By Type", "Type", r.ByType);
                    Breakdown("By Member", "Member", r.ByMember);
                    Breakdown("By Requesting Agency", "Agency", r.ByAgency);
                });

                page.Footer().AlignCenter().Text(t => t.Span("Northfield Search Team").FontColor(Muted).FontSize(8));
            });
        }).GeneratePdf(filePath);
    }

    /// <summary>
    /// Each call adds an equal-width RelativeItem, so the four calls above split the row into
    /// quarters; PaddingRight keeps the boxes apart.
    /// </summary>
    private static void Kpi(RowDescriptor row, string label, string value)
    {
        row.RelativeItem().PaddingRight(8).Border(0.75f).BorderColor("#DDE3EC").Padding(10)
            .Column(c =>
            {
                c.Item().Text(label).FontSize(8).SemiBold().FontColor(Muted);
                c.Item().PaddingTop(2).Text(value).FontSize(20).Bold().FontColor(Ink);
            });
    }

    private static void HeaderCell(IContainer cell, string text) =>
        cell.Background(Accent).Padding(5).Text(text).FontSize(9).SemiBold().FontColor("#FFFFFF");

    /// <summary>
    /// A thin light bottom border separates body rows.
    /// </summary>
    private static void BodyCell(IContainer cell, string text) =>
        cell.BorderBottom(0.5f).BorderColor("#E5E9F0").PaddingVertical(5).PaddingHorizontal(5).Text(text).FontSize(9);
}
