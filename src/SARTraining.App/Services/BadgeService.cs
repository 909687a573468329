/*
 * Turns a member or animal record into a small Card record, passes one or more cards to Cards to
 * build a QuestPDF document, then either writes that document as a PDF or rasterises it to image
 * bytes. Every public method looks up its records first, so a missing id throws before any layout
 * or file write. Image output goes through Raster, which expects exactly one page, so only
 * single-card documents are rasterised. Rosters are only ever written as PDF.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using static SARTraining.App.Services.IncidentReportExporter;

namespace SARTraining.App.Services;

/// <summary>
/// ID badge cards (credit-card size) for members and animals: organisation, photo (or initials),
/// name, details and a QR code of the record's <see cref="DeepLink"/>. One QuestPDF layout gives
/// both the PDF pages and the PNG/JPEG images. An unknown id throws
/// <see cref="InvalidOperationException"/> before anything is written.
/// </summary>
public class BadgeService : IBadgeService
{
    /// <summary>
    /// Runs once before this type first builds a document, so QuestPDF has a licence type set
    /// before any generation.
    /// </summary>
    static BadgeService() => QuestPDF.Settings.License = LicenseType.Community;

    /// <summary>CR80 card, landscape, in points (3.375 × 2.125 in).</summary>
    private const float CardWidth = 243, CardHeight = 153;

    /// <summary>Images are rasterised at 288 dpi: a 972 × 612 pixel card.</summary>
    private const int ImageDpi = 288;

    private readonly IMemberService _members;
    private readonly IAnimalService _animals;
    private readonly IPhotoService _photos;
    private readonly IOrganizationService _organization;

    public BadgeService(IMemberService members, IAnimalService animals, IPhotoService photos, IOrganizationService organization)
    {
        _members = members;
        _animals = animals;
        _photos = photos;
        _organization = organization;
    }

    /// <summary>What one card shows.</summary>
    private sealed record Card(string Name, string Initials, string[] Details, byte[]? Photo, string QrPayload);

    private Card MemberCard(Guid id)
    {
        // A null lookup becomes an exception here, before any document or file exists, so a failed
        // export leaves nothing behind.
        var m = _members.GetMember(id) ?? throw new InvalidOperationException($"Member {id} not found.");
        // Photos are looked up under the key "Member" while the link uses "member"; a null photo
        // makes the card draw the initials instead.
        return new Card(m.FullName, m.Initials, [m.Positions], _photos.GetFullImage("Member", id), DeepLink.Build("member", id));
    }

    private Card AnimalCard(Guid id)
    {
        var a = _animals.GetAnimal(id) ?? throw new InvalidOperationException($"Animal {id} not found.");
        // Takes the first character of the trimmed name, for example " rex" gives "R"; a blank
        // name gives "?".
        var initial = string.IsNullOrWhiteSpace(a.Name) ? "?" : a.Name.Trim()[..1].ToUpperInvariant();
        // An empty handler line is dropped later by the blank-detail filter in Cards, so it leaves
        // no gap.
        var handler = string.IsNullOrWhiteSpace(a.HandlerName) ? "" : "Handler: " + a.HandlerName;
        return new Card(a.Name, initial, [a.Type.ToString(), handler], _photos.GetFullImage("Animal", id), DeepLink.Build("animal", id));
    }

    public byte[] RenderPng(Guid memberId) => Raster(Cards([MemberCard(memberId)]), ImageFormat.Png);

    public void ExportImage(Guid memberId, string path) => WriteImage(Cards([MemberCard(memberId)]), path);

    public void ExportPdf(Guid memberId, string path) => Cards([MemberCard(memberId)]).GeneratePdf(path);

    /// <summary>
    /// ToList runs every lookup before the PDF is generated, so one unknown id among many aborts
    /// the whole roster.
    /// </summary>
    public void ExportRosterPdf(IEnumerable<Guid> memberIds, string path) =>
        Cards(memberIds.Select(MemberCard).ToList()).GeneratePdf(path);

    public byte[] RenderAnimalPng(Guid animalId) => Raster(Cards([AnimalCard(animalId)]), ImageFormat.Png);

    public void ExportAnimalImage(Guid animalId, string path) => WriteImage(Cards([AnimalCard(animalId)]), path);

    public void ExportAnimalPdf(Guid animalId, string path) => Cards([AnimalCard(animalId)]).GeneratePdf(path);

    /// <summary>JPEG when the path ends in .jpg or .jpeg, PNG otherwise.</summary>
    private static void WriteImage(Document doc, string path)
    {
        // The extension is compared without regard to case, so "Badge.JPG" gives JPEG, while
        // ".png", ".bmp" or no extension all give PNG bytes.
        var ext = Path.GetExtension(path).ToLowerInvariant();
        File.WriteAllBytes(path, Raster(doc, ext is ".jpg" or ".jpeg" ? ImageFormat.Jpeg : ImageFormat.Png));
    }

    /// <summary>
    /// Single throws unless exactly one image comes back, which holds for the one-card documents
    /// this is called with.
    /// </summary>
    private static byte[] Raster(Document doc, ImageFormat format) =>
        doc.GenerateImages(new ImageGenerationSettings { ImageFormat = format, RasterDpi = ImageDpi }).Single();

    /// <summary>One page per card, in the order given. The organisation is read once.</summary>
    private Document Cards(IReadOnlyList<Card> cards)
    {
        // Every card in one document shares this single organisation name.
        var org = _organization.Get().DisplayName;
        return Document.Create(container =>
        {
            foreach (var card in cards)
                container.Page(page =>
                {
                    page.Size(CardWidth, CardHeight, Unit.Point);
                    page.DefaultTextStyle(t => t.FontSize(8).FontColor(Ink));
                    // Clamped to one line, so a long organisation name cannot push the content
                    // down.
                    page.Header().Background(Accent).PaddingHorizontal(10).PaddingVertical(5)
                        .Text(org).FontSize(9).Bold().FontColor("#FFFFFF").ClampLines(1);
                    page.Content().Padding(10).Row(row =>
                    {
                        // The card is 243 pt wide; minus 2 × 10 pt padding and two 62 pt columns,
                        // 99 pt is left for the middle column, or 83 pt inside its 8 pt side
                        // padding.
                        var photo = row.ConstantItem(62).Height(80);
                        if (card.Photo is { } bytes) photo.Image(bytes).FitArea();
                        else photo.Background("#DDE3EC").AlignCenter().AlignMiddle()
                            .Text(card.Initials).FontSize(24).Bold().FontColor(Muted);
                        row.RelativeItem().PaddingHorizontal(8).Column(col =>
                        {
                            // The name may wrap to two lines at most, and each detail line below
                            // it is also clamped to two.
                            col.Item().Text(card.Name).FontSize(12).Bold().ClampLines(2);
                            foreach (var line in card.Details.Where(d => !string.IsNullOrWhiteSpace(d)))
                                col.Item().PaddingTop(3).Text(line).FontColor(Muted).ClampLines(2);
                        });
                        // The QR column matches the photo column's width and sits at the bottom of
                        // the row.
                        row.ConstantItem(62).AlignBottom().Image(QrCode.GeneratePng(card.QrPayload, 10)).FitWidth();
                    });
                });
        });
    }
}
