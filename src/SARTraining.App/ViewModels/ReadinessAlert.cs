/*
 * Holds one member's readiness alert for display; each text property defaults to empty and is set
 * only when the alert is created.
 */
using SARTraining.Core.Models;

namespace SARTraining.App.ViewModels;

public class ReadinessAlert
{
    public string MemberName { get; init; } = string.Empty;
    public CertificationStatus Status { get; init; }
    public string Detail { get; init; } = string.Empty;
    public string When { get; init; } = string.Empty;
}
