/*
 * Keeps meetings in a repository and seeds two demo meetings from the member roster at
 * construction when the store is empty. On each read it fills chair, secretary and attendee names
 * from the member service onto the returned objects. GetMeetings lists newest first. MemberHours
 * totals attendance hours per member over a date range straight from the repository, without name
 * resolution.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public class MeetingService : IMeetingService
{
    private readonly IMeetingRepository _repo;
    private readonly IMemberService _members;

    public MeetingService(IMeetingRepository repo, IMemberService members)
    {
        _repo = repo;
        _members = members;
        // Seeding has no encryption condition, and an empty roster makes DemoMeetings yield
        // nothing.
        if (_repo.Count() == 0)
            foreach (var m in DemoMeetings()) _repo.Upsert(m);
    }

    public IReadOnlyList<Meeting> GetMeetings()
    {
        var meetings = _repo.GetAll().OrderByDescending(m => m.Date).ToList();
        Resolve(meetings);
        return meetings;
    }

    public Meeting? GetMeeting(Guid id)
    {
        var meeting = _repo.GetById(id);
        if (meeting is not null) Resolve(new[] { meeting });
        return meeting;
    }

    public void Save(Meeting meeting) => _repo.Upsert(meeting);
    public void Delete(Guid id) => _repo.Delete(id);

    /// <summary>
    /// Returns an unsaved meeting dated today; nothing is stored until Save is called.
    /// </summary>
    public Meeting CreateNew() => new() { Date = DateTime.Today, Type = MeetingType.Business, DurationHours = 1.5 };

    public IReadOnlyDictionary<Guid, double> MemberHours(DateTime from, DateTime to)
    {
        // Both bounds are cut to whole days, so the range includes the full end day: a "to" of
        // 09:00 still counts a 19:00 meeting on that day.
        var start = from.Date;
        var end = to.Date;
        var totals = new Dictionary<Guid, double>();
        foreach (var meeting in _repo.GetAll().Where(m => m.Date.Date >= start && m.Date.Date <= end))
            foreach (var a in meeting.Attendees)
                totals[a.MemberId] = (totals.TryGetValue(a.MemberId, out var h) ? h : 0) + meeting.DurationHours;
        return totals;
    }

    private void Resolve(IReadOnlyList<Meeting> meetings)
    {
        if (meetings.Count == 0) return;
        // ToDictionary throws on duplicate member Ids.
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        foreach (var meeting in meetings)
        {
            meeting.ChairName = Name(meeting.ChairMemberId, names);
            meeting.SecretaryName = Name(meeting.SecretaryMemberId, names);
            foreach (var a in meeting.Attendees)
                a.MemberName = names.TryGetValue(a.MemberId, out var n) ? n : null;
        }
    }

    /// <summary>
    /// Returns null for a missing id or for an Id that is not on the roster.
    /// </summary>
    private static string? Name(Guid? id, Dictionary<Guid, string> names)
        => id is { } g && names.TryGetValue(g, out var n) ? n : null;

    private IEnumerable<Meeting> DemoMeetings()
    {
        var roster = _members.GetMembers();
        if (roster.Count == 0) yield break;

        // M returns null past the end of the roster, and Att drops out-of-range indexes; with two
        // members the first meeting has no chair and only attendees 0 and 1.
        Guid? M(int i) => roster.Count > i ? roster[i].Id : null;
        List<MeetingAttendee> Att(params int[] idx) =>
            idx.Where(i => i < roster.Count).Select(i => new MeetingAttendee { MemberId = roster[i].Id }).ToList();

        yield return new Meeting
        {
            Title = "Monthly Business Meeting",
            Type = MeetingType.Business,
            Date = DateTime.Today.AddDays(-20),
            Location = "Station 1 training room",
            DurationHours = 2.0,
            ChairMemberId = M(3),
            SecretaryMemberId = M(0),
            Agenda = "Call to order; treasurer's report; equipment purchases; upcoming callouts; new business.",
            Minutes = "Called to order 19:03. Treasurer reported the grant reimbursement cleared. Approved purchase of two P100 cartridges. Discussed the spring swiftwater refresher. Motion to adjourn carried 19:58.",
            Attendees = Att(0, 1, 2, 3),
        };
        yield return new Meeting
        {
            Title = "Officers' Planning", Type = MeetingType.Officer,
            Date = DateTime.Today.AddDays(-6), Location = "Video call", DurationHours = 1.0,
            ChairMemberId = M(3), SecretaryMemberId = M(2),
            Agenda = "Quarterly training calendar; grant deadlines; recruiting.",
            Minutes = "Set the Q3 training calendar. Assigned grant paperwork owners. Agreed to run a recruiting booth at the county fair.",
            Attendees = Att(2, 3),
        };
    }
}
