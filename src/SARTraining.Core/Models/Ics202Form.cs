using CommunityToolkit.Mvvm.ComponentModel;

namespace SARTraining.Core.Models;

/// <summary>
/// The backing model for the ICS 202 Incident Objectives preview.
///
/// A pure record — no persistence layout, no format codes, no logic.
/// The view consumes it directly as a property bag.
/// </summary>
public record Ics202Form(
    IcsHeader Header,
    string OperationalPeriodLabel,
    IReadOnlyList<string> Objectives,
    string SafetyMessage,
    string CommsSummary,
    bool HasPlan
);
