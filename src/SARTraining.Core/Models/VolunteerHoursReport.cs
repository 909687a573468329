using System.Linq;

namespace SARTraining.Core.Models;

/// <summary>
/// One manually logged volunteer-hours row for work that does not come from
/// attendance records.
/// </summary>
public class VolunteerHourEntry
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public Guid MemberId { get; set; }

    /// <summary>Member display name is a snapshot; the member record stays the source of truth.</summary>
    public string? MemberName { get; set; }

    public DateTime Date { get; set; } = DateTime.Today;

    public string Category { get; set; } = "Meeting";

    public double Hours { get; set; }

    public string Notes { get; set; } = string.Empty;
}

/// <summary>Per-member roll-up for the period.</summary>
public class VolunteerHoursRow
{
    public Guid MemberId { get; init; }

    public string MemberName { get; init; } = string.Empty;

    public double TrainingHours { get; set; }

    public int TrainingCount { get; set; }

    public double IncidentHours { get; set; }

    public int IncidentCount { get; set; }

    public double OtherHours { get; set; }

    public double Miles { get; set; }

    /// <summary>
    /// Rounded to two decimals; e.g. 1.005 + 2 + 0 is shown as about 3.0 or 3.01, depending on the
    /// binary value of the double.
    /// </summary>
    public double TotalHours => Math.Round(TrainingHours + IncidentHours + OtherHours, 2);
}

/// <summary>
/// Period roll-up of volunteer hours and miles across members.
/// </summary>
public class VolunteerHoursReport
{
    public DateTime From { get; init; }

    public DateTime To { get; init; }

    public double TrainingHours => Math.Round(Rows.Sum(r => r.TrainingHours), 2);

    public double IncidentHours => Math.Round(Rows.Sum(r => r.IncidentHours), 2);

    public double OtherHours => Math.Round(Rows.Sum(r => r.OtherHours), 2);

    /// <summary>
    /// Sums each row's already-rounded total and then rounds again, so it can differ slightly from
    /// TrainingHours + IncidentHours + OtherHours.
    /// </summary>
    public double TotalHours => Math.Round(Rows.Sum(r => r.TotalHours), 2);
    public double TotalMiles => Math.Round(Rows.Sum(r => r.Miles), 2);

    /// <summary>Distinct members credited with hours this period.</summary>
    public int MembersCredited => Rows.Count(r => r.TotalHours > 0);

    public List<VolunteerHoursRow> Rows { get; init; } = new();

    /// <summary>
    /// Uses the current culture for month names, e.g. "Jan 5, 2025 – Mar 31, 2025".
    /// </summary>
    public string PeriodLabel => $"{From:MMM d, yyyy} – {To:MMM d, yyyy}";
}
