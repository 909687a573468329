namespace SARTraining.Core.Models;

/// <summary>
/// The subset of standard ICS incident forms this suite generates from an incident.
/// </summary>
public enum IcsFormKind
{
    /// <summary>ICS 201 — Incident Briefing.</summary>
    Ics201,

    /// <summary>ICS 202 — Incident Objectives.</summary>
    Ics202,

    /// <summary>ICS 203 — Organization Assignment List.</summary>
    Ics203,

    /// <summary>ICS 204 — Assignment List.</summary>
    Ics204,

    /// <summary>ICS 220 — Air Operations Summary.</summary>
    Ics220,

    /// <summary>ICS 205 — Incident Radio Communications Plan.</summary>
    Ics205,

    /// <summary>ICS 211 — Check-In/Check-Out.</summary>
    Ics211,

    /// <summary>ICS 214 — Activity Log.</summary>
    Ics214
}
