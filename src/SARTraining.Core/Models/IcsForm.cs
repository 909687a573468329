namespace SARTraining.Core.Models;

/// <summary>Shared metadata for <see cref="IcsFormKind"/> — used to title a grid, so a form's number/name is
/// defined once.</summary>
public static class IcsForm
{
    /// <summary>
    /// The discard arm covers values outside the declared members, such as (IcsFormKind)99, which
    /// yields plain "ICS".
    /// </summary>
    public static string Number(IcsFormKind kind) => kind switch
    {
        IcsFormKind.Ics201 => "ICS 201",
        IcsFormKind.Ics202 => "ICS 202",
        IcsFormKind.Ics203 => "ICS 203",
        IcsFormKind.Ics204 => "ICS 204",
        IcsFormKind.Ics205 => "ICS 205",
        IcsFormKind.Ics211 => "ICS 211",
        IcsFormKind.Ics214 => "ICS 214",
        IcsFormKind.Ics220 => "ICS 220",
        _ => "ICS"
    };

    /// <summary>
    /// Unknown kinds give an empty title, so Label reads "ICS · " and Code reads "ICS". Code only
    /// swaps the space, so "ICS 214" becomes "ICS-214".
    /// </summary>
    public static string Title(IcsFormKind kind) => kind switch
    {
        IcsFormKind.Ics201 => "Incident Briefing",
        IcsFormKind.Ics202 => "Incident Objectives",
        IcsFormKind.Ics203 => "Organization Assignment List",
        IcsFormKind.Ics204 => "Assignment List",
        IcsFormKind.Ics205 => "Radio Communications Plan",
        IcsFormKind.Ics211 => "Check-In List",
        IcsFormKind.Ics214 => "Activity Log",
        IcsFormKind.Ics220 => "Air Operations Summary",
        _ => string.Empty
    };

    /// <summary>"ICS 201 · Incident Briefing" — the full printed form name, for a grid's title.</summary>
    public static string Label(IcsFormKind kind) => Number(kind) + " · " + Title(kind);

    /// <summary>"ICS-201" — the printed/exported form number, safe as a file/document segment.</summary>
    public static string Code(IcsFormKind kind) => Number(kind).Replace(' ', '-');
}
