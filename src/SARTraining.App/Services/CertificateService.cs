/*
 * BuildInfo copies the certification's number, dates and issuing body together with the given
 * name, course and hours into a CertificateInfo. ExportPdf then lays that info out with a template
 * on a single page and writes it straight to the file path. RenderQrPng is a separate helper that
 * encodes any payload with the same QR generator the badges use.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using static SARTraining.App.Services.IncidentReportExporter;

namespace SARTraining.App.Services;

/// <summary>Course certificates: what one shows, its QR code, and the PDF laid out with a
/// template's wording and organisation name.</summary>
public class CertificateService : ICertificateService
{
    /// <summary>
    /// Sets QuestPDF's licence type before this type first generates a document.
    /// </summary>
    static CertificateService() => QuestPDF.Settings.License = LicenseType.Community;

    /// <summary>
    /// No lookup or check happens here; hours are passed through as given and only hidden later
    /// when not above zero.
    /// </summary>
    public CertificateInfo BuildInfo(Certification certification, string recipientName, string courseTitle, double hours) => new()
    {
        RecipientName = recipientName,
        CourseTitle = courseTitle,
        Hours = hours,
        CertificateNumber = certification.CertificateId,
        IssuedOn = certification.IssuedOn,
        ExpiresOn = certification.ExpiresOn,
        IssuingBody = certification.IssuingBody,
    };

    public byte[] RenderQrPng(string payload) => QrCode.GeneratePng(payload, 10);

    /// <summary>One landscape A4 page; blank lines of the template or the info are left out.</summary>
    public void ExportPdf(CertificateInfo info, CertificateTemplate template, string filePath)
    {
        Document.Create(container => container.Page(page =>
        {
            page.Size(PageSizes.A4.Landscape());
            page.Margin(30);
            page.DefaultTextStyle(t => t.FontSize(12).FontColor(Ink));
            // The border sits inside the 30 pt margin, and the text sits 36 pt further in.
            page.Content().Border(3).BorderColor(Accent).Padding(36).Column(col =>
            {
                // Each line's gap is the padding on its own item, so a skipped blank line also
                // takes its spacing away.
                void line(string? text, float size, float gap, bool bold = false, string color = Ink)
                {
                    if (string.IsNullOrWhiteSpace(text)) return;
                    var t = col.Item().PaddingTop(gap).AlignCenter().Text(text).FontSize(size).FontColor(color);
                    if (bold) t.Bold();
                }
                line(template.OrganizationName, 14, 0, bold: true, color: Muted);
                line(template.Title, 30, 18, bold: true, color: Accent);
                line(template.Preamble, 13, 24);
                line(info.RecipientName, 26, 10, bold: true);
                line(template.CompletionText, 13, 10);
                line(info.CourseTitle, 18, 10, bold: true);
                // Zero or negative hours give null, which the line helper skips; the H helper from
                // IncidentReportExporter formats the number.
                line(info.Hours > 0 ? $"{H(info.Hours)} hours" : null, 12, 6, color: Muted);

                // ExtendVertical takes up the remaining height, so the footer row is pinned to the
                // bottom of the border.
                col.Item().ExtendVertical().AlignBottom().Row(row =>
                {
                    row.RelativeItem().Column(c =>
                    {
                        void field(string label, string? value)
                        {
                            if (!string.IsNullOrWhiteSpace(value)) c.Item().Text($"{label}: {value}").FontSize(10);
                        }
                        field("Certificate No.", info.CertificateNumber);
                        // Issued always prints because its date is not nullable; month names
                        // follow the current culture. A null expiry gives null and that field is
                        // skipped.
                        field("Issued", info.IssuedOn.ToString("MMMM d, yyyy"));
                        field("Expires", info.ExpiresOn?.ToString("MMMM d, yyyy"));
                        field("Issuing body", info.IssuingBody);
                    });
                    // Unlike the other lines, the signature label is not filtered, so the rule and
                    // label appear even when the label is blank.
                    row.ConstantItem(220).AlignBottom().Column(c =>
                    {
                        c.Item().LineHorizontal(1).LineColor(Ink);
                        c.Item().PaddingTop(4).AlignCenter().Text(template.SignatureLabel).FontSize(10).FontColor(Muted);
                    });
                });
            });
        })).GeneratePdf(filePath);
    }
}
