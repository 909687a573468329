/*
 * Builds a deployment summary for a date range by joining the incident service's prebuilt report
 * with its own pass over the raw incident list. Both date bounds are cut to midnight before use,
 * so every incident whose start falls on or between those calendar days is counted. Totals, type,
 * agency and member breakdowns come straight from the report. Averages, closed-run counts and the
 * trend series come from the locally filtered, non-cancelled incidents. The trend switches from
 * month to year buckets once the inclusive range passes 18 calendar months.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <inheritdoc />
public class DeploymentAnalyticsService : IDeploymentAnalyticsService
{
    /// <summary>
    /// Source of both the aggregated report and the raw incident list used for averages and trends.
    /// </summary>
    private readonly IIncidentService _incidents;

    public DeploymentAnalyticsService(IIncidentService incidents)
    {
        _incidents = incidents;
    }

    /// <inheritdoc />
    public DeploymentAnalytics Build(DateTime fromDate, DateTime toDate, string? periodLabel = null)
    {
        var from = fromDate.Date;
        var to = toDate.Date;

        // The report is built over the same normalized bounds so its totals line up with the
        // locally filtered runs.
        var report = _incidents.BuildReport(from, to);
        // Cancelled incidents are left out here, so averages, closed percentages and the trend
        // count only runs that actually went ahead.
        var runs = _incidents.GetIncidents()
                             .Where(i => i.StartTime.Date >= from && i.StartTime.Date <= to
                                         && i.Status != IncidentStatus.Cancelled)
                             .ToList();

        var totalResponderSlots = runs.Sum(i => i.Responders.Count);
        // Only runs with a close time strictly after the start count as closed, which keeps zero
        // or negative durations out of the average.
        var withDuration = runs.Where(i => i.CloseTime is { } c && c > i.StartTime).ToList();
        // Guards the empty case, because Average throws on an empty sequence; with no closed runs
        // the average is reported as 0.
        var avgDur = withDuration.Count > 0 ? withDuration.Average(i => (i.CloseTime!.Value - i.StartTime).TotalHours) : 0;

        // Ratios fall back to 0 when there are no runs, so an empty range divides by nothing; e.g.
        // 3 runs with 2 closed give ClosedRunsPct = 100 × 2 / 3 ≈ 66.7.
        return new DeploymentAnalytics
        {
            FromDate = from,
            ToDate = to,
            PeriodLabel = periodLabel ?? $"{from:MMM d, yyyy} – {to:MMM d, yyyy}",

            TotalRuns = report.TotalIncidents,
            TotalResponderHours = report.TotalResponderHours,
            TotalMiles = report.TotalMiles,
            RespondingMembers = report.RespondingMembers,
            AvgRespondersPerRun = runs.Count > 0 ? (double)totalResponderSlots / runs.Count : 0,
            AvgDurationHours = avgDur,
            ClosedRuns = withDuration.Count,
            ClosedRunsPct = runs.Count > 0 ? 100d * withDuration.Count / runs.Count : 0,

            ByType = report.ByType,
            TopResponders = report.ByMember.Take(8).ToList(),
            ByAgency = report.ByAgency,
            ByMonth = Trend(runs, from, to)
        };
    }

    /// <summary>Month buckets, or year buckets when the range spans more than 18 months.</summary>
    private static List<DeploymentTrendPoint> Trend(List<Incident> runs, DateTime from, DateTime to)
    {
        // Inclusive month count; e.g. Jan 2023 to Jun 2024 gives 1×12 + 6 − 1 + 1 = 18 (monthly),
        // while Jan 2023 to Jul 2024 gives 19 (yearly).
        var monthSpan = (to.Year - from.Year) * 12 + to.Month - from.Month + 1;
        var points = new List<DeploymentTrendPoint>();

        if (monthSpan > 18)
        {
            // Every calendar year touched by the range gets a point, but since runs were already
            // cut to the range, the first and last years only hold in-range runs.
            for (var y = from.Year; y <= to.Year; y++)
            {
                var slice = runs.Where(i => i.StartTime.Year == y).ToList();
                points.Add(new DeploymentTrendPoint(y.ToString(), slice.Count,
                    slice.Sum(i => i.TotalResponderHours)));
            }
            return points;
        }

        // Both ends are snapped to the first of their month so the cursor comparison includes the
        // final partial month and emits empty months as zero points.
        var cursor = new DateTime(from.Year, from.Month, 1);
        var end = new DateTime(to.Year, to.Month, 1);
        while (cursor <= end)
        {
            var slice = runs.Where(i => i.StartTime.Year == cursor.Year && i.StartTime.Month == cursor.Month).ToList();
            points.Add(new DeploymentTrendPoint(cursor.ToString("MMM yy"), slice.Count,
                slice.Sum(i => i.TotalResponderHours)));
            cursor = cursor.AddMonths(1);
        }
        return points;
    }
}
