/*
 * Turns one stored resource request, looked up by id, into a one-page A4 ICS 213 RR PDF that also
 * shows the organization's names. The lookup and the organization read happen eagerly when the
 * document is built, while the page layout is described through QuestPDF's fluent callbacks. Small
 * static helpers give labelled fields and table cells a shared look, and each helper turns a blank
 * value into a single space.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.Services;

/// <summary>
/// Produces an ICS 213 RR (Resource Request) PDF. Pure QuestPDF, no UI dependencies.
/// </summary>
public class ResourceRequestExporter : IResourceRequestExporter
{
    /// <summary>
    /// Hex colors shared by the layout and the helpers. Ink is the default text color set on the
    /// page.
    /// </summary>
    private const string Ink = "#16324F";
    private const string Accent = "#2F6FED";
    private const string Muted = "#5A6B84";
    private const string Line = "#E5E9F0";

    private readonly IResourceManagementService _resources;
    private readonly IOrganizationService _org;

    static ResourceRequestExporter()
    {
        // Runs once, before any instance is created. It sets QuestPDF's process-wide license
        // setting, which PDF generation needs.
        QuestPDF.Settings.License = LicenseType.Community;
    }

    public ResourceRequestExporter(IResourceManagementService resources, IOrganizationService org)
    {
        _resources = resources;
        _org = org;
    }

    /// <summary>
    /// If no request matches the id, BuildDocument throws before GeneratePdf runs.
    /// </summary>
    public void Export(Guid requestId, string path) => BuildDocument(requestId).GeneratePdf(path);

    public Document BuildDocument(Guid requestId)
    {
        // When several requests share the id, the first match is used. When none matches, an
        // InvalidOperationException names the missing id.
        var req = _resources.GetRequests().FirstOrDefault(r => r.Id == requestId)
                  ?? throw new InvalidOperationException($"Resource request {requestId} not found.");
        var org = _org.Get();

        return Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(32);
                page.DefaultTextStyle(t => t.FontColor(Ink).FontSize(9));

                page.Content().Column(col =>
                {
                    // Header: ICS 213 RR
                    col.Item().Row(row =>
                    {
                        row.RelativeItem().Column(c =>
                        {
                            c.Item().Text(org.DisplayName).FontSize(16).FontColor(Accent).Bold();
                            // The legal name appears only when it is not blank and differs from
                            // the display name, so the same name is never printed twice.
                            if (!string.IsNullOrWhiteSpace(org.LegalName) &&
                                org.LegalName != org.DisplayName)
                                c.Item().Text(org.LegalName).FontSize(8).FontColor(Muted);
                        });
                        // The title block has a fixed width of 210 points. The organization column
                        // gets the rest of the row.
                        row.ConstantItem(210).AlignRight().Column(c =>
                        {
                            c.Item().Text("ICS 213 RR").FontSize(20).Bold().FontColor(Ink);
                            c.Item().Text("Resource Request").FontSize(10).SemiBold()
                                .FontColor(Muted);
                        });
                    });

                    col.Item().PaddingTop(6).LineHorizontal(1).LineColor(Accent);

                    // Top info row
                    col.Item().PaddingTop(8).Row(row =>
                    {
                        // The relative weights 2:3:2:2 split the row into ninths, so the incident
                        // name gets a third of the width.
                        Field(row.RelativeItem(2), "Request No.", req.Number);
                        Field(row.RelativeItem(3), "Incident",
                            string.IsNullOrWhiteSpace(req.IncidentName) ? "—" : req.IncidentName);
                        Field(row.RelativeItem(2), "Priority", req.Priority.ToString());
                        // HHmm gives 24-hour time with no colon, so 14:05 prints as 1405.
                        Field(row.RelativeItem(2), "Date/Time",
                            req.CreatedAt.ToString("MM/dd/yyyy HHmm"));
                    });

                    // Resource table
                    col.Item().PaddingTop(10).Text("Resource Requested").FontSize(11).Bold()
                        .FontColor(Accent);
                    // Three columns have fixed widths of 50, 90 and 80 points. The item column
                    // takes whatever width is left.
                    col.Item().PaddingTop(4).Table(table =>
                    {
                        table.ColumnsDefinition(c =>
                        {
                            c.ConstantColumn(50);
                            c.RelativeColumn(1);
                            c.ConstantColumn(90);
                            c.ConstantColumn(80);
                        });
                        table.Header(h =>
                        {
                            HeaderCell(h.Cell(), "Qty");
                            HeaderCell(h.Cell(), "Item / Kind of resource");
                            HeaderCell(h.Cell(), "NIMS Type");
                            HeaderCell(h.Cell(), "Kind");
                        });
                        // Body cells fill the columns left to right in the order they are added.
                        // Four cells, one per column, make exactly one data row under the header.
                        BodyCell(table.Cell(), req.Quantity.ToString());
                        BodyCell(table.Cell(), req.DisplayItem);
                        BodyCell(table.Cell(), req.TypeLabel);
                        BodyCell(table.Cell(), req.Kind.ToString());
                    });

                    // Request metadata
                    col.Item().PaddingTop(10).Row(row =>
                    {
                        Field(row.RelativeItem(), "Requested By", req.RequestedBy);
                        // A request with no NeededBy value shows an em dash instead of a blank.
                        Field(row.RelativeItem(), "Needed By",
                            req.NeededBy?.ToString("MM/dd/yyyy HHmm") ?? "—");
                    });
                    col.Item().PaddingTop(4).Row(row =>
                    {
                        Field(row.RelativeItem(), "Deliver / Report To", req.DeliverTo);
                        Field(row.RelativeItem(), "Source / Filled By", req.Source);
                    });
                    col.Item().PaddingTop(4).Row(row =>
                    {
                        Field(row.RelativeItem(), "Status", req.Status.ToString());
                        // An empty field fills the other half of the row. This keeps Status at the
                        // same half width as the fields in the rows above.
                        Field(row.RelativeItem(), "", "");
                    });

                    // The Notes heading and text are left out entirely when the notes are null or
                    // whitespace.
                    if (!string.IsNullOrWhiteSpace(req.Notes))
                    {
                        col.Item().PaddingTop(10).Text("Notes").FontSize(11).Bold()
                            .FontColor(Accent);
                        col.Item().PaddingTop(3).Text(req.Notes).FontSize(9.5f);
                    }
                });

                page.Footer().PaddingTop(6).Text(
                        "Generated by Rescue 712. Verify before operational use.")
                    .FontSize(7).FontColor(Muted);
            });
        });
    }

    private static void Field(IContainer cell, string label, string value)
    {
        cell.Column(c =>
        {
            c.Item().Text(label.ToUpperInvariant()).FontSize(6.5f).SemiBold().FontColor(Muted);
            // Null or whitespace values become a single space, so every field still has a value
            // line under its label.
            c.Item().Text(string.IsNullOrWhiteSpace(value) ? " " : value).FontSize(9.5f)
                .FontColor(Ink);
        });
    }

    private static void HeaderCell(IContainer cell, string text) =>
        cell.Background(Accent).Padding(4)
            .Text(text).FontSize(8.5f).SemiBold().FontColor("#FFFFFF");

    /// <summary>
    /// Null or whitespace text becomes a single space, as in Field. The thin bottom border
    /// separates the table rows.
    /// </summary>
    private static void BodyCell(IContainer cell, string text) =>
        cell.BorderBottom(0.5f).BorderColor(Line).PaddingVertical(3).PaddingHorizontal(4)
            .Text(string.IsNullOrWhiteSpace(text) ? " " : text).FontSize(8.5f);
}
