using System.Text.Json.Serialization;

namespace SARTraining.Core.Models;

/// <summary>
/// One unmanned aircraft the team owns (a fixed-wing search platform, a multirotor thermal, etc.).
/// Trackable individually — status, who it's assigned to, photo — plus drone-specific fields
/// (make/model/serial/FAA registration, class, max flight time, payload/sensor capabilities) and a
/// logged-flight history (<see cref="FlightLog"/>) feeding fleet-usage figures.
/// </summary>
public class Drone
{
    public Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>Display name ("Recon-1", "Thermal Hawk") — the short label, separate from
    /// <see cref="Make"/>/<see cref="Model"/> which feed <see cref="DisplayTitle"/>.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// When Make and Model are both blank, DisplayTitle is just Name.
    /// </summary>
    public string Make { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string SerialNumber { get; set; } = string.Empty;
    public string FaaRegistration { get; set; } = string.Empty;

    public DroneType Type { get; set; } = DroneType.Multirotor;
    public DroneStatus Status { get; set; } = DroneStatus.InService;

    /// <summary>Manufacturer's stated max flight time in minutes — null when unknown/not entered.</summary>
    public int? MaxFlightMinutes { get; set; }

    /// <summary>Payload/sensor capability flags.</summary>
    public bool HasThermal { get; set; }
    public bool HasZoom { get; set; }
    public bool HasSpotlight { get; set; }
    public bool HasSpeaker { get; set; }

    /// <summary>The member (one of the unit's pilots) this aircraft is assigned to; <see cref="PilotName"/>
    /// caches that member's display name.</summary>
    public Guid? AssignedPilotMemberId { get; set; }
    /// <summary>
    /// Ignored by JSON like the FlightLog caches, so it reads back null after deserialization.
    /// </summary>
    [JsonIgnore] public string? PilotName { get; set; }

    public string Notes { get; set; } = string.Empty;
    /// <summary>
    /// Nested in the drone's own JSON. Each log's PilotName and IncidentName are dropped on
    /// serialization.
    /// </summary>
    public List<FlightLog> FlightLogs { get; set; } = new();

    /// <summary>
    /// Unlike GearItem's photo, this one is left out of JSON, so a serialized drone carries no
    /// image.
    /// </summary>
    [JsonIgnore] public byte[]? PhotoThumbnail { get; set; }

    /// <summary>Archive-instead-of-delete — an aircraft gets retired, never erased (its flight history is
    /// worth keeping).</summary>
    public bool IsArchived { get; set; }

    /// <summary>"Name · Make Model" — the single-line display title the fleet table/cards show.</summary>
    public string DisplayTitle => string.IsNullOrWhiteSpace(Make) && string.IsNullOrWhiteSpace(Model)
        ? Name
        : $"{Name} · {Make} {Model}".Trim();

    /// <summary>Fleet-usage figures, derived off <see cref="FlightLogs"/> at read time — never a separately
    /// stored running total that could drift out of sync with the real log list.</summary>
    public int TotalFlights => FlightLogs.Count;
    /// <summary>
    /// Sums the per-log hours, so 45 and 90 minutes give 2.25 hours, and no logs give 0.
    /// </summary>
    public double TotalFlightHours => FlightLogs.Sum(f => f.FlightHours);
    /// <summary>
    /// Max throws on an empty sequence, hence the Count check that returns null instead.
    /// </summary>
    public DateTime? LastFlownOn => FlightLogs.Count > 0 ? FlightLogs.Max(f => f.Date) : null;

    /// <summary>True for the two "needs attention" states only — Maintenance and Grounded.</summary>
    public bool NeedsAttention => Status is DroneStatus.Maintenance or DroneStatus.Grounded;

    /// <summary>A compact capability summary for the card/table view — "Thermal · Zoom", etc., or "RGB" when
    /// nothing's flagged.</summary>
    [JsonIgnore] public string SensorSummary
    {
        get
        {
            var caps = new List<string>();
            if (HasThermal) caps.Add("Thermal");
            if (HasZoom) caps.Add("Zoom");
            if (HasSpotlight) caps.Add("Spotlight");
            if (HasSpeaker) caps.Add("Speaker");

            // Without the fallback, a drone with no flags would show an empty string. The order is
            // always Thermal, Zoom, Spotlight, Speaker.
            return caps.Count > 0 ? string.Join(" · ", caps) : "RGB";
        }
    }
}
