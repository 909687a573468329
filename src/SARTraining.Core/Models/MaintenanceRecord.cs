namespace SARTraining.Core.Models;

/// <summary>One logged service/inspection of a piece of gear.</summary>
public class MaintenanceRecord
{
    public Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>
    /// Defaults to local midnight of the day the record is constructed, not the time the service
    /// was done.
    /// </summary>
    public DateTime Date { get; set; } = DateTime.Today;

    public string Type { get; set; } = "Inspection";

    public string PerformedBy { get; set; } = string.Empty;

    public decimal? Cost { get; set; }

    /// <summary>Inspection outcome — null when not applicable.</summary>
    public bool? Passed { get; set; }

    public string Notes { get; set; } = string.Empty;
}
