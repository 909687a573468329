using System.Text.Json.Serialization;

namespace SARTraining.Core.Models;

/// <summary>
/// The incident action plan data for one incident: its Operational Periods and
/// their assignments and objectives.
/// </summary>
public class IncidentPlan
{
    public Guid IncidentId { get; set; }

    public List<OperationalPeriod> Periods { get; set; } = new();

    /// <summary>
    /// Not persisted; these stay empty after deserialization until the caller fills them in.
    /// </summary>
    [JsonIgnore] public string IncidentName { get; set; } = string.Empty;
    [JsonIgnore] public string IncidentNumber { get; set; } = string.Empty;
    /// <summary>
    /// Computed from Periods, so an empty list means no plan even when IncidentId is set.
    /// </summary>
    [JsonIgnore] public bool HasPlan => Periods.Count > 0;
    [JsonIgnore] public int PeriodCount => Periods.Count;
    /// <summary>
    /// Sums across every period, so an assignment repeated in two periods counts twice.
    /// </summary>
    [JsonIgnore] public int TotalAssignments => Periods.Sum(p => p.Assignments.Count);
    [JsonIgnore] public int TotalObjectives => Periods.Sum(p => p.Objectives.Count);

    /// <summary>The period in effect now, else the most recent one, else null.</summary>
    [JsonIgnore]
    public OperationalPeriod? CurrentPeriod =>
        Periods.FirstOrDefault(p => p.IsActiveNow) ??
        Periods.OrderByDescending(p => p.Number).FirstOrDefault();
}
