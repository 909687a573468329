namespace SARTraining.Core.Models;

/// <summary>One month of the trend chart — runs and responder-hours logged that month.</summary>
public record DeploymentTrendPoint(string Label, int Runs, double Hours);

/// <summary>Deployment/response analytics over a date range (date-only, local).</summary>
public class DeploymentAnalytics
{
    public string PeriodLabel { get; init; } = string.Empty;
    public DateTime FromDate { get; init; }
    public DateTime ToDate { get; init; }

    /// <summary>
    /// HasData keys only on this count, so a period with zero runs shows the empty state even if
    /// other totals are non-zero.
    /// </summary>
    public int TotalRuns { get; init; }
    public double TotalResponderHours { get; init; }
    public double TotalMiles { get; init; }
    public int RespondingMembers { get; init; }
    public double AvgRespondersPerRun { get; init; }
    public double AvgDurationHours { get; init; }

    public List<IncidentStatRow> ByType { get; init; } = new();
    public List<IncidentStatRow> TopResponders { get; init; } = new();
    public List<IncidentStatRow> ByAgency { get; init; } = new();
    public List<DeploymentTrendPoint> ByMonth { get; init; } = new();

    public int ClosedRuns { get; init; }
    public double ClosedRunsPct { get; init; }

    /// <summary>True when the period has any runs — drives the empty-state view.</summary>
    public bool HasData => TotalRuns > 0;

    /// <summary>
    /// This takes the first row, so ByType must already be sorted with the largest Count first. An
    /// empty list shows an em dash.
    /// </summary>
    public string BusiestType => ByType.Count > 0 ? ByType[0].Label : "—";
    /// <summary>
    /// The same first-row rule applies to TopResponders.
    /// </summary>
    public string TopResponder => TopResponders.Count > 0 ? TopResponders[0].Label : "—";
}
