/*
 * Checks rules that Core services enforce beyond plain storage, each by setting up a boundary case
 * and asserting the outcome on both sides of it. Most tests take services from their own
 * TestWorkspace provider and seed data through those services. The PHI test builds a PhiProtector
 * by hand over the workspace's config repository. The password and mock data store tests use no
 * database at all.
 */
using Microsoft.Extensions.DependencyInjection;
using SARTraining.Core.Security;
using SARTraining.Core.Services;
using SARTraining.Core.Services.Mock;
using SARTraining.Data;

namespace SARTraining.Tests.Core;

/// <summary>The rules the Core jobs rest on.</summary>
public class CoreRuleTests : IDisposable
{
    /// <summary>
    /// A new workspace per test instance, so no test sees another's data.
    /// </summary>
    private readonly TestWorkspace _ws = new();
    public void Dispose() => _ws.Dispose();

    [Fact]
    public void Alerts_grade_overdue_gear_critical_and_due_soon_gear_a_warning()
    {
        using var sp = _ws.Services();
        // With interval 100, servicing 103 days ago puts the due date 3 days past, 95 days ago
        // puts it 5 days ahead, and 10 days ago puts it 90 days ahead.
        sp.AddGear("Overdue litter", 100, 103);
        sp.AddGear("Due radio harness", 100, 95);
        sp.AddGear("Fresh helmet", 100, 10);

        var alerts = sp.GetRequiredService<IAlertsService>().GetAlerts().Where(a => a.Category == "Gear").ToList();
        var overdue = Assert.Single(alerts, a => a.Title.Contains("Overdue litter"));
        // An overdue item is Critical and its When text counts the days past due.
        Assert.Equal(AlertSeverity.Critical, overdue.Severity);
        Assert.Equal("3 days overdue", overdue.When);
        var soon = Assert.Single(alerts, a => a.Title.Contains("Due radio harness"));
        // Due in 5 days is a Warning, so the warning window reaches at least 5 days; the helmet,
        // due in 90, raises no alert at all.
        Assert.Equal(AlertSeverity.Warning, soon.Severity);
        Assert.Equal("Due in 5 days", soon.When);
        Assert.DoesNotContain(alerts, a => a.Title.Contains("Fresh helmet"));
    }

    [Fact]
    public void Roster_cap_of_the_licence_refuses_a_new_member_but_not_an_edit()
    {
        // Current is replaced after the provider is built and the cap still applies, so the
        // service reads the licence when it checks.
        var license = new FakeLicense();
        using var sp = _ws.Services(license);
        var members = sp.GetRequiredService<IMemberService>();
        var existing = members.GetMembers()[0];
        // The cap equals today's roster size, so the roster is already full.
        license.Current = new LicenseInfo { MaxMembers = members.RosterCount };

        Assert.False(members.CanAddMember());
        var extra = members.CreateNew();
        extra.FirstName = "One";
        extra.LastName = "Toomany";
        // Saving a member not yet stored must throw while the roster is full.
        Assert.Throws<InvalidOperationException>(() => members.Save(extra));

        existing.Phone = "555-0100";
        // Editing a stored member adds nobody to the roster, so the cap must not block it.
        members.Save(existing);
        Assert.Equal("555-0100", members.GetMember(existing.Id)!.Phone);
    }

    [Fact]
    public void Password_hash_verifies_only_the_right_password()
    {
        var hash = PasswordHasher.Hash("s3cret!");
        Assert.True(PasswordHasher.Verify("s3cret!", hash));
        // Changing the case of one letter must fail verification.
        Assert.False(PasswordHasher.Verify("S3cret!", hash));
        // A string that Hash did not produce must make Verify return false rather than throw.
        Assert.False(PasswordHasher.Verify("s3cret!", "v1.notanumber.abc.def"));
    }

    [Fact]
    public void Phi_lock_forgets_the_key_and_the_recovery_key_unlocks_until_rotated()
    {
        // Built without a container, straight over the workspace database's config repository.
        var phi = new PhiProtector(new SqlitePhiConfigRepository(_ws.DbPath));
        // Configure returns the recovery key as a string, kept for the unlocks below.
        var recovery = phi.Configure("pass one");
        var secret = phi.Protect("A+ blood");
        phi.Lock();

        // Once locked, Unprotect returns null instead of the plaintext.
        Assert.Null(phi.Unprotect(secret));
        Assert.False(phi.Unlock("wrong"));
        // The recovery key must still be accepted after ToLowerInvariant.
        Assert.True(phi.UnlockWithRecoveryKey(recovery.ToLowerInvariant()));
        Assert.Equal("A+ blood", phi.Unprotect(secret));

        // Rotating issues a new recovery key, and the old one must stop working.
        var rotated = phi.RotateRecoveryKey();
        phi.Lock();
        Assert.False(phi.UnlockWithRecoveryKey(recovery));
        Assert.True(phi.UnlockWithRecoveryKey(rotated));

        // Text protected before the passphrase changed must still decrypt once unlocked with the
        // new one.
        phi.ChangePassphrase("pass two");
        phi.Lock();
        Assert.False(phi.Unlock("pass one"));
        Assert.True(phi.Unlock("pass two"));
        Assert.Equal("A+ blood", phi.Unprotect(secret));
    }

    [Fact]
    public void Ics_forms_carry_the_incident_its_commander_and_its_responders()
    {
        using var sp = _ws.Services();
        var incidents = sp.GetRequiredService<IIncidentService>();
        var roster = sp.GetRequiredService<IMemberService>().GetMembers();
        var start = new DateTime(2001, 3, 10, 8, 0, 0);
        var inc = incidents.CreateNew();
        inc.Number = "24-017";
        inc.Title = "Eagle Ridge search";
        inc.StartTime = start;
        inc.LocationName = "Eagle Ridge TH";
        inc.Responders.Add(new IncidentResponder { MemberId = roster[0].Id, Role = "Field", CheckInTime = start.AddHours(2), Miles = 12.34 });
        // This responder has the Incident Command role and checks in an hour before the other.
        inc.Responders.Add(new IncidentResponder { MemberId = roster[1].Id, Role = "Incident Command", CheckInTime = start.AddHours(1) });
        incidents.Save(inc);
        var forms = sp.GetRequiredService<IIcsFormService>();

        var f211 = forms.Build211(inc.Id);
        Assert.Equal("Eagle Ridge search", f211.Header.IncidentName);
        Assert.Equal("24-017", f211.Header.IncidentNumber);
        // PreparedBy comes from the responder in the Incident Command role.
        Assert.Equal(roster[1].FullName, f211.Header.PreparedBy);
        // The commander's row comes first; it is also the earlier check-in, so this test does not
        // tell those two orderings apart.
        Assert.Equal(new[] { roster[1].FullName, roster[0].FullName }, f211.Rows.Select(r => r.Name));
        Assert.Equal("Incident Command", f211.Rows[0].Position);
        // 12.34 miles is written with one decimal: 12.3.
        Assert.Equal("12.3", f211.Rows[1].Miles);

        var f201 = forms.Build201(inc.Id);
        Assert.Equal(roster[1].FullName, f201.IncidentCommander);
        Assert.Contains("Eagle Ridge TH", f201.MapNote);
        Assert.Equal(2, f201.TotalPersonnel);

        var f214 = forms.Build214(inc.Id);
        Assert.StartsWith("Incident opened", f214.Log[0].Activity);
        // Each check-in becomes a log line naming the member, with the role in parentheses.
        Assert.Contains(f214.Log, r => r.Activity == $"{roster[1].FullName} checked in (Incident Command)");

        // An id with no stored incident makes the build throw.
        Assert.Throws<InvalidOperationException>(() => forms.Build211(Guid.NewGuid()));
    }

    [Fact]
    public void Data_store_ids_are_the_same_in_a_second_instance()
    {
        // Two stores built separately must agree on the user, course and lesson ids, in the same
        // order, so these ids cannot be drawn at random per instance.
        var first = new MockDataStore();
        var second = new MockDataStore();
        Assert.Equal(first.CurrentUser.Id, second.CurrentUser.Id);
        Assert.Equal(first.Courses.Select(c => c.Id), second.Courses.Select(c => c.Id));
        Assert.Equal(
            first.Courses.SelectMany(c => c.Lessons).Select(l => l.Id),
            second.Courses.SelectMany(c => c.Lessons).Select(l => l.Id));
    }
}
