namespace SARTraining.Core.Models;

/// <summary>
/// One readiness alert: something that has expired or falls due soon (a certification, a service
/// date, a health record).
/// </summary>
public class Alert
{
    public string Category { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
    public AlertSeverity Severity { get; set; }

    /// <summary>Human-readable due text, e.g. "in 5 days" or "3 days ago".</summary>
    public string When { get; set; } = string.Empty;

    /// <summary>Days until due (negative once past) — the sort key.</summary>
    public int SortDays { get; set; }
}
