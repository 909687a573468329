namespace SARTraining.Core.Models;

/// <summary>
/// A duty role (e.g. duty officer) covering a run of days, optionally assigned to a member.
/// </summary>
public class DutyShift
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Role { get; set; } = string.Empty;
    public DateTime StartDate { get; set; } = DateTime.Today;
    public DateTime EndDate { get; set; } = DateTime.Today;

    /// <summary>Null for an unassigned shift.</summary>
    public Guid? MemberId { get; set; }

    /// <summary>Assigned member's name, resolved on read (runtime only).</summary>
    public string? MemberName { get; set; }
    public string Notes { get; set; } = string.Empty;

    public bool IsAssigned => MemberId is not null;

    /// <summary>True when the date's day falls within the shift (both ends inclusive).</summary>
    public bool Covers(DateTime date) => date.Date >= StartDate.Date && date.Date <= EndDate.Date;
}
