using System.Text.Json.Serialization;

namespace SARTraining.Core.Models;

/// <summary>An individual radio in an organization's field communications fleet.</summary>
public class Radio
{
    public Guid Id { get; set; } = Guid.NewGuid();

    /// <summary>Free-text label users recognise the radio by (e.g. "Radio 7").</summary>
    public string Label { get; set; } = string.Empty;

    public string Make { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;

    public string SerialNumber { get; set; } = string.Empty;

    /// <summary>Radio ID / alias programmed on the unit for digital systems (DMR / D-STAR).</summary>
    public string RadioId { get; set; } = string.Empty;

    /// <summary>
    /// Unset enums take their zero member, so a new radio starts with the first Kind, Band, Mode
    /// and Status.
    /// </summary>
    public RadioKind Kind { get; set; }
    public RadioBand Band { get; set; }
    public RadioMode Mode { get; set; }

    /// <summary>Member the radio is currently assigned to, if any.</summary>
    public Guid? AssignedToMemberId { get; set; }

    /// <summary>Denormalised assignee name for display/export (runtime only, not persisted).</summary>
    [JsonIgnore]
    public string? AssignedToName { get; set; }

    public string CallSign { get; set; } = string.Empty;

    /// <summary>Free-text assignment (e.g. a truck or station), in addition to / instead of a member.</summary>
    public string AssignedUnit { get; set; } = string.Empty;

    /// <summary>
    /// Null means unknown, which differs from zero spares.
    /// </summary>
    public int? SpareBatteries { get; set; }
    public string BatteryType { get; set; } = string.Empty;

    public RadioStatus Status { get; set; }

    public DateTime? LastProgrammedOn { get; set; }
    public string Notes { get; set; } = string.Empty;
    /// <summary>
    /// Archived radios keep their data; nothing here filters them out.
    /// </summary>
    public bool IsArchived { get; set; }

    /// <summary>Optional photo of the radio (runtime only, not persisted).</summary>
    [JsonIgnore]
    public byte[]? PhotoThumbnail { get; set; }

    /// <summary>Display-friendly title: the label with make + model when set, otherwise the label.</summary>
    public string DisplayTitle
    {
        get
        {
            // Trim only strips the outer ends, so Make alone with no Model leaves a trailing space
            // before Trim; "Radio 7" with "Motorola" and "XPR" yields "Radio 7 · Motorola XPR".
            if (!string.IsNullOrWhiteSpace(Make) || !string.IsNullOrWhiteSpace(Model))
                return $"{Label} · {Make} {Model}".Trim();
            // Falls back to "Radio" only when make, model and label are all blank.
            return string.IsNullOrWhiteSpace(Label) ? "Radio" : Label;
        }
    }

    /// <summary>True when the radio is not usable as-issued.</summary>
    public bool NeedsAttention => Status is RadioStatus.InRepair or RadioStatus.NeedsProgramming;
}
