using CommunityToolkit.Mvvm.ComponentModel;

namespace SARTraining.Core.Models;

/// <summary>
/// The backing entity for an ICS 204 Division Assignment List card.
///
/// Supervisor is nullable — not every division has one assigned at plan
/// time, and a blank cell signals that gap without requiring a sentinel
/// value or magic string.
/// </summary>
public record Ics204Assignment(
    string Name,
    string? Supervisor,
    string? Area,
    string Status,
    string? WorkAssignment,
    IReadOnlyList<Ics204Resource> Resources
);

/// <summary>
/// A single named resource and its role bullet within a division.
/// </summary>
public record Ics204Resource(string Name, string Role);
