/*
 * Drives the dashboard, calendar, members roster and editor, team certifications and medical pages
 * through their view models over one throw-away workspace per test. Each test builds a service
 * provider from the shared workspace with `AppServices`, changes data either through a view model
 * or directly through a core service, and then builds a fresh view model to check what it reads
 * back. The `NavRecorder` shared by all tests captures the last navigation request, so commands
 * that leave a page are checked by the string they record.
 */
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.ViewModels;
using SARTraining.Core.Services;

namespace SARTraining.Tests.App;

/// <summary>The overview and people pages, each through its view model on the real services.</summary>
public class OverviewPeopleTests : IDisposable
{
    private readonly TestWorkspace _ws = new();
    /// <summary>
    /// Passed into every provider built by a test, so `_nav.Last` holds the most recent navigation
    /// from any view model in that test.
    /// </summary>
    private readonly NavRecorder _nav = new();
    public void Dispose() => _ws.Dispose();

    /// <summary>
    /// Creates and saves a session through the training service so the calendar tests have one
    /// known event, found later by the title set here.
    /// </summary>
    private TrainingSession AddSession(IServiceProvider sp, DateTime when)
    {
        var training = sp.GetRequiredService<ITrainingService>();
        var s = training.CreateNew();
        s.Title = "Rope rescue drill";
        s.Date = when;
        training.Save(s);
        return s;
    }

    [Fact]
    public void Dashboard_counts_reflect_an_added_member_and_an_overdue_gear_item()
    {
        using var sp = _ws.AppServices(_nav);
        // Snapshot taken before any change, so the assertions compare differences and do not
        // depend on what the workspace already holds.
        var before = sp.Vm<DashboardViewModel>();
        var members = sp.GetRequiredService<IMemberService>();
        var m = members.CreateNew();
        m.FirstName = "Zebulon";
        m.LastName = "Harte";
        m.Status = MemberStatus.Probationary;
        m.Availability = AvailabilityStatus.OnCall;
        members.Save(m);
        // Adds one gear item to the maintenance-due list, which the dashboard must count.
        sp.AddGear("Overdue litter", 30, 40);

        var vm = sp.Vm<DashboardViewModel>();
        Assert.Equal(before.ActiveMemberCount + 1, vm.ActiveMemberCount);
        Assert.Equal(before.AvailableNowCount + 1, vm.AvailableNowCount);
        Assert.Equal(before.OnCallCount + 1, vm.OnCallCount);
        Assert.Equal(before.GearDueCount + 1, vm.GearDueCount);
        // The summary is expected to start with the number of overdue items in the gear service's
        // due list, counted here from the same data rather than fixed.
        var overdue = sp.GetRequiredService<IGearService>().MaintenanceDue().Count(i => i.MaintenanceStatus == MaintenanceDueStatus.Overdue);
        Assert.StartsWith($"{overdue} overdue", vm.GearDueSummary);
    }

    [Fact]
    public void Calendar_shows_a_training_session_on_its_day_and_moves_to_the_next_month()
    {
        using var sp = _ws.AppServices(_nav);
        var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        // Day 15 of the current month at 18:30, so the event falls inside the month shown by
        // default.
        var session = AddSession(sp, month.AddDays(14).AddHours(18.5));

        var vm = sp.Vm<CalendarViewModel>();
        // `Single` also proves that no date appears twice across the grid's weeks.
        var cell = vm.Weeks.SelectMany(w => w.Days).Single(d => d.Date == session.Date.Date);
        Assert.True(cell.InCurrentMonth);
        var ev = Assert.Single(cell.Events, e => e.Title == "Rope rescue drill");
        vm.OpenEventCommand.Execute(ev);
        Assert.Equal($"OpenTrainingSessionEditor:{session.Id}", _nav.Last);

        vm.NextCommand.Execute(null);
        var next = month.AddMonths(1);
        Assert.Equal($"{next:MMMM yyyy}", vm.PeriodTitle);
        var inMonth = vm.Weeks.SelectMany(w => w.Days).Where(d => d.InCurrentMonth).ToList();
        // After moving forward, the in-month cells must run exactly from the first of next month
        // to the day before the month after it.
        Assert.Equal(next, inMonth[0].Date);
        Assert.Equal(next.AddMonths(1).AddDays(-1), inMonth[^1].Date);
        Assert.DoesNotContain(vm.Weeks.SelectMany(w => w.Days).SelectMany(d => d.Events), e => e.Title == "Rope rescue drill");
    }

    [Fact]
    public void Calendar_hides_a_switched_off_type_and_lays_out_week_year_and_agenda()
    {
        using var sp = _ws.AppServices(_nav);
        // Fixed date, so the week layout can be checked against known dates.
        var session = AddSession(sp, new DateTime(2030, 3, 13, 19, 0, 0)); // a Wednesday
        bool Shown(IEnumerable<CalendarEvent> events) => events.Any(e => e.Title == "Rope rescue drill");

        var vm = sp.Vm<CalendarViewModel>();
        vm.AnchorDate = session.Date;
        // With the Training type switched off, the month grid must drop the session, and switching
        // it back on restores it for the views that follow.
        vm.TypeFilters.Single(f => f.Type == "Training").IsEnabled = false;
        Assert.False(Shown(vm.Weeks.SelectMany(w => w.Days).SelectMany(d => d.Events)));
        vm.TypeFilters.Single(f => f.Type == "Training").IsEnabled = true;

        vm.ViewMode = CalendarViewMode.Week;
        // The week holding Wednesday 13 March starts on Sunday the 10th, so the session sits in
        // column 3.
        Assert.Equal(new DateTime(2030, 3, 10), vm.Columns[0].Date);
        Assert.Equal(7, vm.Columns.Count);
        Assert.True(Shown(vm.Columns[3].Events));
        vm.NextCommand.Execute(null);
        Assert.Equal(new DateTime(2030, 3, 17), vm.Columns[0].Date);
        Assert.False(Shown(vm.Columns.SelectMany(c => c.Events)));

        vm.ViewMode = CalendarViewMode.Year;
        // Index 2 is March, which must mark the session's day, and the year total must equal the
        // sum of the twelve months.
        Assert.Equal(12, vm.MiniMonths.Count);
        Assert.True(vm.MiniMonths[2].Days.Single(d => d.Date == session.Date.Date).HasEvents);
        Assert.Equal(vm.EventCount, vm.MiniMonths.Sum(m => m.EventCount));

        vm.ViewMode = CalendarViewMode.Agenda;
        Assert.Equal("March 2030", vm.PeriodTitle);
        Assert.True(Shown(vm.Agenda));
        // Agenda keeps the March anchor, so every item it lists belongs to March.
        Assert.All(vm.Agenda, e => Assert.Equal(3, e.Date.Month));
    }

    [Fact]
    public void Member_added_in_the_editor_is_in_the_roster_and_the_filter_narrows_it()
    {
        using var sp = _ws.AppServices(_nav);
        var editor = sp.Vm<MemberEditorViewModel>();
        Assert.True(editor.IsNew);
        // Padded with spaces, and the roster later expects "Zebulon Harte", so the name is stored
        // trimmed.
        editor.FirstName = " Zebulon ";
        editor.LastName = "Harte";
        editor.Positions = "Swiftwater liaison";
        editor.Status = MemberStatus.Probationary;
        editor.Email = "zeb@";
        // An incomplete address raises a validation error, and an empty one clears it, so email is
        // optional.
        Assert.True(editor.HasErrors);
        editor.Email = "";
        Assert.False(editor.HasErrors);
        editor.SaveCommand.Execute(null);
        Assert.Equal("OpenMembers", _nav.Last);

        var roster = sp.Vm<MembersViewModel>();
        var added = Assert.Single(roster.Members, m => m.FullName == "Zebulon Harte");
        Assert.True(roster.Members.Count > 1);
        // Mixed case and a fragment of "Swiftwater liaison" must still match, so search covers
        // positions and ignores case.
        roster.SearchText = "WATER lia";
        Assert.Same(added, Assert.Single(roster.Members));
        roster.SearchText = "";
        roster.SelectedStatus = nameof(MemberStatus.Probationary);
        Assert.All(roster.Members, m => Assert.Equal(MemberStatus.Probationary, m.Status));
        Assert.Contains(added, roster.Members);
        // Index 0 of the status filters is used to clear status filtering before the next steps.
        roster.SelectedStatus = roster.StatusFilters[0];

        roster.EditMemberCommand.Execute(added);
        Assert.Equal($"OpenMemberEditor:{added.Id}", _nav.Last);

        int total = roster.TotalCount;
        // Archiving removes the member from both the total and the visible list.
        roster.ArchiveMemberCommand.Execute(added);
        Assert.Equal(total - 1, roster.TotalCount);
        Assert.DoesNotContain(roster.Members, m => m.Id == added.Id);
    }

    [Fact]
    public void Team_credential_added_on_the_page_is_the_teams_and_comes_back()
    {
        using var sp = _ws.AppServices(_nav);
        var vm = sp.Vm<TeamCertificationsViewModel>();
        vm.Credentials.AddCredentialCommand.Execute(null);
        // The new credential is expected at index 0 of the list.
        var added = vm.Credentials.Items[0];
        added.Name = "Swiftwater team typing";
        added.ExpiresOn = DateTime.Today.AddDays(10);
        vm.Credentials.SaveCommand.Execute(null);

        // A member's credential is not the team's.
        var credentials = sp.GetRequiredService<ICredentialService>();
        // Owned by a member with a random id, so it must not show up among the team's credentials.
        var member = credentials.CreateNew("Member", Guid.NewGuid());
        member.Name = "Member EMT card";
        credentials.Save(member);
        var again = sp.Vm<TeamCertificationsViewModel>();
        Assert.Equal(DateTime.Today.AddDays(10), again.Credentials.Items.Single(c => c.Name == "Swiftwater team typing").ExpiresOn);
        Assert.DoesNotContain(again.Credentials.Items, c => c.Name == "Member EMT card");
    }

    [Fact]
    public void Medical_record_saved_after_unlocking_is_read_back_and_unreadable_while_locked()
    {
        using var sp = _ws.AppServices(_nav);
        sp.GetRequiredService<IAccountService>().CreateAccount("chief", "Chief", "", UserRole.Administrator, "secret1");
        // Relies on the workspace already holding at least two members.
        var member = sp.GetRequiredService<IMemberService>().GetMembers()[1];
        var vm = sp.Vm<MedicalViewModel>();
        Assert.True(vm.ShowSetup);
        // Both fields get the same value so setup passes its match check, and a recovery key is
        // shown before the roster.
        vm.SetupPassphrase = vm.SetupConfirm = "correct horse";
        vm.SetupEncryptionCommand.Execute(null);
        Assert.True(vm.ShowRecoveryKey);
        Assert.False(vm.ShowRoster);
        vm.DismissRecoveryKeyCommand.Execute(null);

        vm.OpenRecordCommand.Execute(vm.Rows.Single(r => r.MemberId == member.Id));
        var editor = sp.Vm<MedicalEditorViewModel>();
        editor.Allergies = "Latex";
        editor.SaveCommand.Execute(null);
        Assert.Equal("OpenMedical", _nav.Last);
        var roster = sp.Vm<MedicalViewModel>();
        Assert.Equal("Allergies", roster.Rows.Single(r => r.MemberId == member.Id).FlagsSummary);

        roster.LockCommand.Execute(null);
        // Locking empties the rows and the count, and the editor can no longer read the stored
        // allergy.
        Assert.Empty(roster.Rows);
        Assert.Equal(0, roster.RecordsOnFile);
        Assert.True(roster.ShowUnlock);
        Assert.NotEqual("Latex", sp.Vm<MedicalEditorViewModel>().Allergies);

        roster.UnlockPassphrase = "wrong horse";
        roster.UnlockCommand.Execute(null);
        // A wrong passphrase leaves the roster empty with this exact message.
        Assert.Equal("Incorrect passphrase.", roster.PhiError);
        Assert.Empty(roster.Rows);
        roster.UnlockPassphrase = "correct horse";
        roster.UnlockCommand.Execute(null);
        Assert.True(roster.ShowRoster);
        Assert.Equal("Latex", sp.Vm<MedicalEditorViewModel>().Allergies);
    }

    [Fact]
    public void Medical_records_are_closed_to_other_roles_and_only_an_administrator_sets_them_up()
    {
        // Three seats, enough for the three accounts created in this test.
        using var sp = _ws.AppServices(_nav, new FakeLicense { Current = new LicenseInfo { MaxSeats = 3 } });
        var accounts = sp.GetRequiredService<IAccountService>();
        accounts.CreateAccount("trainer", "Trainer", "", UserRole.Instructor, "secret1");
        // Each view model is built after the next account is created, and the assertions expect it
        // to follow that account's role.
        var closed = sp.Vm<MedicalViewModel>();
        Assert.True(closed.ShowRestricted);
        Assert.Empty(closed.Rows);

        accounts.CreateAccount("coord", "Coordinator", "", UserRole.Coordinator, "secret1");
        var coord = sp.Vm<MedicalViewModel>();
        // A coordinator sees the roster but is blocked from setup, and the attempt leaves
        // encryption unconfigured.
        Assert.True(coord.ShowSetupBlocked);
        Assert.NotEmpty(coord.Rows);
        coord.SetupPassphrase = coord.SetupConfirm = "correct horse";
        coord.SetupEncryptionCommand.Execute(null);
        Assert.False(sp.GetRequiredService<IMedicalService>().IsEncryptionConfigured);

        accounts.CreateAccount("chief", "Chief", "", UserRole.Administrator, "secret1");
        var admin = sp.Vm<MedicalViewModel>();
        // Eight characters is the minimum length, and the length check is expected before the
        // match check, which fails on the last letter.
        admin.SetupPassphrase = admin.SetupConfirm = "short";
        admin.SetupEncryptionCommand.Execute(null);
        Assert.Equal("Use a passphrase of at least 8 characters.", admin.PhiError);
        admin.SetupPassphrase = "correct horse";
        admin.SetupConfirm = "correct horsf";
        admin.SetupEncryptionCommand.Execute(null);
        Assert.Equal("Passphrases don't match.", admin.PhiError);
        Assert.False(sp.GetRequiredService<IMedicalService>().IsEncryptionConfigured);
    }
}
