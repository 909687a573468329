/*
 * Immutable ICS-204 form data with no logic: a header, an assignment list and free-text safety and
 * comms fields.
 */
namespace SARTraining.Core.Models;

public record Ics204Form(
    IcsHeader Header,
    string OperationalPeriodLabel,
    IReadOnlyList<Ics204Assignment> Assignments,
    string SafetyMessage,
    string CommsSummary,
    bool HasPlan);
