namespace SARTraining.Core.Models;

/// <summary>
/// One entry on the unified calendar, pointing back at the record it came from
/// (<see cref="RecordType"/> and <see cref="RecordId"/>).
/// </summary>
public class CalendarEvent
{
    public DateTime Date { get; set; }

    /// <summary>The event's kind, e.g. "Training", "Duty", "Availability".</summary>
    public string Type { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;

    /// <summary>Lower-case record kind, e.g. "training", "gear", "duty".</summary>
    public string RecordType { get; set; } = string.Empty;
    public Guid RecordId { get; set; }
}
