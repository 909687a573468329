/*
 * Walks the operations pages through their view models. Covered are scheduler availability and the
 * duty roster, the training calendar, session editor and codes, incidents with deployment
 * analytics and CSV export, mission planning with ICS forms, resource inventory and requests, and
 * field packets moved between two workspaces. Saved state is checked either on the same provider's
 * services or on a second provider built over the same SQLite file. Added rows use a fixed early
 * day, unless a page counts "today" or "this year", where today's date is used instead.
 */
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;
using SARTraining.Core.Services;

namespace SARTraining.Tests.App;

/// <summary>
/// The preparedness and operations pages, each job through its view model on the real services
/// over a temporary SQLite file. Export commands open a file dialog, so their tail is followed in
/// code: the exporter the view model uses, with the data it built, to a workspace path.
/// </summary>
public class OperationsTests : IDisposable
{
    private readonly TestWorkspace _ws = new();
    private readonly NavRecorder _nav = new();
    public void Dispose() => _ws.Dispose();

    /// <summary>A period no demo record falls into.</summary>
    private static readonly DateTime Day = new(2001, 3, 10);

    [Fact]
    public void Time_off_makes_the_member_unavailable_on_the_board_and_a_duty_shift_is_assigned()
    {
        using var sp = _ws.AppServices(_nav);
        // The first seeded member, found among the scheduler's owners by type "Member" and id.
        var member = sp.GetRequiredService<IMemberService>().GetMembers()[0];
        var vm = sp.Vm<SchedulerViewModel>();

        // AddEntry appends the new row at the end, so [^1] is that row.
        vm.AddEntryCommand.Execute(null);
        var entry = vm.Entries[^1];
        entry.Owner = vm.Owners.Single(o => o.OwnerType == "Member" && o.Id == member.Id);
        entry.StartDate = Day;
        entry.EndDate = Day.AddDays(1);
        // A two-day vacation covering the day and the day after.
        entry.Kind = AvailabilityKind.Vacation;
        vm.AddShiftCommand.Execute(null);
        var shift = vm.Duty[^1];
        shift.Role = "Duty officer";
        // The shift covers today, so it shows among today's duty.
        shift.StartDate = DateTime.Today;
        shift.EndDate = DateTime.Today;
        shift.Member = member;
        // The two grids are saved by separate commands, each storing its own rows.
        vm.SaveEntriesCommand.Execute(null);
        vm.SaveRosterCommand.Execute(null);

        // A second provider over the same file reads back what was saved.
        using var sp2 = _ws.AppServices(_nav);
        var again = sp2.Vm<SchedulerViewModel>();
        // The member is away on the end day and available the day after, so the end date is
        // inclusive.
        again.BoardDate = Day.AddDays(1);
        var row = again.Board.Single(b => b.Name == member.FullName);
        Assert.False(row.IsAvailable);
        Assert.Equal("Vacation", row.StatusLabel);
        again.BoardDate = Day.AddDays(2);
        Assert.True(again.Board.Single(b => b.Name == member.FullName).IsAvailable);
        // The saved shift appears both in today's duty list and in the roster grid.
        Assert.Contains(again.OnDutyToday, s => s.Role == "Duty officer" && s.MemberName == member.FullName);
        Assert.Contains(again.Duty, d => d.Member?.Id == member.Id);

        // Removing a stored row keeps the rows and edits not saved yet in both grids.
        var vacation = again.Entries.Single(e => e.Owner?.Id == member.Id && e.StartDate == Day);
        // An unsaved standby shift and an unsaved entry with a note are added first, and the
        // removals below must leave them in place.
        again.AddShiftCommand.Execute(null);
        var standby = again.Duty[^1];
        standby.Role = "Standby";
        again.AddEntryCommand.Execute(null);
        var pending = again.Entries[^1];
        pending.Note = "Back at noon";
        var assigned = again.Duty.Single(d => d.Member?.Id == member.Id && d.EndDate == DateTime.Today);
        again.RemoveShiftCommand.Execute(assigned);
        again.RemoveEntryCommand.Execute(vacation);
        // The removed shift leaves today's duty list at once.
        Assert.DoesNotContain(again.OnDutyToday, s => s.Id == assigned.Id);
        Assert.Contains(standby, again.Duty);
        Assert.Contains(pending, again.Entries);
    }

    [Fact]
    public void Scheduler_keeps_limited_owners_available_and_drops_rows_without_owner_or_role()
    {
        using var sp = _ws.AppServices(_nav);
        // The second seeded member.
        var member = sp.GetRequiredService<IMemberService>().GetMembers()[1];
        var vm = sp.Vm<SchedulerViewModel>();
        var (entriesBefore, shiftsBefore) = (vm.Entries.Count, vm.Duty.Count);

        vm.AddEntryCommand.Execute(null);
        var limited = vm.Entries[^1];
        limited.Owner = vm.Owners.Single(o => o.Id == member.Id);
        limited.StartDate = limited.EndDate = Day;
        limited.Kind = AvailabilityKind.Limited;
        limited.Note = "No climbing";
        // A row with no owner, then a shift whose role is only spaces; saving drops both.
        vm.AddEntryCommand.Execute(null);
        vm.Entries[^1].Owner = null;
        vm.AddShiftCommand.Execute(null);
        vm.Duty[^1].Role = "  ";
        vm.SaveEntriesCommand.Execute(null);
        vm.SaveRosterCommand.Execute(null);

        // Entries grow by one, the limited row, and shifts do not grow at all.
        Assert.Equal((entriesBefore + 1, shiftsBefore), (vm.Entries.Count, vm.Duty.Count));
        vm.BoardDate = Day;
        var row = vm.Board.Single(b => b.Name == member.FullName);
        // Limited keeps the member available and shows the note.
        Assert.True(row.IsAvailable);
        Assert.Equal("Limited", row.StatusLabel);
        Assert.Equal("No climbing", row.Note);
        // Nothing else falls on that day, so the board shows every member available.
        Assert.Equal(vm.Board.Count, vm.AvailableCount);
    }

    [Fact]
    public void Training_session_saved_with_two_attendees_appears_on_the_calendar_with_its_hours_and_its_report_exports()
    {
        using var sp = _ws.AppServices(_nav);
        var roster = sp.GetRequiredService<IMemberService>().GetMembers();
        var calendar = sp.Vm<TrainingViewModel>();
        // Read before the session is added, so the check below is relative to the seeded hours.
        var hoursBefore = calendar.HoursThisYear;

        // The calendar's add command navigates to the session editor.
        calendar.AddSessionCommand.Execute(null);
        Assert.Equal("OpenTrainingSessionEditor", _nav.Last);
        var editor = sp.Vm<TrainingSessionEditorViewModel>();
        editor.SessionTitle = "Night navigation";
        editor.Date = DateTime.Today;
        // The NAV-100 code brings its category, Navigation, to the session.
        editor.SelectedCode = editor.Codes.Single(c => c.Code == "NAV-100");
        // Default hours apply to each attendee added afterwards. The second attendee is then set
        // to 2, so the session holds 3 + 2 = 5 hours.
        editor.DefaultHours = 3;
        editor.MemberToAdd = roster[0];
        editor.AddAttendeeCommand.Execute(null);
        editor.MemberToAdd = roster[1];
        editor.AddAttendeeCommand.Execute(null);
        editor.Attendees[1].Hours = 2;
        // Save returns to the calendar.
        editor.SaveCommand.Execute(null);
        Assert.Equal("OpenTraining", _nav.Last);

        // A fresh calendar view model reads the saved session.
        calendar = sp.Vm<TrainingViewModel>();
        var session = calendar.Completed.Single(x => x.Title == "Night navigation");
        Assert.Equal(("Navigation", 2, 5.0), (session.Category, session.AttendeeCount, session.TotalAttendeeHours));
        // Compared to three decimal places, since the hours are doubles.
        Assert.Equal(hoursBefore + 5, calendar.HoursThisYear, 3);
        calendar.EditSessionCommand.Execute(session);
        // Editing the session reopens it with both attendees.
        Assert.Equal(2, sp.Vm<TrainingSessionEditorViewModel>().Attendees.Count);

        // ExportCsv builds the report over the page's date range, asks for a path, then exports.
        var path = _ws.PathFor("training.csv");
        var report = sp.GetRequiredService<ITrainingService>().BuildReport(calendar.FromDate!.Value, calendar.ToDate!.Value);
        sp.GetRequiredService<ITrainingReportExporter>().ExportCsv(report, path);
        // The CSV row for the code shows 1 session and 5 hours.
        Assert.Contains("NAV-100,1,5", File.ReadAllLines(path));
    }

    [Fact]
    public void Code_added_and_retired_leaves_the_active_list()
    {
        using var sp = _ws.AppServices(_nav);
        var vm = sp.Vm<TrainingCodesViewModel>();
        // Managing codes navigates to the codes page.
        sp.Vm<TrainingViewModel>().ManageCodesCommand.Execute(null);
        Assert.Equal("OpenTrainingCodes", _nav.Last);

        vm.AddCodeCommand.Execute(null);
        // A code entered with surrounding spaces is stored trimmed, as the next assertion shows.
        vm.Code = " K9-300 ";
        vm.Name = "Trailing";
        vm.Category = "K9";
        vm.SaveCodeCommand.Execute(null);
        Assert.Equal("K9-300", vm.SelectedCode!.Code);
        // The session editor now offers the new code with its category.
        Assert.Contains(sp.Vm<TrainingSessionEditorViewModel>().Codes, c => c.Code == "K9-300" && c.Category == "K9");

        // Retiring the selected code hides it from both lists, and ShowRetired brings it back
        // flagged as retired.
        vm.RetireCodeCommand.Execute(null);
        Assert.DoesNotContain(vm.Codes, c => c.Code == "K9-300");
        Assert.DoesNotContain(sp.Vm<TrainingSessionEditorViewModel>().Codes, c => c.Code == "K9-300");
        vm.ShowRetired = true;
        Assert.True(vm.Codes.Single(c => c.Code == "K9-300").IsRetired);

        // Back returns to the training calendar.
        vm.BackCommand.Execute(null);
        Assert.Equal("OpenTraining", _nav.Last);
    }

    [Fact]
    public void Retired_training_code_stays_on_its_session()
    {
        using var sp = _ws.AppServices(_nav);
        var training = sp.GetRequiredService<ITrainingService>();
        var vm = sp.Vm<TrainingCodesViewModel>();
        var session = training.CreateNew();
        session.Title = "Old nav course";
        // A stored session already uses NAV-100 before that code is retired.
        session.TrainingCode = "NAV-100";
        session.Category = "Navigation";
        training.Save(session);
        vm.SelectedCode = vm.Codes.Single(c => c.Code == "NAV-100");
        vm.RetireCodeCommand.Execute(null);

        // The editor opens the session named as pending on the recorder.
        _nav.PendingTrainingSessionId = session.Id;
        var editor = sp.Vm<TrainingSessionEditorViewModel>();
        // The retired code is still selected for this session, and saving keeps it.
        Assert.Equal("NAV-100", editor.SelectedCode?.Code);
        editor.SaveCommand.Execute(null);
        Assert.Equal("NAV-100", training.GetSession(session.Id)!.TrainingCode);
    }

    [Fact]
    public void Incident_saved_with_responders_is_listed_and_its_hours_count_in_deployment_analytics()
    {
        using var sp = _ws.AppServices(_nav);
        var roster = sp.GetRequiredService<IMemberService>().GetMembers();
        // The analytics view model sizes its bars with WPF GridLength, so the figures are read from
        // the service it calls, over the "This year" range it builds.
        var analytics = sp.GetRequiredService<IDeploymentAnalyticsService>();
        // The same "This year" range as the analytics page: the current year's first day through
        // today.
        var yearStart = new DateTime(DateTime.Today.Year, 1, 1);
        var before = analytics.Build(yearStart, DateTime.Today, "This year");
        var list = sp.Vm<IncidentsViewModel>();
        var hoursBefore = list.ResponderHoursThisYear;

        // A new callout opens an empty editor.
        list.NewCalloutCommand.Execute(null);
        Assert.Equal("OpenIncidentEditor", _nav.Last);
        var editor = sp.Vm<IncidentEditorViewModel>();
        Assert.True(editor.IsNew);
        editor.Number = "T-77";
        editor.IncidentTitle = "Lost climber";
        // One hour after midnight today, so the incident falls into this year and into today's
        // report.
        editor.StartTime = DateTime.Today.AddHours(1);
        editor.Status = IncidentStatus.Closed;
        // Two responders with 4 and 2.5 hours, 6.5 in all.
        foreach (var (member, hours) in new[] { (roster[0], 4.0), (roster[1], 2.5) })
        {
            editor.MemberToAdd = member;
            editor.AddResponderCommand.Execute(null);
            editor.Responders[^1].Hours = hours;
        }
        // Adding the first member again is ignored, as the count of 2 shows.
        editor.MemberToAdd = roster[0];
        editor.AddResponderCommand.Execute(null);
        Assert.Equal(2, editor.Responders.Count);
        editor.SaveCommand.Execute(null);
        Assert.Equal("OpenIncidents", _nav.Last);

        list = sp.Vm<IncidentsViewModel>();
        // Searching by the number narrows the list to this incident.
        list.SearchText = "T-77";
        var listed = Assert.Single(list.Incidents);
        Assert.Equal(6.5, listed.TotalResponderHours);
        Assert.Equal(hoursBefore + 6.5, list.ResponderHoursThisYear);
        var after = analytics.Build(yearStart, DateTime.Today, "This year");
        // The analytics gain one run and 6.5 responder hours.
        Assert.Equal(before.TotalRuns + 1, after.TotalRuns);
        Assert.Equal(before.TotalResponderHours + 6.5, after.TotalResponderHours, 3);
        list.EditIncidentCommand.Execute(listed);
        // Edit navigates with the incident's id.
        Assert.Equal($"OpenIncidentEditor:{listed.Id}", _nav.Last);

        // Where the culture writes 6,5 the CSV summary quotes the figure, so the columns hold.
        var report = sp.GetRequiredService<IIncidentService>().BuildReport(DateTime.Today, DateTime.Today);
        // A copy of the invariant culture with a comma decimal separator. It is current only
        // around the export and restored in finally, so later code on the thread keeps the
        // original culture.
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = comma;
        var csv = _ws.PathFor("incidents.csv");
        try { sp.GetRequiredService<IIncidentReportExporter>().ExportSummaryCsv(report, csv); }
        finally { CultureInfo.CurrentCulture = culture; }
        var lines = File.ReadAllLines(csv);
        // The summary figure and the second member's 2.5 hours are both quoted, so "6,5" and "2,5"
        // each stay one column.
        Assert.Contains("Responder-Hours,\"6,5\"", lines);
        Assert.Contains(lines, l => l.StartsWith(roster[1].FullName + ",") && l.Contains(",\"2,5\","));
    }

    [Fact]
    public void Planning_view_builds_an_ics_form_for_the_incident_and_exports_it()
    {
        using var sp = _ws.AppServices(_nav);
        var member = sp.GetRequiredService<IMemberService>().GetMembers()[0];
        var incidents = sp.GetRequiredService<IIncidentService>();
        var inc = incidents.CreateNew();
        inc.Number = "P-5";
        inc.StartTime = Day.AddHours(6);
        // The responder checks in at the incident's start, which makes the member available as a
        // planning resource.
        inc.Responders.Add(new IncidentResponder { MemberId = member.Id, Role = "Field", CheckInTime = Day.AddHours(6) });
        incidents.Save(inc);

        // The editor's OpenPlanning saves and calls OpenPlanning(id); the editor of a saved
        // incident is not built here, as its scene gallery decodes images through WPF.
        _nav.OpenPlanning(inc.Id);
        var vm = sp.Vm<PlanningViewModel>();
        // The header joins the page name and the incident number.
        Assert.Equal("Mission Planning · P-5", vm.Header);

        // Adding a period selects it, and the objective and assignment are then added to the
        // selected period.
        vm.AddPeriodCommand.Execute(null);
        vm.AddObjectiveCommand.Execute(null);
        vm.SelectedPeriod!.Objectives[0].Text = "Search segment 4";
        vm.AddAssignmentCommand.Execute(null);
        var team = vm.SelectedPeriod.Assignments[0];
        // The incident's one responder is the only available resource.
        team.ResourceToAdd = vm.AvailableResources.Single();
        vm.AddResourceCommand.Execute(team);
        // Saving returns to the incident editor.
        vm.SaveCommand.Execute(null);
        Assert.Equal($"OpenIncidentEditor:{inc.Id}", _nav.Last);

        var forms = sp.GetRequiredService<IIcsFormService>();
        // ICS-202 lists the objectives, and ICS-204 lists the assignments with their resources;
        // the new assignment is named Team A.
        Assert.Equal(new[] { "Search segment 4" }, forms.Build202(inc.Id).Objectives);
        var assignment = Assert.Single(forms.Build204(inc.Id).Assignments);
        Assert.Equal("Team A", assignment.Name);
        Assert.Equal(member.FullName, Assert.Single(assignment.Resources).Name);

        // ExportIcs202 saves the plan, asks for a path, then hands it to the exporter.
        var path = _ws.PathFor("ICS-202_P-5.pdf");
        sp.GetRequiredService<IIcsFormExporter>().Export(IcsFormKind.Ics202, inc.Id, path);
        // Only the "%PDF" header is checked.
        Assert.StartsWith("%PDF", File.ReadAllText(path)[..4]);
    }

    [Fact]
    public void Planning_rows_store_parsed_times_consecutive_periods_and_each_member_once()
    {
        using var sp = _ws.AppServices(_nav);
        var member = sp.GetRequiredService<IMemberService>().GetMembers()[0];
        var incidents = sp.GetRequiredService<IIncidentService>();
        var inc = incidents.CreateNew();
        inc.StartTime = Day;
        inc.Responders.Add(new IncidentResponder { MemberId = member.Id, CheckInTime = Day });
        incidents.Save(inc);
        // The pending incident id is set directly, as OpenPlanning would set it.
        _nav.PendingIncidentId = inc.Id;
        var vm = sp.Vm<PlanningViewModel>();

        vm.AddPeriodCommand.Execute(null);
        var first = vm.SelectedPeriod!;
        vm.AddPeriodCommand.Execute(null);
        vm.AddPeriodCommand.Execute(null);
        var third = vm.SelectedPeriod!;
        // With the first period removed, the two left are numbered 1 and 2 in the stored plan.
        vm.RemovePeriodCommand.Execute(first);
        third.StartDate = Day;
        // "9:30" parses to 9:30 on the start date. "2575" is not a valid time, and the end is
        // stored as 23:59 on the end date.
        third.StartTimeText = "9:30";
        third.EndDate = Day;
        third.EndTimeText = "2575";
        // The objective is left empty, and it is not stored.
        vm.AddObjectiveCommand.Execute(third);
        vm.AddAssignmentCommand.Execute(third);
        var team = third.Assignments[0];
        team.ResourceToAdd = vm.AvailableResources.Single();
        vm.AddResourceCommand.Execute(team);
        // Adding the same member twice keeps one, as the summary shows.
        vm.AddResourceCommand.Execute(team);
        Assert.Equal("1 assigned", team.ResourceSummary);
        vm.SaveCommand.Execute(null);

        var plan = sp.GetRequiredService<IMissionPlanningService>().GetPlan(inc.Id);
        Assert.Equal(new[] { 1, 2 }, plan.Periods.Select(p => p.Number).Order());
        var stored = plan.Periods.Single(p => p.Id == third.Id);
        Assert.Equal(Day.AddHours(9).AddMinutes(30), stored.Start);
        Assert.Equal(Day.AddHours(23).AddMinutes(59), stored.End);
        Assert.Empty(stored.Objectives);
        Assert.Single(stored.Assignments[0].Resources);
    }

    [Fact]
    public void Resource_typed_and_request_raised_survive_a_reload_and_export()
    {
        Guid requestId;
        int openBefore;
        using (var sp = _ws.AppServices(_nav))
        {
            var vm = sp.Vm<ResourceManagementViewModel>();
            openBefore = vm.OpenRequests;
            vm.AddResourceCommand.Execute(null);
            var res = vm.Resources[^1];
            // A name with spaces around it and a quantity of 0.
            res.Name = " Ground team Bravo ";
            res.Kind = NimsResourceKind.Team;
            res.Type = NimsType.Type2;
            res.Quantity = 0;
            res.Readiness = ResourceReadiness.Available;
            vm.AddRequestCommand.Execute(null);
            // The new request sits at index 0, unlike the resource, which was added at the end.
            var req = vm.Requests[0];
            req.Item = "Swiftwater team";
            // The incident choices include a null entry, so the first non-null one is picked.
            req.Incident = vm.Incidents.First(i => i is not null)!;
            requestId = req.Id;
            vm.SaveCommand.Execute(null);
        }

        using var again = _ws.AppServices(_nav);
        var back = again.Vm<ResourceManagementViewModel>();
        var row = back.Resources.Single(r => r.Name == "Ground team Bravo");
        // After reload the name is trimmed and the category reads SearchAndRescue. The type is
        // kept, and the quantity of 0 is stored as 1.
        Assert.Equal((NimsCategory.SearchAndRescue, NimsType.Type2, 1), (row.Category, row.Type, row.Quantity));
        var request = back.Requests.Single(r => r.Id == requestId);
        Assert.Equal("Swiftwater team", request.Item);
        // The request's incident is one of the page's incident choices.
        Assert.NotNull(request.Incident);
        Assert.Contains(request.Incident, back.Incidents);
        // The new request counts as open.
        Assert.Equal(openBefore + 1, back.OpenRequests);

        // ExportRr saves the row, asks for a path, then hands the id to the exporter.
        var path = _ws.PathFor("ICS-213RR.pdf");
        again.GetRequiredService<IResourceRequestExporter>().Export(requestId, path);
        Assert.StartsWith("%PDF", File.ReadAllText(path)[..4]);

        // With the inventory emptied, the next start seeds the inventory again and keeps the requests.
        var resources = again.GetRequiredService<IResourceManagementService>();
        // Every inventory item is deleted here. The next provider seeds the inventory again while
        // the request stays.
        foreach (var item in resources.GetInventory()) resources.DeleteResource(item.Id);
        using var third = _ws.AppServices(_nav);
        Assert.Contains(third.GetRequiredService<IResourceManagementService>().GetRequests(), r => r.Id == requestId);
    }

    [Fact]
    public void Field_packet_exported_from_one_incident_imports_on_the_incidents_page()
    {
        string packetPath;
        Guid incidentId;
        using (var sp = _ws.AppServices(_nav))
        {
            var editor = sp.Vm<IncidentEditorViewModel>();
            editor.Number = "F-12";
            editor.IncidentTitle = "Flood evacuation";
            editor.MemberToAdd = sp.GetRequiredService<IMemberService>().GetMembers()[0];
            editor.AddResponderCommand.Execute(null);
            editor.Responders[0].Hours = 3;
            editor.SaveCommand.Execute(null);
            // The saved incident is found by its number to get its id.
            incidentId = sp.GetRequiredService<IIncidentService>().GetIncidents().Single(i => i.Number == "F-12").Id;

            // ExportFieldPacket saves, asks for a path, then writes the packet built for the id.
            var sync = sp.GetRequiredService<IFieldSyncService>();
            // The packet's file name takes the service's own extension.
            packetPath = _ws.PathFor("F-12" + sync.FileExtension);
            // BuildPacket works from the stored incident, and "Station" is passed as given.
            File.WriteAllText(packetPath, sync.ToJson(sync.BuildPacket(incidentId, "Station")));
        }

        // A second workspace with its own store, where the packet's incident id is not yet
        // present.
        using var other = new TestWorkspace();
        using var station = other.AppServices(new NavRecorder());
        // ImportFieldPacket reads the picked file, accepts only incident packets, imports and
        // reloads the list.
        var fieldSync = station.GetRequiredService<IFieldSyncService>();
        var packet = fieldSync.FromJson(File.ReadAllText(packetPath));
        // The import accepts only packets of kind "incident" with a non-empty id, which this one
        // must be.
        Assert.Equal("incident", packet?.Kind);
        Assert.NotEqual(Guid.Empty, packet!.IncidentId);
        // Import creates the incident and keeps its id, which the list lookup below relies on.
        Assert.True(fieldSync.Import(packet).Created);

        var list = station.Vm<IncidentsViewModel>();
        var imported = Assert.Single(list.Incidents, i => i.Id == incidentId);
        Assert.Equal("Flood evacuation", imported.Title);
        // The 3 hours set on the responder carry through the packet.
        Assert.Equal(3, imported.TotalResponderHours);
    }
}
