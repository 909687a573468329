/*
 * Loads a meeting into observable fields for editing: the one named by the navigation service's
 * pending id, or a new one from the meeting service when no id is set or the lookup returns null.
 * Chair, secretary and attendees are matched by id against a member list read once in the
 * constructor, so an id that matches no member comes back as null or is skipped. The computed
 * values Header, AttendeeCount and CreditSummary are not stored, so change hooks raise their
 * notices. Save builds a Meeting from the fields, hands it to the meeting service and returns to
 * the meetings list.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>Create or edit a meeting and its optional attendee list.</summary>
public partial class MeetingEditorViewModel : ObservableObject
{
    private readonly IMeetingService _meetings;
    private readonly INavigationService _nav;
    private Guid _id;
    /// <summary>
    /// Read once at construction; attendees added here are these same instances.
    /// </summary>
    private readonly List<Member> AllMembers;

    [ObservableProperty] private bool _isNew;

    public ObservableCollection<Member> Attendees { get; } = [];

    [ObservableProperty] private string _title = string.Empty;
    [ObservableProperty] private DateTime _date = DateTime.Today;
    [ObservableProperty] private MeetingType _type;
    [ObservableProperty] private string _location = string.Empty;
    [ObservableProperty] private double _durationHours = 1.5;
    [ObservableProperty] private Member? _chair;
    [ObservableProperty] private Member? _secretary;
    [ObservableProperty] private string _agenda = string.Empty;
    [ObservableProperty] private string _minutes = string.Empty;
    [ObservableProperty] private Member? _memberToAdd;

    public MeetingEditorViewModel(IMeetingService meetings, IMemberService members, INavigationService nav)
    {
        _meetings = meetings;
        _nav = nav;

        Types = new ObservableCollection<MeetingType>(Enum.GetValues<MeetingType>());
        // The leading null entry gives the officer pickers a "none" choice.
        Officers = [null];
        AllMembers = [.. members.GetMembers()];
        foreach (var m in AllMembers)
        {
            Officers.Add(m);
        }

        // Officers and AllMembers must be filled before Load runs, because Load resolves chair,
        // secretary and attendees against them.
        var meeting = nav.PendingMeetingId is { } id ? meetings.GetMeeting(id) : null;
        Load(meeting ?? meetings.CreateNew(), meeting is null);
    }

    public ObservableCollection<MeetingType> Types { get; }

    public ObservableCollection<Member?> Officers { get; }

    /// <summary>
    /// A new meeting shows fixed text; otherwise a non-blank title wins, and the type name is the
    /// fallback.
    /// </summary>
    public string Header => IsNew
        ? "New Meeting"
        : !string.IsNullOrWhiteSpace(Title) ? Title : $"{Type} Meeting";

    public int AttendeeCount => Attendees.Count;

    /// <summary>
    /// Example: 3 attendees at 1.5 hours gives "3 present · 4.5 person-hrs credited"; the 0.#
    /// format shows at most one decimal.
    /// </summary>
    public string CreditSummary =>
        $"{Attendees.Count} present · {DurationHours * Attendees.Count:0.#} person-hrs credited";

    private void Load(Meeting m, bool isNew)
    {
        IsNew = isNew;
        _id = m.Id;
        Title = m.Title;
        Date = m.Date;
        Type = m.Type;
        Location = m.Location;
        DurationHours = m.DurationHours;
        Agenda = m.Agenda;
        Minutes = m.Minutes;
        Chair = m.ChairMemberId is { } chairId
            ? Officers.FirstOrDefault(o => o is not null && o.Id == chairId)
            : null;
        Secretary = m.SecretaryMemberId is { } secretaryId
            ? Officers.FirstOrDefault(o => o is not null && o.Id == secretaryId)
            : null;

        Attendees.Clear();
        foreach (var a in m.Attendees)
        {
            var member = AllMembers.FirstOrDefault(x => x.Id == a.MemberId);
            if (member is not null)
            {
                Attendees.Add(member);
            }
        }
        RaiseAttendeeChanged();
    }

    private void RaiseAttendeeChanged()
    {
        OnPropertyChanged(nameof(AttendeeCount));
        OnPropertyChanged(nameof(CreditSummary));
    }

    /// <summary>
    /// Header is computed from Title and Type, so it needs an explicit change notice here.
    /// </summary>
    partial void OnTitleChanged(string value) => OnPropertyChanged(nameof(Header));

    partial void OnTypeChanged(MeetingType value) => OnPropertyChanged(nameof(Header));

    partial void OnDurationHoursChanged(double value) => OnPropertyChanged(nameof(CreditSummary));

    [RelayCommand]
    private void AddAttendee()
    {
        var m = MemberToAdd;
        // A member already present by Id is not added again; MemberToAdd is cleared in every case
        // so the picker resets.
        if (m is not null && Attendees.All(a => a.Id != m.Id))
        {
            Attendees.Add(m);
            RaiseAttendeeChanged();
        }
        MemberToAdd = null;
    }

    [RelayCommand]
    private void AddAllMembers()
    {
        // Keeps the existing order, appends each missing member and raises one notice after the
        // loop.
        foreach (var m in AllMembers.Where(m => Attendees.All(a => a.Id != m.Id)))
        {
            Attendees.Add(m);
        }
        RaiseAttendeeChanged();
    }

    [RelayCommand]
    private void RemoveAttendee(Member? member)
    {
        // Notices are raised only when an item was actually removed.
        if (member is not null && Attendees.Remove(member))
        {
            RaiseAttendeeChanged();
        }
    }

    [RelayCommand]
    private void Save()
    {
        // Text fields are trimmed, officers become ids or null, and attendees are rebuilt holding
        // only MemberId.
        var meeting = new Meeting
        {
            Id = _id,
            Title = Title.Trim(),
            Date = Date,
            Type = Type,
            Location = Location.Trim(),
            DurationHours = DurationHours,
            ChairMemberId = Chair?.Id,
            SecretaryMemberId = Secretary?.Id,
            Agenda = Agenda.Trim(),
            Minutes = Minutes.Trim(),
            Attendees = Attendees.Select(a => new MeetingAttendee { MemberId = a.Id }).ToList(),
        };
        // Navigation happens only after Save returns; if Save throws, the editor stays open.
        _meetings.Save(meeting);
        _nav.OpenMeetings();
    }

    [RelayCommand]
    private void Cancel() => _nav.OpenMeetings();
}
