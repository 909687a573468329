using System;
using System.Collections.Generic;
using System.Linq;

namespace SARTraining.Core.Models;

/// <summary>One member's participation in an incident.</summary>
public class IncidentResponder
{
    /// <summary>
    /// Generated per instance, so a responder added twice to an incident gets two distinct ids.
    /// </summary>
    public Guid Id { get; init; } = Guid.NewGuid();
    /// <summary>The roster member id.</summary>
    public Guid MemberId { get; set; }
    /// <summary>
    /// Not initialized, so this can be null until a name is assigned.
    /// </summary>
    public string MemberName { get; set; }
    /// <summary>
    /// Check-in and check-out are both optional; Hours stays 0 until both are set and out is later
    /// than in.
    /// </summary>
    public DateTime? CheckInTime { get; set; }
    public DateTime? CheckOutTime { get; set; }
    /// <summary>Role on the task — "SAR", "EMS", "Aircraft Crew", etc.</summary>
    public string Role { get; set; } = string.Empty;
    /// <summary>
    /// Null means no mileage was logged; incident totals count it as 0.
    /// </summary>
    public double? Miles { get; set; }

    /// <summary>Hours on scene, rounded to two decimals. 0 when time is missing or invalid.</summary>
    public double Hours => CheckInTime is { } inTime && CheckOutTime is { } outTime && outTime > inTime
        ? Math.Round((outTime - inTime).TotalHours, 2)
        : 0;
}

/// <summary>A SAR incident / callout — one search, medical response, or training mission to log.</summary>
public class Incident
{
    public Guid Id { get; init; } = Guid.NewGuid();
    /// <summary>The mission number or callout ID — e.g. "M23-0481" or "CO-2026-007".</summary>
    public string Number { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public IncidentType Type { get; set; }
    public IncidentStatus Status { get; set; }
    /// <summary>
    /// Defaults to local time at construction, not to when the callout actually began.
    /// </summary>
    public DateTime StartTime { get; set; } = DateTime.Now;
    public DateTime? CloseTime { get; set; }
    public string LocationName { get; set; } = string.Empty;
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public string RequestingAgency { get; set; } = string.Empty;
    public string SubjectInfo { get; set; } = string.Empty;
    public string Narrative { get; set; } = string.Empty;
    public string Outcome { get; set; } = string.Empty;
    public string Weather { get; set; } = string.Empty;
    /// <summary>Exclude from default lists and report totals without deleting the record.</summary>
    public bool IsArchived { get; set; }
    public List<IncidentResponder> Responders { get; set; } = new();

    /// <summary>
    /// Only Active counts as open; every other status reads as not open, whether or not CloseTime
    /// is set.
    /// </summary>
    public bool IsOpen => Status == IncidentStatus.Active;
    public int ResponderCount => Responders.Count;
    /// <summary>
    /// Sums each responder's rounded hours, e.g. 1.25 + 2.5 gives 3.75; a responder with missing
    /// times adds 0.
    /// </summary>
    public double TotalResponderHours => Responders.Sum(r => r.Hours);
    public double TotalMiles => Responders.Sum(r => r.Miles ?? 0);

    /// <summary>Mission number plus title when both are present — the label on list rows.</summary>
    public string DisplayTitle => string.IsNullOrWhiteSpace(Number) ? Title : $"{Number} · {Title}";
}

/// <summary>One labeled line in an <see cref="IncidentReport"/> breakdown; also one bar/row in a
/// per-incident-type, per-responder, or per-agency breakdown — count plus the share of the period total.</summary>
public class IncidentStatRow
{
    public string Label { get; init; } = string.Empty;
    public int Incidents { get; set; }
    public double Hours { get; set; }
    public double Miles { get; set; }
    public int Count { get; set; }
    public double Percent { get; set; }
}

/// <summary>Activity over a date range — incidents, responder hours and miles — broken out by
/// type, member, and agency.</summary>
public class IncidentReport
{
    /// <summary>
    /// The range the report covers; the report only carries the dates and never checks that
    /// FromDate comes before ToDate.
    /// </summary>
    public DateTime FromDate { get; init; }
    public DateTime ToDate { get; init; }
    public int TotalIncidents { get; init; }
    public double TotalResponderHours { get; init; }
    public double TotalMiles { get; init; }
    /// <summary>Distinct members who responded at least once in the range.</summary>
    public int RespondingMembers { get; init; }
    /// <summary>
    /// One row per type, member or agency; each row carries its own incident count, hours and
    /// miles.
    /// </summary>
    public List<IncidentStatRow> ByType { get; init; } = new();
    public List<IncidentStatRow> ByMember { get; init; } = new();
    public List<IncidentStatRow> ByAgency { get; init; } = new();
}
