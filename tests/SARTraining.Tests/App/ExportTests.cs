/*
 * Runs the app's exporters, badge renderer and certificate writer on data added through the real
 * services, then reads every written file back: CSV as lines, Excel through ClosedXML, PDF as
 * PdfPig text and images by their header bytes. Each instance builds its own workspace and service
 * provider. It adds two members that every test shares, and Dispose tears the provider down before
 * the workspace. Expected figures are worked out from the hours a test adds, because nothing else
 * falls in the chosen period.
 */
using System.Buffers.Binary;
using ClosedXML.Excel;
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.Services;
using SARTraining.Core.Services;
using UglyToad.PdfPig;

namespace SARTraining.Tests.App;

/// <summary>
/// The training and volunteer-hours exporters, badges and certificates, on reports the real Core
/// services build over a temporary file; every file written is read back.
/// </summary>
public class ExportTests : IDisposable
{
    /// <summary>
    /// Initialised before the constructor body runs, so the provider built there sits over this
    /// workspace.
    /// </summary>
    private readonly TestWorkspace _ws = new();
    private readonly ServiceProvider _sp;
    private readonly Member _ada, _bo;

    /// <summary>A period no demo record falls into, so totals hold only what a test adds.</summary>
    private static readonly DateTime Day = new(2001, 3, 10);

    public ExportTests()
    {
        _sp = _ws.AppServices(new NavRecorder());
        _ada = AddMember("Ada", "Quill");
        _bo = AddMember("Bo", "Tern");
    }

    public void Dispose()
    {
        // The provider goes first, so the services it built are released before the workspace
        // under them is disposed.
        _sp.Dispose();
        _ws.Dispose();
    }

    /// <summary>
    /// GetRequiredService throws when a type is not registered, so a missing registration fails at
    /// the call rather than later on a null.
    /// </summary>
    private T Get<T>() where T : notnull => _sp.GetRequiredService<T>();

    /// <summary>
    /// The member is saved before its Id is used, so sessions and incidents below refer to stored
    /// members.
    /// </summary>
    private Member AddMember(string first, string last)
    {
        var members = Get<IMemberService>();
        var m = members.CreateNew();
        m.FirstName = first;
        m.LastName = last;
        m.Positions = "Field Team Leader";
        members.Save(m);
        return m;
    }

    /// <summary>
    /// Each tuple becomes one attendance with its own hours. An animal, when given, is always
    /// recorded with 2 hours, which is where the report's Animal-Hours of 2 comes from.
    /// </summary>
    private void AddSession(DateTime date, string category, Guid? animal, params (Guid Member, double Hours)[] attendees)
    {
        var training = Get<ITrainingService>();
        var s = training.CreateNew();
        s.Date = date;
        s.Category = category;
        s.Attendees.AddRange(attendees.Select(a => new TrainingAttendance { MemberId = a.Member, Hours = a.Hours }));
        if (animal is { } id) s.AnimalAttendees.Add(new AnimalAttendance { AnimalId = id, Hours = 2 });
        training.Save(s);
    }

    /// <summary>The text of each page, words joined by spaces.</summary>
    private static List<string> PdfPages(string path)
    {
        using var pdf = PdfDocument.Open(path);
        // Joining words with spaces lets assertions match phrases in PdfPig's reading order,
        // wherever the words sit on the page.
        return pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))).ToList();
    }

    /// <summary>The cell in <paramref name="column"/> of the row whose first cell is <paramref name="label"/>.</summary>
    private static IXLCell Row(IXLWorksheet ws, string label, int column) =>
        ws.RowsUsed().Single(r => r.Cell(1).GetString() == label).Cell(column);

    /// <summary>
    /// "0.#" keeps at most one decimal and drops it on whole numbers, using the current culture's
    /// separator; for example 6.5 gives "6.5" and 5.0 gives "5".
    /// </summary>
    private static string N(double v) => v.ToString("0.#");

    [Fact]
    public void Training_report_totals_and_member_rows_reach_csv_excel_and_pdf()
    {
        var animals = Get<IAnimalService>();
        var scout = animals.CreateNew();
        scout.Name = "Scout";
        animals.Save(scout);
        // Navigation session: Ada 3 h, Bo 1.5 h and Scout the fixed 2 h. The next day's Rope
        // session adds 2 h for Ada alone.
        AddSession(Day, "Navigation", scout.Id, (_ada.Id, 3), (_bo.Id, 1.5));
        AddSession(Day.AddDays(1), "Rope", null, (_ada.Id, 2));
        // The range spans both days, so both sessions count.
        var report = Get<ITrainingService>().BuildReport(Day, Day.AddDays(1));
        var exporter = Get<ITrainingReportExporter>();
        string csv = _ws.PathFor("t.csv"), xlsx = _ws.PathFor("t.xlsx"), pdf = _ws.PathFor("t.pdf");
        exporter.ExportCsv(report, csv);
        exporter.ExportXlsx(report, xlsx);
        exporter.ExportPdf(report, pdf);

        // Expected figures traced: attendee hours are 3 + 1.5 + 2 = 6.5. Ada attends 2 sessions
        // for 3 + 2 = 5 hours and Bo 1 session for 1.5. Navigation totals 3 + 1.5 = 4.5, without
        // the animal's hours.
        var lines = File.ReadAllLines(csv);
        Assert.Contains("Sessions,2", lines);
        Assert.Contains($"Attendee-Hours,{N(6.5)}", lines);
        Assert.Contains("Animal-Hours,2", lines);
        Assert.Contains("Participating Members,2", lines);
        Assert.Contains("Ada Quill,2,5", lines);
        Assert.Contains($"Bo Tern,1,{N(1.5)}", lines);
        Assert.Contains("Scout,1,2", lines);
        Assert.Contains($"Navigation,1,{N(4.5)}", lines);

        using (var wb = new XLWorkbook(xlsx))
        {
            // Each Row lookup fails if its label is missing or appears twice. Column 2 of Summary
            // holds the values, and column 3 of the member and animal sheets holds hours.
            Assert.Equal(6.5, Row(wb.Worksheet("Summary"), "Attendee-Hours", 2).GetDouble());
            Assert.Equal(2, Row(wb.Worksheet("Summary"), "Participating Members", 2).GetDouble());
            Assert.Equal(5, Row(wb.Worksheet("By Member"), "Ada Quill", 3).GetDouble());
            Assert.Equal(1.5, Row(wb.Worksheet("By Member"), "Bo Tern", 3).GetDouble());
            Assert.Equal(2, Row(wb.Worksheet("By Animal"), "Scout", 3).GetDouble());
        }

        // Assert.Single also proves the report fits on one page.
        var text = Assert.Single(PdfPages(pdf));
        // The total boxes read as their labels, then their values.
        Assert.Contains($"PARTICIPATING MEMBERS 2 {N(6.5)} 2 2", text);
        Assert.Contains("Ada Quill 2 5", text);
        Assert.Contains($"Bo Tern 1 {N(1.5)}", text);
    }

    [Fact]
    public void Volunteer_hours_totals_and_member_rows_in_report_order_reach_csv_excel_and_pdf()
    {
        // Three sources fall on the same day: Ada's 2 h training, Bo's callout and Ada's 1.5 h
        // logged entry.
        AddSession(Day, "Navigation", null, (_ada.Id, 2));
        var incidents = Get<IIncidentService>();
        var inc = incidents.CreateNew();
        inc.StartTime = Day;
        // Check-in at hour 1 and check-out at hour 4 give Bo 3 h, so the total is 2 + 3 + 1.5 =
        // 6.5.
        inc.Responders.Add(new IncidentResponder { MemberId = _bo.Id, CheckInTime = Day.AddHours(1), CheckOutTime = Day.AddHours(4), Miles = 12 });
        incidents.Save(inc);
        var hours = Get<IVolunteerHoursService>();
        var entry = hours.CreateNewEntry();
        entry.MemberId = _ada.Id;
        entry.Date = Day;
        entry.Hours = 1.5;
        hours.SaveEntry(entry);
        // A period whose start and end are the same day still includes records dated that day.
        var report = hours.BuildReport(Day, Day);
        var exporter = Get<IVolunteerHoursExporter>();
        string csv = _ws.PathFor("v.csv"), xlsx = _ws.PathFor("v.xlsx"), pdf = _ws.PathFor("v.pdf");
        exporter.ExportCsv(report, csv);
        exporter.ExportExcel(report, xlsx);
        exporter.ExportPdf(report, pdf);

        // The report decides member order; the CSV and Excel checks below only require the files
        // to follow it.
        var rows = report.Rows.Select(r => r.MemberName).ToList();
        Assert.Equal(2, rows.Count);
        var lines = File.ReadAllLines(csv).ToList();
        Assert.Contains($"Total Hours,{N(6.5)}", lines);
        Assert.Contains("Miles,12", lines);
        Assert.Contains("Members Credited,2", lines);
        // Ada's row carries 2 and 1 from the training, 1.5 from the entry and a total of 2 + 1.5 =
        // 3.5. Bo's row carries 3 and 1 from the callout, 12 miles and a total of 3. IndexOf gives
        // -1 for a missing line, and index 0 is excluded as well, so each row must sit below
        // another line.
        var ada = lines.IndexOf($"Ada Quill,2,1,0,0,{N(1.5)},0,{N(3.5)}");
        var bo = lines.IndexOf("Bo Tern,0,0,3,1,0,12,3");
        Assert.True(ada > 0 && bo > 0);
        // Holds exactly when Ada's line precedes Bo's and the report lists Ada first, or when
        // neither is true.
        Assert.Equal(rows[0] == "Ada Quill", ada < bo);

        using (var wb = new XLWorkbook(xlsx))
        {
            Assert.Equal(6.5, Row(wb.Worksheet("Summary"), "Total Hours", 2).GetDouble());
            Assert.Equal(12, Row(wb.Worksheet("Summary"), "Miles", 2).GetDouble());
            var members = wb.Worksheet("Members");
            // Rows 2 and 3 of the Members sheet, below its first row, hold the names in report
            // order. Column 8 gives the total and column 7 the miles, matching the CSV.
            Assert.Equal(rows, [members.Cell(2, 1).GetString(), members.Cell(3, 1).GetString()]);
            Assert.Equal(3.5, Row(members, "Ada Quill", 8).GetDouble());
            Assert.Equal(12, Row(members, "Bo Tern", 7).GetDouble());
        }

        var text = Assert.Single(PdfPages(pdf));
        Assert.Contains(report.PeriodLabel, text);
        Assert.Contains($"MEMBERS CREDITED 2 3 {N(1.5)} {N(6.5)} 12 2", text);
        Assert.Contains($"Ada Quill 2 1 0 0 {N(1.5)} 0 {N(3.5)}", text);
        Assert.Contains("Bo Tern 0 0 3 1 0 12 3", text);
    }

    [Fact]
    public void Member_badge_renders_png_jpeg_and_a_roster_page_per_member_in_order()
    {
        // A PNG photo on file goes onto the card.
        var photo = QrCode.GeneratePng("photo", 4);
        // The same PNG bytes are passed for both image arguments of SetPhoto.
        Get<IPhotoService>().SetPhoto("Member", _ada.Id, "image/png", photo, photo);
        var badges = Get<IBadgeService>();

        var png = badges.RenderPng(_ada.Id);
        // First comes the eight-byte PNG signature. The IHDR tag follows at offset 12, after the
        // chunk's four-byte length, and width and height follow at offsets 16 and 20 as big-endian
        // integers, so the card is 972 by 612 pixels.
        Assert.Equal([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A], png[..8]);
        Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(png, 12, 4));
        Assert.Equal(972, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
        Assert.Equal(612, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));

        var jpg = _ws.PathFor("badge.jpg");
        // The file type follows the extension: .jpg yields the JPEG start bytes FF D8 FF, and .png
        // yields the PNG signature's first byte 0x89.
        badges.ExportImage(_ada.Id, jpg);
        Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, File.ReadAllBytes(jpg)[..3]);
        var pngFile = _ws.PathFor("badge.png");
        badges.ExportImage(_ada.Id, pngFile);
        Assert.Equal(0x89, File.ReadAllBytes(pngFile)[0]);

        var roster = _ws.PathFor("roster.pdf");
        // Ids are given Bo first, so the pages must follow list order rather than name order, with
        // one member per page.
        badges.ExportRosterPdf([_bo.Id, _ada.Id], roster);
        var pages = PdfPages(roster);
        Assert.Equal(2, pages.Count);
        Assert.Contains("Bo Tern", pages[0]);
        Assert.Contains("Ada Quill", pages[1]);
        Assert.DoesNotContain("Ada", pages[0]);
        // The organization's display name must be printed on every page.
        Assert.All(pages, p => Assert.Contains(Get<IOrganizationService>().Get().DisplayName, p));
    }

    [Fact]
    public void Certificate_pdf_shows_the_template_wording_and_the_certification()
    {
        var certificates = Get<ICertificateService>();
        var cert = new Certification { IssuingBody = "State SAR Board", CertificateId = "WFA-33917", IssuedOn = Day, ExpiresOn = Day.AddYears(2) };
        // The 16 passed here must appear as "16 hours". The template sets only organization and
        // title, so preamble, completion text and signature label keep the template's defaults.
        var info = certificates.BuildInfo(cert, "Ada Quill", "Wilderness First Aid", 16);
        var template = new CertificateTemplate { OrganizationName = "Pine County SAR", Title = "Certificate of Achievement" };
        var pdf = _ws.PathFor("cert.pdf");
        certificates.ExportPdf(info, template, pdf);

        var text = Assert.Single(PdfPages(pdf));
        // Dates are expected with the full month name, day and year, formatted in the current
        // culture.
        foreach (var expected in new[] { "Pine County SAR", "Certificate of Achievement", template.Preamble, "Ada Quill",
                     template.CompletionText, "Wilderness First Aid", "16 hours", "WFA-33917", "State SAR Board",
                     Day.ToString("MMMM d, yyyy"), Day.AddYears(2).ToString("MMMM d, yyyy"), template.SignatureLabel })
            Assert.Contains(expected, text);
    }

    [Fact]
    public void Unknown_member_or_animal_id_throws_before_any_file_is_written()
    {
        var badges = Get<IBadgeService>();
        var path = _ws.PathFor("none.pdf");
        // Each call gets an id no record has. InvalidOperationException is expected from all four,
        // including a roster whose first id is valid.
        Assert.Throws<InvalidOperationException>(() => badges.RenderPng(Guid.NewGuid()));
        Assert.Throws<InvalidOperationException>(() => badges.ExportPdf(Guid.NewGuid(), path));
        Assert.Throws<InvalidOperationException>(() => badges.ExportRosterPdf([_ada.Id, Guid.NewGuid()], path));
        Assert.Throws<InvalidOperationException>(() => badges.ExportAnimalImage(Guid.NewGuid(), _ws.PathFor("none.png")));
        // No file named "none" with any extension may exist afterwards, so a failed export leaves
        // neither the PDF nor the image behind.
        Assert.Empty(Directory.GetFiles(_ws.Folder, "none.*"));
    }
}
