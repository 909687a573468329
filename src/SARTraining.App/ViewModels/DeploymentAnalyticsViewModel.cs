/*
 * Backs the deployment analytics screen: the chosen period preset becomes a date range,
 * IDeploymentAnalyticsService builds figures for that range, and the results are copied into
 * bindable text properties and four bar-chart collections. The constructor and every change of
 * SelectedPeriod run the same Reload pass. Fill normalises each collection's bars against its
 * largest value.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// The Deployment Analytics screen. Pure reporting: everything is derived
/// from the deployment records by <see cref="IDeploymentAnalyticsService"/>.
/// </summary>
public partial class DeploymentAnalyticsViewModel : ObservableObject
{
    private readonly IDeploymentAnalyticsService _analytics;
    private readonly IIncidentService _incidents;

    public DeploymentAnalyticsViewModel(
        IDeploymentAnalyticsService analytics, IIncidentService incidents)
    {
        _analytics = analytics;
        _incidents = incidents;
        Periods = new ObservableCollection<string>
        {
            "This year", "Last 12 months", "This quarter", "All time"
        };
        // Assigning the field rather than the property skips OnSelectedPeriodChanged, so the data
        // loads only once, through the explicit Reload call below.
        _selectedPeriod = Periods[0];
        Reload();
    }

    public ObservableCollection<string> Periods { get; }

    [ObservableProperty] private string _selectedPeriod;
    [ObservableProperty] private string _periodLabel = string.Empty;
    [ObservableProperty] private int _totalRuns;
    [ObservableProperty] private string _totalHours = "0";
    [ObservableProperty] private string _totalMiles = "0";
    [ObservableProperty] private int _respondingMembers;
    [ObservableProperty] private string _avgResponders = "0";
    [ObservableProperty] private string _avgDuration = "0";
    [ObservableProperty] private string _closedPct = "0%";
    [ObservableProperty] private string _busiestType = "—";
    [ObservableProperty] private string _topResponder = "—";
    [ObservableProperty] private bool _hasData;

    public ObservableCollection<StatBarRow> ByType { get; } = new();
    public ObservableCollection<StatBarRow> ByMonth { get; } = new();
    public ObservableCollection<StatBarRow> TopResponders { get; } = new();
    public ObservableCollection<StatBarRow> ByAgency { get; } = new();

    /// <summary>
    /// Turns a preset into an inclusive range ending today; any string that matches no other case,
    /// including "This year", starts on January 1 of the current year.
    /// </summary>
    private (DateTime From, DateTime To) Range(string preset)
    {
        var today = DateTime.Today;
        return preset switch
        {
            "Last 12 months" => (today.AddYears(-1).AddDays(1), today),
            "This quarter" => (new DateTime(today.Year, ((today.Month - 1) / 3) * 3 + 1, 1), today),
            "All time" => (AllTimeStart(), today),
            _ => (new DateTime(today.Year, 1, 1), today)
        };
    }

    /// <summary>
    /// Starts "All time" at the date of the earliest incident, or one year back when there are no
    /// incidents.
    /// </summary>
    private DateTime AllTimeStart()
    {
        var all = _incidents.GetIncidents();
        return all.Count > 0 ? all.Min(i => i.StartTime).Date
            : DateTime.Today.AddYears(-1);
    }

    /// <summary>
    /// Totals are formatted here, so the view binds to plain strings; "0.#" shows 12.0 as "12" and
    /// 12.46 as "12.5".
    /// </summary>
    private void Reload()
    {
        var (from, to) = Range(SelectedPeriod);
        var analytics = _analytics.Build(from, to, SelectedPeriod);

        PeriodLabel = analytics.PeriodLabel;
        TotalRuns = analytics.TotalRuns;
        TotalHours = analytics.TotalResponderHours.ToString("0.#");
        TotalMiles = analytics.TotalMiles.ToString("0.#");
        RespondingMembers = analytics.RespondingMembers;
        AvgResponders = analytics.AvgRespondersPerRun.ToString("0.0");
        AvgDuration = analytics.AvgDurationHours.ToString("0.0") + " h";
        ClosedPct = analytics.ClosedRunsPct.ToString("0") + "%";
        BusiestType = analytics.BusiestType;
        TopResponder = analytics.TopResponder;
        HasData = analytics.HasData;

        // ByType and ByMonth bars scale by run count, while TopResponders and ByAgency scale by
        // hours.
        Fill(ByType, analytics.ByType.Select(t => (t.Label, t.Incidents, t.Hours, t.Miles)),
             t => (double)t.Runs);
        Fill(TopResponders, analytics.TopResponders.Select(t =>
            (t.Label, t.Incidents, t.Hours, t.Miles)), t => t.Hours);
        Fill(ByAgency, analytics.ByAgency.Select(t => (t.Label, t.Incidents, t.Hours, t.Miles)),
             t => t.Hours);
        // Month rows carry no mileage, so Miles is fixed at 0.
        Fill(ByMonth, analytics.ByMonth.Select(p => (p.Label, p.Runs, p.Hours, 0.0)),
             t => (double)t.Runs);
    }

    /// <summary>Fills a bar collection; magnitude() picks the bar's measure.</summary>
    private static void Fill(
        ObservableCollection<StatBarRow> target,
        IEnumerable<(string Label, int Runs, double Hours, double Miles)> rows,
        Func<(string Label, int Runs, double Hours, double Miles), double> magnitude)
    {
        // The rows are copied to a list once, so the maximum and the per-row bars come from the
        // same pass over the data.
        var list = rows.ToList();
        // An empty list gives a max of 0, which makes every pct 0 and avoids dividing by zero.
        var max = list.Count > 0 ? list.Max(magnitude) : 0;
        target.Clear();
        foreach (var r in list)
        {
            var m = magnitude(r);
            // With max 10 and m 4, pct is 0.4, so the bar gets 0.4 star and the rest 0.6 star; the
            // largest row has a rest of 0, which the clamp raises to 0.001.
            var pct = max > 0 ? m / max : 0;
            target.Add(new StatBarRow
            {
                Label = r.Label,
                Runs = r.Runs,
                Hours = r.Hours,
                Miles = r.Miles,
                // A grid column of width 0 disappears entirely, so keep a
                // hair of visible gutter even for the smallest bar.
                BarFill = new System.Windows.GridLength(Math.Max(pct, 0.001), System.Windows.GridUnitType.Star),
                BarRest = new System.Windows.GridLength(Math.Max(1 - pct, 0.001), System.Windows.GridUnitType.Star)
            });
        }
    }

    /// <summary>
    /// Called by the generated SelectedPeriod setter whenever the value changes, so every new
    /// preset rebuilds all figures and bars.
    /// </summary>
    partial void OnSelectedPeriodChanged(string value) => Reload();
}
