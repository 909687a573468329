/*
 * Checks each Core service job end to end over a real SQLite file. A test writes through a service
 * from one provider, then usually builds a second provider over the same file and reads back
 * through it. A pass therefore shows the data went through storage and did not just stay in one
 * service's memory. Each test gets its own TestWorkspace, whose freshly initialised database
 * already holds at least two members that several tests take from the roster. Only the volunteer
 * hours test stays on one provider: it checks the report that combines training, incident and
 * logged hours.
 */
using Microsoft.Extensions.DependencyInjection;
using SARTraining.Core.Services;

namespace SARTraining.Tests.Core;

/// <summary>
/// One test per job that Core and Data carry on their own: the real service over a real SQLite
/// file, read back through a fresh provider over the same file where the job is about storage.
/// </summary>
public class CoreJobTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test gets its own folder
    /// and database, and Dispose removes them after that test.
    /// </summary>
    private readonly TestWorkspace _ws = new();
    public void Dispose() => _ws.Dispose();

    /// <summary>A period no demo record falls into, so totals hold only what a test adds.</summary>
    private static readonly DateTime Day = new(2001, 3, 10);

    [Fact]
    public void Member_added_is_read_back_after_a_restart()
    {
        // Declared outside the block so the id outlives the first provider.
        Guid id;
        // The first provider is disposed at the end of this block before the second is built, so
        // the read below cannot come from its in-memory state.
        using (var sp = _ws.Services())
        {
            var members = sp.GetRequiredService<IMemberService>();
            var m = members.CreateNew();
            m.FirstName = "Ada";
            m.LastName = "Quill";
            // The qualification goes in with the member in one Save call and must come back as a
            // child of that member.
            m.Qualifications.Add(new MemberQualification { Name = "Rope Rescue", ExpiresOn = DateTime.Today.AddDays(90) });
            members.Save(m);
            id = m.Id;
        }

        using var again = _ws.Services();
        var back = again.GetRequiredService<IMemberService>().GetMember(id);
        Assert.NotNull(back);
        // FullName must join first and last name with a single space.
        Assert.Equal("Ada Quill", back!.FullName);
        Assert.Equal("Rope Rescue", Assert.Single(back.Qualifications).Name);
    }

    [Fact]
    public void Gear_maintenance_is_kept_in_the_history_and_moves_the_service_date()
    {
        Guid id;
        using (var sp = _ws.Services())
        {
            var gear = sp.GetRequiredService<IGearService>();
            var item = gear.CreateNew();
            item.Name = "Rope bag";
            item.ServiceIntervalDays = 180;
            // Last serviced 200 days ago with a 180-day interval, so the item starts 20 days
            // overdue.
            item.LastServicedOn = DateTime.Today.AddDays(-200);
            gear.Save(item);
            id = item.Id;
            // Called after Save and by id, so the service has to find the stored item to attach
            // the record.
            gear.AddMaintenance(id, new MaintenanceRecord { Type = "Inspection", Date = DateTime.Today, PerformedBy = "Lee", Passed = true });
        }

        using var again = _ws.Services();
        var back = again.GetRequiredService<IGearService>().GetItem(id)!;
        Assert.Equal("Lee", Assert.Single(back.MaintenanceHistory).PerformedBy);
        // The record dated today must move LastServicedOn to today, and NextServiceDue must follow
        // as LastServicedOn plus the interval: today plus 180 days.
        Assert.Equal(DateTime.Today, back.LastServicedOn);
        Assert.Equal(DateTime.Today.AddDays(180), back.NextServiceDue);
    }

    [Fact]
    public void Training_session_attendance_hours_are_stored_and_reported()
    {
        using var sp = _ws.Services();
        var training = sp.GetRequiredService<ITrainingService>();
        // Relies on the initialised database holding at least two members, since roster[1] is
        // read.
        var roster = sp.GetRequiredService<IMemberService>().GetMembers();
        var s = training.CreateNew();
        s.Title = "Night nav";
        s.Date = Day;
        s.Category = "Navigation";
        s.Attendees.Add(new TrainingAttendance { MemberId = roster[0].Id, Hours = 3 });
        s.Attendees.Add(new TrainingAttendance { MemberId = roster[1].Id, Hours = 1.5 });
        training.Save(s);

        using var again = _ws.Services();
        var service = again.GetRequiredService<ITrainingService>();
        // Two attendees with 3 and 1.5 hours give 4.5.
        Assert.Equal(4.5, service.GetSession(s.Id)!.TotalAttendeeHours);
        // A window from the day before Day to the day after holds only this session.
        var report = service.BuildReport(Day.AddDays(-1), Day.AddDays(1));
        Assert.Equal(1, report.TotalSessions);
        Assert.Equal(4.5, report.TotalAttendeeHours);
        // Two different members attended, so two are counted.
        Assert.Equal(2, report.ParticipatingMembers);
    }

    [Fact]
    public void Incident_responders_are_stored_with_their_hours()
    {
        using var sp = _ws.Services();
        var incidents = sp.GetRequiredService<IIncidentService>();
        var member = sp.GetRequiredService<IMemberService>().GetMembers()[0];
        var inc = incidents.CreateNew();
        inc.Title = "Overdue hiker";
        inc.StartTime = Day.AddHours(8);
        // Check-in at 08:00 and check-out at 12:00 on Day; the responder's hours are derived from
        // those two times.
        inc.Responders.Add(new IncidentResponder { MemberId = member.Id, Role = "SAR", CheckInTime = Day.AddHours(8), CheckOutTime = Day.AddHours(12), Miles = 30 });
        incidents.Save(inc);

        using var again = _ws.Services();
        var back = again.GetRequiredService<IIncidentService>().GetIncident(inc.Id)!;
        var r = Assert.Single(back.Responders);
        // 12 minus 8 gives 4 hours.
        Assert.Equal(4, r.Hours);
        // MemberName is filled in on reading back and must match the member's FullName.
        Assert.Equal(member.FullName, r.MemberName);
    }

    [Fact]
    public void Medical_record_is_encrypted_at_rest_and_readable_only_when_unlocked()
    {
        using var sp = _ws.Services();
        var medical = sp.GetRequiredService<IMedicalService>();
        var member = sp.GetRequiredService<IMemberService>().GetMembers()[0];
        // Encryption is set up before the record is saved, so Save has a key to encrypt with.
        medical.SetupEncryption("correct horse battery");
        var record = medical.GetRecord(member.Id);
        record.Allergies = "Penicillin";
        medical.Save(record);

        // Opens the DbContext directly, bypassing the services, to see what the file actually
        // holds.
        using (var db = new SARTraining.Data.SarDbContext(_ws.DbPath))
        {
            var stored = db.MedicalRecords.Single(r => r.MemberId == member.Id).Json;
            // The stored JSON must not hold the allergy text in plain form.
            Assert.DoesNotContain("Penicillin", stored);
        }

        using var again = _ws.Services();
        var fresh = again.GetRequiredService<IMedicalService>();
        // The new provider builds its own protector, which starts locked: the key is not carried
        // across providers.
        Assert.False(fresh.IsUnlocked);
        // While locked, either no record is reported or the record read lacks the allergy; either
        // outcome passes.
        Assert.False(fresh.HasRecord(member.Id) && fresh.GetRecord(member.Id).Allergies == "Penicillin");
        // The same passphrase as at setup must unlock and return true.
        Assert.True(fresh.Unlock("correct horse battery"));
        Assert.Equal("Penicillin", fresh.GetRecord(member.Id).Allergies);
    }

    [Fact]
    public void Availability_entry_blocks_the_member_on_a_duty_shift_day()
    {
        using var sp = _ws.Services();
        var availability = sp.GetRequiredService<IAvailabilityService>();
        var member = sp.GetRequiredService<IMemberService>().GetMembers()[0];
        var shift = availability.CreateNewShift();
        shift.StartDate = Day;
        // The shift runs from Day through Day plus 2; the vacation below covers only the middle
        // day.
        shift.EndDate = Day.AddDays(2);
        shift.MemberId = member.Id;
        availability.SaveShift(shift);
        var off = availability.CreateNewEntry();
        off.OwnerId = member.Id;
        off.StartDate = Day.AddDays(1);
        off.EndDate = Day.AddDays(1);
        off.Kind = AvailabilityKind.Vacation;
        availability.SaveEntry(off);

        using var again = _ws.Services();
        var service = again.GetRequiredService<IAvailabilityService>();
        // Exactly one listed shift for the middle day may carry this id.
        var onDuty = Assert.Single(service.ShiftsOn(Day.AddDays(1)), s => s.Id == shift.Id);
        Assert.Equal(member.FullName, onDuty.MemberName);
        // The owner type is passed as the string "Member". The vacation day reads unavailable,
        // while the first shift day, outside the vacation, reads available.
        Assert.False(service.IsAvailableOn("Member", member.Id, Day.AddDays(1)));
        Assert.True(service.IsAvailableOn("Member", member.Id, Day));
    }

    [Fact]
    public void Donation_recorded_by_finance_counts_in_the_summary()
    {
        using var sp = _ws.Services();
        var finance = sp.GetRequiredService<IFinanceService>();
        var d = finance.CreateDonation();
        d.DonorName = "Ridge Outfitters";
        d.Date = Day;
        d.Amount = 250m;
        // Marked in-kind, so the amount counts toward InKindValue as well as Total.
        d.Kind = DonationKind.InKind;
        finance.SaveDonation(d);

        using var again = _ws.Services();
        // A window from Day to Day that must include a donation dated exactly Day.
        var summary = again.GetRequiredService<IFinanceService>().SummarizeDonations(Day, Day);
        Assert.Equal(250m, summary.Total);
        Assert.Equal(1, summary.Count);
        Assert.Equal(250m, summary.InKindValue);
        // A donation saved with no acknowledgement counts as unacknowledged.
        Assert.Equal(1, summary.Unacknowledged);
    }

    [Fact]
    public void Volunteer_hours_report_totals_training_incident_and_logged_hours()
    {
        // Unlike the tests above, everything here runs on one provider.
        using var sp = _ws.Services();
        var roster = sp.GetRequiredService<IMemberService>().GetMembers();
        var a = roster[0];
        var b = roster[1];
        var training = sp.GetRequiredService<ITrainingService>();
        var session = training.CreateNew();
        session.Date = Day;
        session.Attendees.Add(new TrainingAttendance { MemberId = a.Id, Hours = 2 });
        training.Save(session);
        var incidents = sp.GetRequiredService<IIncidentService>();
        var inc = incidents.CreateNew();
        inc.StartTime = Day;
        // Member b is checked in from 01:00 to 04:00, giving 3 incident hours, and logs 12 miles.
        inc.Responders.Add(new IncidentResponder { MemberId = b.Id, CheckInTime = Day.AddHours(1), CheckOutTime = Day.AddHours(4), Miles = 12 });
        incidents.Save(inc);
        var hours = sp.GetRequiredService<IVolunteerHoursService>();
        var entry = hours.CreateNewEntry();
        entry.MemberId = a.Id;
        entry.Date = Day;
        entry.Hours = 1.5;
        hours.SaveEntry(entry);

        // Day to Day takes in the session, the incident and the logged entry, all dated Day.
        var report = hours.BuildReport(Day, Day);
        Assert.Equal(2, report.TrainingHours);
        Assert.Equal(3, report.IncidentHours);
        Assert.Equal(1.5, report.OtherHours);
        // 2 training plus 3 incident plus 1.5 logged gives 6.5.
        Assert.Equal(6.5, report.TotalHours);
        Assert.Equal(12, report.TotalMiles);
        // Two members are credited: a for training and logged hours, b for the incident.
        Assert.Equal(2, report.MembersCredited);
        // Member a's row adds training and logged hours: 2 + 1.5 = 3.5.
        Assert.Equal(3.5, report.Rows.Single(r => r.MemberId == a.Id).TotalHours);
    }
}
