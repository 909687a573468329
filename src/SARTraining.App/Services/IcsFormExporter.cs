/*
 * Turns incident data into printable PDF forms. The exporter asks the injected form service for
 * one data object per requested form kind, and a matching body method lays that object out on a
 * QuestPDF page. Export and ExportPacket both go through BuildDocument, which adds one page
 * definition per kind in the order given, so a packet is a single PDF whose forms follow the input
 * sequence. Each page picks A4 portrait or landscape by kind and gets the same footer. Every body
 * method starts by drawing the shared header block, and the cell and title helpers keep fonts,
 * padding and colors uniform across forms.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.Services;

/// <summary>
/// Renders real ICS forms to PDF in a layout that mirrors the official ones:
/// form number + title, a header block (organization, AHJ, incident name,
/// incident no., operational period, prepared by), then the form's purpose-built
/// tables under section headings, with an Rescue 712 footer. The data behind each
/// form comes from <see cref="IIcsFormService"/>.
/// </summary>
public class IcsFormExporter : IIcsFormExporter
{
    // Print palette: dark ink for plans, an ICS steel-blue accent for form chrome.
    private const string Ink = "#16324F";
    /// <summary>
    /// Accent colors headings, rules and table header backgrounds. Muted is used for labels,
    /// placeholders and the footer. Line is the thin divider drawn under each body cell.
    /// </summary>
    private const string Accent = "#2F6FED";
    private const string Muted = "#5A6B84";
    private const string Line = "#E5E9F0";
    /// <summary>
    /// Supplies the form data; one of its Build methods is called for each form page that is
    /// composed.
    /// </summary>
    private readonly IIcsFormService _forms;

    static IcsFormExporter()
    {
        // A static constructor runs once, before the first exporter is constructed, so the
        // QuestPDF license setting is in place before any document from this class is generated.
        QuestPDF.Settings.License = LicenseType.Professional;
    }

    public IcsFormExporter(IIcsFormService forms)
    {
        _forms = forms;
    }

    /// <summary>
    /// Wraps the single kind in a one-element array, so a lone form takes the same page-building
    /// path as a packet; GeneratePdf then writes the result to path.
    /// </summary>
    public void Export(IcsFormKind kind, Guid incidentId, string path)
        => BuildDocument(new[] { kind }, incidentId).GeneratePdf(path);

    /// <summary>
    /// Each kind gets its own page definition in enumeration order. Duplicates are not removed, so
    /// a kind listed twice is rendered twice, and an empty sequence adds no page definitions.
    /// </summary>
    public void ExportPacket(IEnumerable<IcsFormKind> kinds, Guid incidentId, string path)
        => BuildDocument(kinds, incidentId).GeneratePdf(path);

    /// <summary>Builds the document for one or more forms.</summary>
    public Document BuildDocument(IEnumerable<IcsFormKind> kinds, Guid incidentId)
        => Document.Create(c =>
        {
            // Every kind is composed into the same document container, which is why a packet comes
            // out as one file rather than one file per form.
            foreach (var k in kinds)
                Compose(c, k, incidentId);
        });

    private void Compose(IDocumentContainer container, IcsFormKind kind, Guid incidentId)
    {
        // The four wide-table forms (204, 220, 205 and 211) get landscape A4. Every other kind
        // prints portrait, including any kind not listed here.
        var landscape = kind is IcsFormKind.Ics204 or IcsFormKind.Ics220
            or IcsFormKind.Ics205 or IcsFormKind.Ics211;
        container.Page(page =>
        {
            page.Size(landscape ? PageSizes.A4.Landscape() : PageSizes.A4);
            page.Margin(32);
            // The 9pt Ink default applies to every text span on the page unless a helper sets its
            // own size or color.
            page.DefaultTextStyle(t => t.FontColor(Ink).FontSize(9));
            page.Content().Column(col =>
            {
                // Each case fetches that form's data for the incident and passes it to the
                // matching body method. A kind with no case leaves the content column empty, but
                // the page and its footer are still produced.
                switch (kind)
                {
                    case IcsFormKind.Ics201:
                        Body201(col, _forms.Build201(incidentId));
                        break;
                    case IcsFormKind.Ics202:
                        Body202(col, _forms.Build202(incidentId));
                        break;
                    case IcsFormKind.Ics203:
                        Body203(col, _forms.Build203(incidentId));
                        break;
                    case IcsFormKind.Ics204:
                        Body204(col, _forms.Build204(incidentId));
                        break;
                    case IcsFormKind.Ics205:
                        Body205(col, _forms.Build205(incidentId));
                        break;
                    case IcsFormKind.Ics211:
                        Body211(col, _forms.Build211(incidentId));
                        break;
                    case IcsFormKind.Ics214:
                        Body214(col, _forms.Build214(incidentId));
                        break;
                    case IcsFormKind.Ics220:
                        Body220(col, _forms.Build220(incidentId));
                        break;
                }
            });
            // The disclaimer fills the flexible left side. The counter sits in a fixed 120pt
            // right-aligned slot and prints as current / total, for example 2 / 5.
            page.Footer().PaddingTop(6).Row(r =>
            {
                r.RelativeItem().Text(t =>
                    t.Span("Auto-filled by Rescue 712. Verify before operational use.").FontSize(7).FontColor(Muted));
                r.ConstantItem(120).AlignRight().Text(t =>
                {
                    t.CurrentPageNumber().FontSize(7).FontColor(Muted);
                    t.Span(" / ").FontSize(7).FontColor(Muted);
                    t.TotalPages().FontSize(7).FontColor(Muted);
                });
            });
        });
    }

    // --- shared --------------------------------------------------------

    private static void Header(ColumnDescriptor col, IcsFormKind kind, IcsHeader h)
    {
        // Organization identity goes in the flexible left column, and the form number and title go
        // in a fixed 210pt block on the right, so a long organization name wraps rather than
        // squeezing the form number.
        col.Item().Row(row =>
        {
            row.RelativeItem().Column(c =>
            {
                c.Item().Text(h.OrgName).FontSize(16).Bold().FontColor(Accent);
                // The legal name is shown only when it is present and differs from the display
                // name. The comparison is ordinal and case-sensitive, so names that differ only in
                // case both print.
                if (!string.IsNullOrWhiteSpace(h.OrgLegalName) && h.OrgLegalName != h.OrgName)
                    c.Item().Text(h.OrgLegalName).FontSize(8).FontColor(Muted);
                if (!string.IsNullOrWhiteSpace(h.Ahj))
                    c.Item().Text("AHJ: " + h.Ahj).FontSize(8).FontColor(Muted);
            });
            row.ConstantItem(210).AlignRight().Column(c =>
            {
                c.Item().Text(IcsForm.Number(kind)).FontSize(20).Bold().FontColor(Ink);
                c.Item().Text(IcsForm.Title(kind)).FontSize(10).SemiBold().FontColor(Muted);
            });
        });

        // This accent rule separates the identity block from the incident fields below it.
        col.Item().PaddingTop(6).LineHorizontal(1).LineColor(Accent);

        // Both field rows use 3:2:3 ratios so their cells line up vertically. On portrait A4 about
        // 531pt is left after the 32pt margins, giving cells of roughly 199, 133 and 199pt.
        col.Item().PaddingTop(6).Row(row =>
        {
            HeaderField(row.RelativeItem(3), "Incident Name", h.IncidentName);
            HeaderField(row.RelativeItem(2), "Incident No.", h.IncidentNumber);
            HeaderField(row.RelativeItem(3), "Operational Period", h.OperationalPeriod);
        });
        col.Item().PaddingTop(3).Row(row =>
        {
            HeaderField(row.RelativeItem(3), "Prepared By", h.PreparedBy);
            // The timestamp prints month/day/year, then 24-hour time with no colon, so 14:30
            // prints as 1430. The / characters in a custom .NET format take the current culture's
            // date separator.
            HeaderField(row.RelativeItem(2), "Date/Time", h.PreparedAt.ToString("MM/dd/yyyy HHmm"));
            // This blank third cell keeps the second row on the same 3:2:3 grid as the first.
            HeaderField(row.RelativeItem(3), "", "");
        });
        // An empty padded item leaves an 8pt gap between the header and the form body.
        col.Item().PaddingTop(8);
    }

    /// <summary>
    /// Puts a small uppercase label over its value. A blank or whitespace value becomes a single
    /// space, so the value line is still emitted under the label.
    /// </summary>
    private static void HeaderField(IContainer cell, string label, string value)
    {
        cell.Column(c =>
        {
            // ToUpperInvariant makes the label casing independent of the machine's culture.
            c.Item().Text(label.ToUpperInvariant()).FontSize(6.5f).SemiBold().FontColor(Muted);
            c.Item().Text(string.IsNullOrWhiteSpace(value) ? " " : value).FontSize(9.5f).FontColor(Ink);
        });
    }

    private static void SectionTitle(ColumnDescriptor col, string text)
        => col.Item().PaddingTop(10).Text(text).FontSize(11).Bold().FontColor(Accent);

    /// <summary>
    /// Cells added through table.Header are repeated by QuestPDF at the top of each page a long
    /// table continues onto.
    /// </summary>
    private static void HeaderCell(IContainer cell, string text)
        => cell.Padding(4).Background(Accent).Text(text).FontSize(8.5f).SemiBold().FontColor("#FFFFFF");

    /// <summary>
    /// Null, empty or whitespace text becomes a single space, so every cell still draws its 0.5pt
    /// bottom divider and the rows stay visually separated.
    /// </summary>
    private static void BodyCell(IContainer cell, string? text)
        => cell.BorderBottom(0.5f).BorderColor(Line).PaddingVertical(3).PaddingHorizontal(4)
            .Text(string.IsNullOrWhiteSpace(text) ? " " : text).FontSize(8.5f);

    // --- 211 check-in list ---------------------------------------------

    private static void Body211(ColumnDescriptor col, Ics211Form f)
    {
        Header(col, IcsFormKind.Ics211, f.Header);
        // The check-in location line is drawn only when a non-blank location exists; otherwise the
        // table follows the header directly.
        if (!string.IsNullOrWhiteSpace(f.CheckInLocation))
            col.Item().PaddingBottom(4).Text(t =>
            {
                t.Span("Check-In Location:  ").FontSize(8.5f).SemiBold().FontColor(Muted);
                t.Span(f.CheckInLocation).FontSize(9.5f);
            });

        col.Item().Table(table =>
        {
            table.ColumnsDefinition(c =>
            {
                // The fixed 28pt line-number column is followed by five relative columns sharing
                // the rest in a 2.4:2:2:1.4:0.9 ratio. That makes six columns, matching the six
                // header and six body cells per row.
                c.ConstantColumn(28);
                c.RelativeColumn(2.4f);
                c.RelativeColumn(2);
                c.RelativeColumn(2);
                c.RelativeColumn(1.4f);
                c.RelativeColumn(0.9f);
            });
            table.Header(h =>
            {
                HeaderCell(h.Cell(), "#");
                HeaderCell(h.Cell(), "Name");
                HeaderCell(h.Cell(), "ICS Position");
                HeaderCell(h.Cell(), "Home Agency/Team");
                HeaderCell(h.Cell(), "Check-In");
                HeaderCell(h.Cell(), "Miles");
            });
            // Table cells flow left to right and wrap after the last column. Each row must
            // therefore add exactly six cells in column order, or every later cell shifts into the
            // wrong column.
            foreach (var r in f.Rows)
            {
                BodyCell(table.Cell(), r.Line.ToString());
                BodyCell(table.Cell(), r.Name);
                BodyCell(table.Cell(), r.Position);
                BodyCell(table.Cell(), r.HomeAgency);
                BodyCell(table.Cell(), r.CheckInTime);
                BodyCell(table.Cell(), r.Miles);
            }
        });
        // An empty list still draws the header-only table, followed by an italic notice. Otherwise
        // a count line follows; for example, 14 rows print "Total checked in: 14".
        if (f.Rows.Count == 0)
            col.Item().PaddingTop(8).Text("No responders checked in.").Italic().FontColor(Muted);
        else
            col.Item().PaddingTop(6).Text($"Total checked in: {f.Rows.Count}").FontSize(9).SemiBold().FontColor(Muted);
    }

    // --- 201 ----------------------------------------------------------

    private static void Body201(ColumnDescriptor col, Ics201Form f)
    {
        Header(col, IcsFormKind.Ics201, f.Header);

        // A reminder to attach a map is appended to a recorded map note. With no note, a
        // placeholder saying no location was recorded is shown instead.
        Field(col, "Map / Sketch", string.IsNullOrWhiteSpace(f.MapNote)
            ? "Attach map. (No location recorded.)"
            : f.MapNote + "   — attach map/GPS.");

        SectionTitle(col, "Situation Summary");
        col.Item().PaddingTop(3).Text(string.IsNullOrWhiteSpace(f.SituationSummary) ? "—" : f.SituationSummary)
            .FontSize(9.5f);

        SectionTitle(col, "Current & Planned Objectives");
        // Missing objectives print a placeholder. The color repeats the same blank test, so the
        // placeholder is always muted and real text always uses Ink.
        col.Item().PaddingTop(3).Text(string.IsNullOrWhiteSpace(f.CurrentObjectives) ? "(To be completed.)" : f.CurrentObjectives)
            .FontSize(9.5f).FontColor(string.IsNullOrWhiteSpace(f.CurrentObjectives) ? Muted : Ink);

        SectionTitle(col, "Current Actions");
        col.Item().PaddingTop(3).Text(f.CurrentActions).FontSize(9.5f);

        SectionTitle(col, "Current Organization");
        col.Item().PaddingTop(3).Text(t =>
        {
            t.Span("Incident Commander:  ").SemiBold().FontColor(Muted);
            t.Span(string.IsNullOrWhiteSpace(f.IncidentCommander) ? "(assign)" : f.IncidentCommander);
        });

        // The personnel total in the title comes from the form data, not from summing the rows
        // below. For example, a total of 9 prints "Resource Summary · 9 personnel".
        SectionTitle(col, $"Resource Summary  ·  {f.TotalPersonnel} personnel");
        col.Item().PaddingTop(4).Table(table =>
        {
            table.ColumnsDefinition(c =>
            {
                c.RelativeColumn(3);
                // A fixed 80pt personnel column sits between two equal relative columns for
                // resource name and notes.
                c.ConstantColumn(80);
                c.RelativeColumn(3);
            });
            table.Header(h =>
            {
                HeaderCell(h.Cell(), "Resource");
                HeaderCell(h.Cell(), "Personnel");
                HeaderCell(h.Cell(), "Notes");
            });
            foreach (var r in f.Resources)
            {
                BodyCell(table.Cell(), r.Resource);
                BodyCell(table.Cell(), r.Personnel.ToString());
                BodyCell(table.Cell(), r.Notes);
            }
        });
        // The header-only table is kept when there are no resources, and this notice follows it.
        if (f.Resources.Count == 0)
            col.Item().PaddingTop(6).Text("No resources assigned.").Italic().FontColor(Muted);
    }

    /// <summary>
    /// The fixed 120pt label column makes labels line up across successive Field rows; the value
    /// takes the remaining width.
    /// </summary>
    private static void Field(ColumnDescriptor col, string label, string value)
    {
        col.Item().PaddingTop(6).Row(row =>
        {
            row.ConstantItem(120).Text(label).FontSize(9).SemiBold().FontColor(Muted);
            row.RelativeItem().Text(value).FontSize(9.5f);
        });
    }

    // --- 214 -------------------------------------------------------

    private static void Body214(ColumnDescriptor col, Ics214Form f)
    {
        Header(col, IcsFormKind.Ics214, f.Header);

        Field(col, "Unit Name", f.UnitName);

        SectionTitle(col, "Resources Assigned");
        // A dash stands in for an empty list. Otherwise each entry becomes its own bulleted line,
        // and the loop adds nothing when the list is empty.
        if (f.ResourcesAssigned.Count == 0)
            col.Item().PaddingTop(3).Text("—").FontColor(Muted);
        foreach (var r in f.ResourcesAssigned)
            col.Item().PaddingTop(1).Text("•  " + r).FontSize(9.5f);

        SectionTitle(col, "Activity Log");
        col.Item().PaddingTop(4).Table(table =>
        {
            table.ColumnsDefinition(c =>
            {
                // A fixed 90pt time column; the activity text gets all remaining width.
                c.ConstantColumn(90);
                c.RelativeColumn();
            });
            table.Header(h =>
            {
                HeaderCell(h.Cell(), "Date/Time");
                HeaderCell(h.Cell(), "Notable Activities");
            });
            foreach (var e in f.Log)
            {
                BodyCell(table.Cell(), e.Time);
                BodyCell(table.Cell(), e.Activity);
            }
        });
        // The header-only log table stays, and this notice appears below it.
        if (f.Log.Count == 0)
            col.Item().PaddingTop(6).Text("No activity recorded.").Italic().FontColor(Muted);
    }

    // --- 205 -------------------------------------------------------

    private static void Body205(ColumnDescriptor col, Ics205Form f)
    {
        Header(col, IcsFormKind.Ics205, f.Header);
        col.Item().Table(table =>
        {
            table.ColumnsDefinition(c =>
            {
                // Ch# is fixed at 28pt and the other seven columns share the rest
                // 1:1.4:1.6:1.7:1.7:1:2. The loop below must add eight cells per row in this
                // order.
                c.ConstantColumn(28);
                c.RelativeColumn();
                c.RelativeColumn(1.4f);
                c.RelativeColumn(1.6f);
                c.RelativeColumn(1.7f);
                c.RelativeColumn(1.7f);
                c.RelativeColumn();
                c.RelativeColumn(2);
            });
            table.Header(h =>
            {
                HeaderCell(h.Cell(), "Ch#");
                HeaderCell(h.Cell(), "Zone");
                HeaderCell(h.Cell(), "Channel");
                HeaderCell(h.Cell(), "Function");
                HeaderCell(h.Cell(), "RX Freq / Tone");
                HeaderCell(h.Cell(), "TX Freq / Tone");
                HeaderCell(h.Cell(), "Mode");
                HeaderCell(h.Cell(), "Remarks");
            });
            foreach (var r in f.Rows)
            {
                BodyCell(table.Cell(), r.ChannelNumber);
                BodyCell(table.Cell(), r.Zone);
                BodyCell(table.Cell(), r.ChannelName);
                BodyCell(table.Cell(), r.Function);
                BodyCell(table.Cell(), r.RxFreqTone);
                BodyCell(table.Cell(), r.TxFreqTone);
                BodyCell(table.Cell(), r.Mode);
                BodyCell(table.Cell(), r.Remarks);
            }
        });
        // With no channels, the header-only table is followed by this notice.
        if (f.Rows.Count == 0)
            col.Item().PaddingTop(8).Text("No channels in the team plan.").Italic().FontColor(Muted);
    }

    // --- 202 -------------------------------------------------------

    private static void Body202(ColumnDescriptor col, Ics202Form f)
    {
        Header(col, IcsFormKind.Ics202, f.Header);
        // The operational period line prints even when no plan exists, because it comes before the
        // plan check.
        col.Item().Text(t =>
        {
            t.Span("Operational Period:  ").FontSize(9).SemiBold().FontColor(Muted);
            t.Span(f.OperationalPeriodLabel).FontSize(10).SemiBold();
        });

        // Without a plan, only the header and period line are drawn before returning, so no
        // section titles appear.
        if (!f.HasPlan)
        {
            col.Item().PaddingTop(10).Text("No operational period planned yet. Build a plan in Mission Planning.")
                .Italic().FontColor(Muted);
            return;
        }

        SectionTitle(col, "Objectives");
        // The placeholder covers an empty list, and the numbering loop then adds no rows.
        if (f.Objectives.Count == 0)
            col.Item().PaddingTop(3).Text("(No objectives entered.)").FontColor(Muted);
        // The counter is incremented inside each row's callback as that row is added, so three
        // objectives are numbered 1., 2. and 3.
        int n = 1;
        foreach (var o in f.Objectives)
        {
            col.Item().PaddingTop(2).Row(row =>
            {
                row.ConstantItem(22).Text($"{n++}.").FontColor(Muted).SemiBold();
                row.RelativeItem().Text(o).FontSize(9.5f);
            });
        }

        SectionTitle(col, "Safety Message / Plan");
        col.Item().PaddingTop(3).Text(string.IsNullOrWhiteSpace(f.SafetyMessage) ? "—" : f.SafetyMessage).FontSize(9.5f);

        SectionTitle(col, "Communications Summary");
        col.Item().PaddingTop(3).Text(string.IsNullOrWhiteSpace(f.CommsSummary) ? "—" : f.CommsSummary).FontSize(9.5f);
    }

    // --- 204 ------------------------------------------------------

    private static void Body204(ColumnDescriptor col, Ics204Form f)
    {
        Header(col, IcsFormKind.Ics204, f.Header);
        col.Item().Text(t =>
        {
            t.Span("Operational Period:  ").FontSize(9).SemiBold().FontColor(Muted);
            t.Span(f.OperationalPeriodLabel).FontSize(10).SemiBold();
        });

        // A missing plan and a plan with zero assignments both produce the same notice and early
        // return, so the safety message is skipped in either case.
        if (!f.HasPlan || f.Assignments.Count == 0)
        {
            col.Item().PaddingTop(10).Text("No tactical assignments planned yet. Build a plan in Mission Planning.")
                .Italic().FontColor(Muted);
            return;
        }

        // Each assignment gets its own block: a name/status bar, supervisor and area fields, a
        // resource table, and the work assignment text.
        foreach (var a in f.Assignments)
        {
            // assignment header bar
            col.Item().PaddingTop(12).BorderBottom(1.5f).BorderColor(Accent).PaddingBottom(3)
                .Row(row =>
                {
                    row.RelativeItem().Text(a.Name).FontSize(12).Bold().FontColor(Accent);
                    // The status sits in a fixed 120pt right-aligned slot, so the name column
                    // absorbs any extra width.
                    row.ConstantItem(120).AlignRight().Text(a.Status).FontSize(9).SemiBold().FontColor(Muted);
                });

            col.Item().PaddingTop(3).Row(row =>
            {
                // Two equal fields reuse HeaderField, so a blank supervisor or area still prints
                // its label over an empty line.
                HeaderField(row.RelativeItem(), "Supervisor", a.Supervisor);
                HeaderField(row.RelativeItem(), "Area / Segment", a.Area);
            });

            col.Item().PaddingTop(6).Text("Resources").FontSize(9).SemiBold().FontColor(Muted);
            col.Item().PaddingTop(2).Table(table =>
            {
                table.ColumnsDefinition(c =>
                {
                    c.RelativeColumn(2);
                    c.RelativeColumn(2);
                });
                table.Header(h =>
                {
                    HeaderCell(h.Cell(), "Name");
                    HeaderCell(h.Cell(), "Role");
                });
                foreach (var r in a.Resources)
                {
                    BodyCell(table.Cell(), r.Name);
                    BodyCell(table.Cell(), r.Role);
                }
            });
            // An empty resource list keeps its header-only table and adds a smaller italic notice.
            if (a.Resources.Count == 0)
                col.Item().PaddingTop(2).Text("No responders assigned.").FontSize(8.5f).Italic().FontColor(Muted);

            col.Item().PaddingTop(6).Text("Work Assignment").FontSize(9).SemiBold().FontColor(Muted);
            col.Item().PaddingTop(2).Text(string.IsNullOrWhiteSpace(a.WorkAssignment) ? "—" : a.WorkAssignment)
                .FontSize(9.5f);
        }

        // The safety message is drawn once, after all assignment blocks, and only when it is
        // non-blank.
        if (!string.IsNullOrWhiteSpace(f.SafetyMessage))
        {
            SectionTitle(col, "Safety Message");
            col.Item().PaddingTop(3).Text(f.SafetyMessage).FontSize(9.5f);
        }
    }

    // --- 203 ---------------------------------------------------------------

    private static void Body203(ColumnDescriptor col, Ics203Form f)
    {
        Header(col, IcsFormKind.Ics203, f.Header);

        // With no roster data, a notice is drawn and the method returns before any section is
        // rendered.
        if (!f.HasData)
        {
            col.Item().PaddingTop(10).Text(
                    "No command roster yet. Assign ICS roles on the incident responders, or build a plan.")
                .Italic().FontColor(Muted);
            return;
        }

        // Each section gets its own title and a 2:3 two-column table. A section with no rows still
        // shows its title and header row.
        foreach (var section in f.Sections)
        {
            SectionTitle(col, section.Title);
            col.Item().PaddingTop(4).Table(table =>
            {
                table.ColumnsDefinition(c =>
                {
                    c.RelativeColumn(2);
                    c.RelativeColumn(3);
                });
                table.Header(h =>
                {
                    HeaderCell(h.Cell(), "Position / Division");
                    HeaderCell(h.Cell(), "Name");
                });
                foreach (var row in section.Rows)
                {
                    BodyCell(table.Cell(), row.Position);
                    BodyCell(table.Cell(), row.Name);
                }
            });
        }
    }

    // --- 220 -------------------------------------------------------

    private static void Body220(ColumnDescriptor col, Ics220Form f)
    {
        Header(col, IcsFormKind.Ics220, f.Header);
        col.Item().Text(t =>
        {
            t.Span("Operational Period:  ").FontSize(9).SemiBold().FontColor(Muted);
            t.Span(f.OperationalPeriodLabel).FontSize(10).SemiBold();
        });

        // With no air data, the method returns before either table, so the communications section
        // is skipped as well.
        if (!f.HasData)
        {
            col.Item().PaddingTop(10).Text("No air assets. Add drones/UAS in Drone Operations.")
                .Italic().FontColor(Muted);
            return;
        }

        SectionTitle(col, "Aircraft / UAS");
        col.Item().PaddingTop(4).Table(table =>
        {
            table.ColumnsDefinition(c =>
            {
                // Six relative columns sharing width 1.2:2:1.6:1.4:1:1.4; each aircraft row must
                // add six cells in this order.
                c.RelativeColumn(1.2f);
                c.RelativeColumn(2);
                c.RelativeColumn(1.6f);
                c.RelativeColumn(1.4f);
                c.RelativeColumn(1);
                c.RelativeColumn(1.4f);
            });
            table.Header(h =>
            {
                HeaderCell(h.Cell(), "Call Sign");
                HeaderCell(h.Cell(), "Type");
                HeaderCell(h.Cell(), "Function");
                HeaderCell(h.Cell(), "Pilot");
                HeaderCell(h.Cell(), "Status");
                HeaderCell(h.Cell(), "Sensors");
            });
            foreach (var ac in f.Aircraft)
            {
                BodyCell(table.Cell(), ac.CallSign);
                BodyCell(table.Cell(), ac.Type);
                BodyCell(table.Cell(), ac.Function);
                BodyCell(table.Cell(), ac.Pilot);
                BodyCell(table.Cell(), ac.Status);
                BodyCell(table.Cell(), ac.Sensors);
            }
        });

        SectionTitle(col, "Air-to-Ground / Interop Communications");
        // The aircraft table has already been drawn at this point. An empty communications list
        // adds only this notice and returns.
        if (f.AirComms.Count == 0)
        {
            col.Item().PaddingTop(3).Text("No air/interop channels in the team plan.")
                .FontSize(8.5f).Italic().FontColor(Muted);
            return;
        }
        col.Item().PaddingTop(4).Table(table =>
        {
            table.ColumnsDefinition(c =>
            {
                c.RelativeColumn(1.4f);
                c.RelativeColumn(1);
                c.RelativeColumn(1.6f);
                c.RelativeColumn(3);
            });
            table.Header(h =>
            {
                HeaderCell(h.Cell(), "Channel");
                HeaderCell(h.Cell(), "Zone");
                HeaderCell(h.Cell(), "RX Freq / Tone");
                HeaderCell(h.Cell(), "Notes");
            });
            // Four cells per row, matching the four columns defined above, in the same order as
            // the headers.
            foreach (var c in f.AirComms)
            {
                BodyCell(table.Cell(), c.Name);
                BodyCell(table.Cell(), c.Zone);
                BodyCell(table.Cell(), c.RxTx);
                BodyCell(table.Cell(), c.Notes);
            }
        });
    }
}
