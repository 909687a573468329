using System.Text.Json.Serialization;

namespace SARTraining.Core.Models;

/// <summary>
/// One flight of a <see cref="Drone"/>: date, how long, what for, max altitude, who flew, what came of it.
/// Owned by a <see cref="Drone"/>, not a standalone document.
/// </summary>
public class FlightLog
{
    public Guid Id { get; init; } = Guid.NewGuid();

    public DateTime Date { get; set; } = DateTime.Today;

    /// <summary>Stored in minutes — flights are short; <see cref="FlightHours"/> converts for display/analytics.</summary>
    public double DurationMinutes { get; set; }

    /// <summary>
    /// Derived and not serialized; 90 minutes reads as 1.5 hours.
    /// </summary>
    [JsonIgnore] public double FlightHours => DurationMinutes / 60.0;

    public string Location { get; set; } = string.Empty;

    public int? MaxAltitudeFt { get; set; }

    /// <summary>The member who flew, if any.  <see cref="PilotName"/> is the display-only cache of that
    /// member's name.</summary>
    public Guid? PilotMemberId { get; set; }
    /// <summary>
    /// JsonIgnore keeps the cached name out of stored JSON, so it reads back null after
    /// deserialization. PilotMemberId is the stored reference.
    /// </summary>
    [JsonIgnore] public string? PilotName { get; set; }

    /// <summary>Null when the flight wasn't tied to an incident.  <see cref="IncidentName"/> is the
    /// display-only cache of that incident's title, same way <see cref="PilotName"/> caches a member's.</summary>
    public Guid? IncidentId { get; set; }
    /// <summary>
    /// Like PilotName, this is not serialized and is null after loading.
    /// </summary>
    [JsonIgnore] public string? IncidentName { get; set; }

    public FlightPurpose Purpose { get; set; } = FlightPurpose.Search;

    public string Outcome { get; set; } = string.Empty;

    public string Notes { get; set; } = string.Empty;
}
