/*
 * Combines a header, a unit name, its assigned resources and a read-only log of entries.
 */
namespace SARTraining.Core.Models;

public record Ics214Form(
    IcsHeader Header,
    string UnitName,
    IReadOnlyList<string> ResourcesAssigned,
    IReadOnlyList<Ics214Row> Log);
