/*
 * Immutable records that hold an Ics201 form: the shared header, free-text sections and resource
 * rows with personnel counts.
 */
namespace SARTraining.Core.Models;

public record Ics201ResourceRow(string Resource, int Personnel, string Notes);

/// <summary>
/// TotalPersonnel is stored as given and is not computed from the Personnel values in Resources.
/// </summary>
public record Ics201Form(
    IcsHeader Header,
    string MapNote,
    string SituationSummary,
    string CurrentActions,
    string CurrentObjectives,
    string IncidentCommander,
    IReadOnlyList<Ics201ResourceRow> Resources,
    int TotalPersonnel);
