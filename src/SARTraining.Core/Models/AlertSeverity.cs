namespace SARTraining.Core.Models;

/// <summary>Operational severity of a system-generated alert.</summary>
public enum AlertSeverity
{
    /// <summary>
    /// Critical comes first, so its underlying value is the lowest.
    /// </summary>
    Critical, Warning, Info
}
