using System.Linq;

namespace SARTraining.Core.Models;

/// <summary>
/// A training class, call-out or test, with its member and animal attendance.
/// </summary>
public class TrainingSession
{
    public Guid Id { get; init; } = Guid.NewGuid();

    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to today with no time part; IsUpcoming compares whole dates, so a session dated
    /// today is not upcoming.
    /// </summary>
    public DateTime Date { get; set; } = DateTime.Today;

    /// <summary>Free-text category (e.g. "SAR Callout").</summary>
    public string Category { get; set; } = string.Empty;

    /// <summary>Training code for the session; empty when none was assigned.</summary>
    public string TrainingCode { get; set; } = string.Empty;

    public string Location { get; set; } = string.Empty;

    /// <summary>The agency or team hosting the session. Free text.</summary>
    public string HostingAgency { get; set; } = string.Empty;

    /// <summary>Default credited hours for the session block (e.g. 2.0).</summary>
    public double DefaultHours { get; set; } = 2.0;

    public string Notes { get; set; } = string.Empty;

    public bool IsArchived { get; set; }

    public List<TrainingAttendance> Attendees { get; set; } = new();

    /// <summary>SAR animals that attended (canine or equine).</summary>
    public List<AnimalAttendance> AnimalAttendees { get; set; } = new();

    public int AttendeeCount => Attendees.Count;

    /// <summary>
    /// Sums each attendee's own Hours, not DefaultHours, so per-member overrides count; with no
    /// attendees this is 0.
    /// </summary>
    public double TotalAttendeeHours => Attendees.Sum(a => a.Hours);

    public int AnimalCount => AnimalAttendees.Count;

    /// <summary>
    /// With no animal attendees this is 0; animal hours are kept apart from member hours.
    /// </summary>
    public double TotalAnimalHours => AnimalAttendees.Sum(a => a.Hours);

    /// <summary>True when the session is scheduled for a future date.</summary>
    public bool IsUpcoming => Date.Date > DateTime.Today;
}

/// <summary>One summary line of training hours, grouped by a label.</summary>
public class TrainingHoursRow
{
    /// <summary>What the hours are attributed to — a training code, a category,
    /// a member name, a hosting agency or an animal.</summary>
    public string Label { get; init; } = string.Empty;

    /// <summary>
    /// Number of sessions that contributed to this label's hours.
    /// </summary>
    public int Sessions { get; set; }

    public double Hours { get; set; }
}

/// <summary>Period roll-up of training hours.</summary>
public class TrainingReport
{
    public DateTime FromDate { get; init; }

    public DateTime ToDate { get; init; }

    /// <summary>Session count for the period.</summary>
    public int TotalSessions { get; init; }

    /// <summary>Hours credited to all member attendees in the period.</summary>
    public double TotalAttendeeHours { get; init; }

    /// <summary>Animal-training hours for the period.</summary>
    public double TotalAnimalHours { get; init; }

    /// <summary>Distinct members credited for at least one session in the period.</summary>
    public int ParticipatingMembers { get; init; }

    /// <summary>
    /// Hours by session category.
    /// </summary>
    public List<TrainingHoursRow> ByCategory { get; init; } = new();

    /// <summary>Hours by training code.</summary>
    public List<TrainingHoursRow> ByCode { get; init; } = new();

    /// <summary>
    /// Hours by member name.
    /// </summary>
    public List<TrainingHoursRow> ByMember { get; init; } = new();

    /// <summary>Hours by the agency that hosted the session.</summary>
    public List<TrainingHoursRow> ByHostingAgency { get; init; } = new();

    /// <summary>
    /// Hours by animal.
    /// </summary>
    public List<TrainingHoursRow> ByAnimal { get; init; } = new();
}
