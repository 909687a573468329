/*
 * Immutable records for an ICS-203 form: a header and titled sections, each holding position and
 * name rows.
 */
namespace SARTraining.Core.Models;

public record Ics203Assignment(string Position, string Name);

public record Ics203Section(string Title, IReadOnlyList<Ics203Assignment> Rows);

public record Ics203Form(
    IcsHeader Header,
    IReadOnlyList<Ics203Section> Sections,
    bool HasData);
