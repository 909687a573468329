/*
 * Each test builds the App's service provider over its own workspace file with AppServices, takes
 * view models from it with Vm and runs their commands as the pages would. It then asserts on
 * view-model state, on Core services read straight from the provider, or on exported files.
 * Navigation requests land in the NavRecorder, read through Last. Round-trip tests dispose the
 * first provider and build a second over the same workspace, so what they read back is what was
 * stored, not what an earlier view model still holds.
 */
using ClosedXML.Excel;
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.ViewModels;
using SARTraining.Core.Services;

namespace SARTraining.Tests.App;

/// <summary>
/// The administration pages' jobs through their view models: organisation profile, volunteer
/// hours, awards, meetings, finance and the report builder, on the real services over a temporary
/// file. Exports that open a file dialog are driven through the exporter the view model uses.
/// </summary>
public class AdministrationTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own workspace, and
    /// Dispose hands it back after that test alone.
    /// </summary>
    private readonly TestWorkspace _ws = new();
    /// <summary>
    /// Collects the navigation calls that view models make; only Last and Calls are read here.
    /// </summary>
    private readonly NavRecorder _nav = new();
    public void Dispose() => _ws.Dispose();

    /// <summary>A period no demo record falls into, so totals hold only what a test adds.</summary>
    private static readonly DateTime Day = new(2001, 3, 10);

    /// <summary>
    /// The trailing space of the legal name is dropped, and the dotted phone with a leading 1 comes
    /// back as "(555) 123-4567", both read by a view model from a second provider.
    /// </summary>
    [Fact]
    public void Organisation_profile_saved_with_a_phone_number_comes_back_normalised()
    {
        // The braces end this provider before the second is built, so the second view model has to
        // load the profile from the workspace.
        using (var sp = _ws.AppServices(_nav))
        {
            var vm = sp.Vm<OrganizationViewModel>();
            vm.LegalName = "Ridge County SAR ";
            vm.Phone = "1.555.123.4567";
            vm.SaveCommand.Execute(null);
            Assert.True(vm.Saved);
        }

        using var again = _ws.AppServices(_nav);
        var back = again.Vm<OrganizationViewModel>();
        Assert.Equal("(555) 123-4567", back.Phone);
        Assert.Equal("Ridge County SAR", back.LegalName);
    }

    [Fact]
    public void Hour_entry_added_shows_in_the_period_totals_and_the_export()
    {
        using var sp = _ws.AppServices(_nav);
        var vm = sp.Vm<VolunteerHoursViewModel>();
        vm.From = Day;
        vm.To = Day;
        // The new row is read from Entries[0], so the add command is expected to put it at the top
        // of the list.
        vm.AddEntryCommand.Execute(null);
        var row = vm.Entries[0];
        row.Member = vm.Members[1];
        row.Date = Day;
        row.Hours = 2.5;
        row.Notes = "Grant paperwork";
        vm.SaveEntriesCommand.Execute(null);

        // Assert.Single checks that the save left one row, and the Id check shows it is still the
        // row that was added.
        Assert.Equal(row.Id, Assert.Single(vm.Entries).Id);
        // Day holds no demo records, so the 2.5 in OtherHours and in the member's total is this
        // entry alone.
        Assert.Equal(2.5, vm.Report.OtherHours);
        Assert.Equal(2.5, Assert.Single(vm.Report.Rows, r => r.MemberId == vm.Members[1].Id).TotalHours);

        var path = _ws.PathFor("hours.csv");
        // Calling the exporter with a workspace path writes the CSV without any dialog; the checks
        // need only the name and the hours in its text.
        sp.GetRequiredService<IVolunteerHoursExporter>().ExportCsv(vm.Report, path);
        var csv = File.ReadAllText(path);
        Assert.Contains(vm.Members[1].FullName, csv);
        Assert.Contains("2.5", csv);
    }

    [Fact]
    public void Award_given_shows_in_the_member_recognition()
    {
        using var sp = _ws.AppServices(_nav);
        var vm = sp.Vm<AwardsViewModel>();
        var member = vm.Members[1]!;
        // Counts are read before the change, so the test holds whatever number of demo awards the
        // member already has.
        var before = vm.Recognition.Single(r => r.MemberId == member.Id).AwardCount;
        var presented = vm.AwardsPresented;

        vm.AddAwardCommand.Execute(null);
        vm.Awards[0].Member = member;
        vm.Awards[0].Title = "Search of the Year";
        // An award given to the team has the "(none)" member.
        vm.AddAwardCommand.Execute(null);
        // The second add took index 0, so Awards[0] is now the team award and the member's award
        // sits at index 1; only one award adds to the member's count, but both add to
        // AwardsPresented.
        vm.Awards[0].Title = "Unit citation";
        vm.SaveAwardsCommand.Execute(null);

        Assert.Equal(before + 1, vm.Recognition.Single(r => r.MemberId == member.Id).AwardCount);
        Assert.Equal(presented + 2, vm.AwardsPresented);
        Assert.Contains(vm.Awards, a => a.Title == "Search of the Year" && a.Member == member);
        Assert.Contains(vm.Awards, a => a.Title == "Unit citation" && a.Member == null);
    }

    [Fact]
    public void Meeting_saved_with_attendees_counts_toward_their_hours()
    {
        using var sp = _ws.AppServices(_nav);
        sp.Vm<MeetingsViewModel>().AddMeetingCommand.Execute(null);
        Assert.Equal("OpenMeetingEditor", _nav.Last);

        var editor = sp.Vm<MeetingEditorViewModel>();
        Assert.True(editor.IsNew);
        editor.Title = "Board meeting";
        editor.Date = Day;
        editor.DurationHours = 2;
        var member = editor.Officers[1]!;
        editor.MemberToAdd = member;
        editor.AddAttendeeCommand.Execute(null);
        editor.SaveCommand.Execute(null);
        Assert.Equal("OpenMeetings", _nav.Last);

        // The report is built from the service for Day alone; its single row shows that only the
        // attendee got hours, and the 2 equals DurationHours.
        var report = sp.GetRequiredService<IVolunteerHoursService>().BuildReport(Day, Day);
        Assert.Equal(2, Assert.Single(report.Rows).OtherHours);
        Assert.Equal(member.Id, report.Rows[0].MemberId);

        // A meeting stored with an empty id reads back with its row's id, so saving it again updates it.
        var meetings = sp.GetRequiredService<IMeetingRepository>();
        var count = meetings.Count();
        meetings.Upsert(new Meeting { Id = Guid.Empty, Title = "Gear night", Date = Day });
        var stored = meetings.GetAll().Single(m => m.Title == "Gear night");
        Assert.NotEqual(Guid.Empty, stored.Id);
        meetings.Upsert(stored);
        // Count + 1 after two upserts shows the second upsert updated the stored meeting instead
        // of adding another.
        Assert.Equal(count + 1, meetings.Count());
    }

    [Fact]
    public void Dues_payment_and_donation_change_the_finance_totals()
    {
        using var sp = _ws.AppServices(_nav);
        var vm = sp.Vm<FinanceViewModel>();
        vm.SelectedYear = Day.Year;
        vm.DefaultDuesAmount = 40m;
        // Set-up makes dues rows for the selected year at the default amount; the year then shows
        // in Years and HasNoDues clears.
        vm.SetUpDuesCommand.Execute(null);
        Assert.False(vm.HasNoDues);
        Assert.Contains(Day.Year, vm.Years);
        // The year box takes a typed year, so a year not yet listed can be chosen for set-up.
        Assert.Contains(TestWorkspace.PageXaml("FinancePage").Descendants().Where(e => e.Name.LocalName == "ComboBox"),
            e => (string?)e.Attribute("IsEditable") == "True" && (string?)e.Attribute("Text") == "{Binding SelectedYear}");
        // Unpaid is read before the first row is set to Paid, so the later check expects a drop of
        // exactly one.
        var unpaid = vm.DuesUnpaidCount;
        vm.Dues[0].Status = DuesStatus.Paid;

        vm.DonationsFrom = Day;
        vm.DonationsTo = Day;
        vm.AddDonationCommand.Execute(null);
        vm.Donations[0].DonorName = "Ridge Outfitters";
        vm.Donations[0].Amount = 300m;
        vm.Donations[0].Date = Day;
        vm.SaveDonationsCommand.Execute(null);
        Assert.Equal("$300", vm.DonationsTotal);
        Assert.Equal(1, vm.DonationsCount);

        // Dues rows write through on each edit; the page shows the new totals when reopened.
        var reopened = sp.Vm<FinanceViewModel>();
        reopened.SelectedYear = Day.Year;
        // One row paid at the 40 default gives "$40" collected, so none of the other set-up rows
        // count as paid.
        Assert.Equal("$40", reopened.DuesCollected);
        Assert.Equal(1, reopened.DuesPaidCount);
        Assert.Equal(unpaid - 1, reopened.DuesUnpaidCount);
    }

    [Fact]
    public void Report_from_two_sections_exports_to_pdf_and_excel_and_its_template_comes_back()
    {
        using (var sp = _ws.AppServices(_nav))
        {
            var vm = sp.Vm<ReportBuilderViewModel>();
            vm.Sections.Single(s => s.Kind == ReportSectionKind.Membership).IsSelected = true;
            vm.Sections.Single(s => s.Kind == ReportSectionKind.Finances).IsSelected = true;
            vm.Grouping = ReportGrouping.Quarter;
            vm.BuildCommand.Execute(null);
            // The built report holds exactly the two ticked sections, Membership then Finances.
            Assert.Equal(new[] { ReportSectionKind.Membership, ReportSectionKind.Finances },
                vm.Report!.Sections.Select(s => s.Kind));

            var exporter = sp.GetRequiredService<IReportExporter>();
            var pdf = _ws.PathFor("report.pdf");
            var xlsx = _ws.PathFor("report.xlsx");
            exporter.ExportPdf(vm.Report, pdf);
            exporter.ExportExcel(vm.Report, xlsx);
            // The file is read as text and its first eight characters are sliced with a range; a
            // PDF begins with the "%PDF" header.
            Assert.StartsWith("%PDF", File.ReadAllText(pdf)[..8]);
            using var book = new XLWorkbook(xlsx);
            // The workbook gets a Summary sheet first, then one sheet per section in report order.
            Assert.Equal(new[] { "Summary", "Membership", "Finances" }, book.Worksheets.Select(w => w.Name));
            // A section named like the summary sheet, or like another but for case, gets a numbered sheet.
            exporter.ExportExcel(new BuiltReport { Sections = { new() { Title = "Summary" }, new() { Title = "Finances" }, new() { Title = "FINANCES" } } }, xlsx);
            using var renamed = new XLWorkbook(xlsx);
            Assert.Equal(new[] { "Summary", "Summary 2", "Finances", "FINANCES 2" }, renamed.Worksheets.Select(w => w.Name));

            vm.TemplateName = "Board pack";
            // The template is saved under the typed name with the ticked sections and Quarter
            // grouping.
            vm.SaveTemplateCommand.Execute(null);
        }

        using var again = _ws.AppServices(_nav);
        var reopened = again.Vm<ReportBuilderViewModel>();
        // Selecting the template is what restores the grouping and the ticked sections in the new
        // view model.
        reopened.SelectedTemplate = reopened.Templates.Single(t => t.Name == "Board pack");
        Assert.Equal(ReportGrouping.Quarter, reopened.Grouping);
        Assert.Equal(new[] { ReportSectionKind.Membership, ReportSectionKind.Finances },
            reopened.Sections.Where(s => s.IsSelected).Select(s => s.Kind));
    }

    [Fact]
    public void Report_templates_update_by_name_and_presets_survive_a_delete()
    {
        using var sp = _ws.AppServices(_nav);
        var vm = sp.Vm<ReportBuilderViewModel>();
        var preset = vm.Templates.First(t => t.IsPreset);
        vm.SelectedTemplate = preset;
        // Saving with a preset selected leaves the preset alone and adds a non-preset template of
        // the same name, found next as copy.
        vm.SaveTemplateCommand.Execute(null);
        var copy = vm.Templates.Single(t => t.Name == preset.Name && !t.IsPreset);

        vm.Sections[0].IsSelected = !vm.Sections[0].IsSelected;
        vm.SaveTemplateCommand.Execute(null);
        // After a section is toggled, saving again updates the copy, which keeps its Id, and
        // SelectedTemplate then holds the toggled sections.
        Assert.Equal(copy.Id, vm.Templates.Single(t => t.Name == preset.Name && !t.IsPreset).Id);
        Assert.Equal(vm.Sections[0].IsSelected, vm.SelectedTemplate!.Sections.Contains(vm.Sections[0].Kind));

        vm.DeleteTemplateCommand.Execute(vm.SelectedTemplate);
        vm.DeleteTemplateCommand.Execute(preset);
        // The copy is deleted but the preset stays: one template of that name is left, and it is
        // the preset.
        Assert.Single(vm.Templates, t => t.Name == preset.Name);
        Assert.Contains(vm.Templates, t => t.Id == preset.Id);
    }

    [Fact]
    public void Half_filled_rows_are_not_saved_and_an_attendee_is_listed_once()
    {
        using var sp = _ws.AppServices(_nav);
        var hours = sp.Vm<VolunteerHoursViewModel>();
        hours.From = hours.To = Day;
        hours.AddEntryCommand.Execute(null);
        hours.SaveEntriesCommand.Execute(null);
        // A row with nothing filled in is dropped on save, and no hours reach the report.
        Assert.Empty(hours.Entries);
        Assert.Equal(0, hours.Report.TotalHours);

        var awards = sp.Vm<AwardsViewModel>();
        var count = awards.Awards.Count;
        awards.AddAwardCommand.Execute(null);
        awards.Awards[0].Member = awards.Members[1];
        awards.SaveAwardsCommand.Execute(null);
        // An award with a member but no title is not stored, so the count is back where it was.
        Assert.Equal(count, awards.Awards.Count);

        var finance = sp.Vm<FinanceViewModel>();
        finance.DonationsFrom = finance.DonationsTo = Day;
        finance.AddDonationCommand.Execute(null);
        finance.Donations[0].Amount = 10m;
        finance.SaveDonationsCommand.Execute(null);
        // A donation with an amount but no donor name is dropped as well.
        Assert.Empty(finance.Donations);

        var editor = sp.Vm<MeetingEditorViewModel>();
        editor.AddAllMembersCommand.Execute(null);
        var all = editor.AttendeeCount;
        editor.MemberToAdd = editor.Officers[1];
        editor.AddAttendeeCommand.Execute(null);
        // After all members are added, adding one of them again leaves the count alone and still
        // clears the picker.
        Assert.Equal(all, editor.AttendeeCount);
        Assert.Null(editor.MemberToAdd);
    }
}
