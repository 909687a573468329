using System;
using System.Collections.Generic;

namespace SARTraining.Core.Models;

/// <summary>One member's attendance at a meeting.</summary>
public class MeetingAttendee
{
    public Guid MemberId { get; set; }

    // Display-only name, never persisted.
    [System.Text.Json.Serialization.JsonIgnore]
    public string MemberName { get; set; }
}

/// <summary>
/// A unit meeting with its attendee list, hour accounting, and a plain-text minutes record.
/// </summary>
public class Meeting
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public MeetingType Type { get; set; }
    public string Title { get; set; } = string.Empty;
    public DateTime Date { get; set; } = DateTime.Today;
    public string Location { get; set; } = string.Empty;
    /// <summary>Per-member hours for this meeting — credited to every attendee, not split across them.</summary>
    public double DurationHours { get; set; } = 1.5;
    public string Agenda { get; set; } = string.Empty;
    public string Minutes { get; set; } = string.Empty;

    /// <summary>Leadership seats: the Chair calls it to order, the Secretary keeps the minutes.</summary>
    public Guid? ChairMemberId { get; set; }
    /// <summary>
    /// Optional; the chair and secretary seats do not have to appear in Attendees.
    /// </summary>
    public Guid? SecretaryMemberId { get; set; }

    public List<MeetingAttendee> Attendees { get; set; } = new();

    /// <summary>Names of the seated leaders — display-only, never persisted.</summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public string? ChairName { get; set; }
    [System.Text.Json.Serialization.JsonIgnore]
    public string? SecretaryName { get; set; }

    /// <summary>
    /// Counts entries, not distinct members.
    /// </summary>
    public int AttendeeCount => Attendees.Count;
    public bool HasMinutes => !string.IsNullOrWhiteSpace(Minutes);

    /// <summary>Falls back to the type name when the title is blank.</summary>
    public string DisplayTitle => string.IsNullOrWhiteSpace(Title)
        ? $"{Type} Meeting"
        : Title;

    /// <summary>Hours credited across everyone who attended.</summary>
    public double CreditedPersonHours => DurationHours * Attendees.Count;
}
