/*
 * Defines the header that Ics201Form and Ics211Form both carry, plus the Ics211 check-in rows and
 * form, all as immutable positional records.
 */
namespace SARTraining.Core.Models;

public record IcsHeader(
    string IncidentName,
    string IncidentNumber,
    string OperationalPeriod,
    string PreparedBy,
    DateTime PreparedAt,
    string OrgName,
    string OrgLegalName,
    string Ahj);

/// <summary>
/// Line is supplied by the caller rather than taken from list position, and CheckInTime and Miles
/// are plain strings.
/// </summary>
public record Ics211Row(int Line, string Name, string Position, string HomeAgency, string CheckInTime, string Miles);

public record Ics211Form(
    IcsHeader Header,
    string CheckInLocation,
    IReadOnlyList<Ics211Row> Rows);
