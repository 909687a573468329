/*
 * Holds one editable flight entry for the duty log grid. Each setter goes through SetProperty, so
 * an edit updates the field and raises PropertyChanged only when the value actually differs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;

namespace SARTraining.App.ViewModels;

/// <summary>
/// One pilot/flight line in the duty log grid.
/// </summary>
public class FlightRow : ObservableObject
{
    /// <summary>
    /// A new row defaults to today's date.
    /// </summary>
    private DateTime _date = DateTime.Today;
    /// <summary>
    /// Pilot and Incident stay null until the grid assigns them.
    /// </summary>
    private Member _pilot;
    private Incident _incident;
    private double _durationMinutes;
    private string _location = string.Empty;
    /// <summary>
    /// Nullable, so a flight with no recorded altitude stays distinct from one at 0 ft.
    /// </summary>
    private int? _maxAltitudeFt;
    private FlightPurpose _purpose;
    private string _outcome = string.Empty;

    /// <summary>Stable identity for the row, independent of the grid cell.</summary>
    public Guid Id { get; init; } = Guid.NewGuid();

    public DateTime Date
    {
        get => _date;
        set => SetProperty(ref _date, value);
    }

    public Member Pilot
    {
        get => _pilot;
        set => SetProperty(ref _pilot, value);
    }

    public Incident Incident
    {
        get => _incident;
        set => SetProperty(ref _incident, value);
    }

    public double DurationMinutes
    {
        get => _durationMinutes;
        set => SetProperty(ref _durationMinutes, value);
    }

    public string Location
    {
        get => _location;
        set => SetProperty(ref _location, value);
    }

    public int? MaxAltitudeFt
    {
        get => _maxAltitudeFt;
        set => SetProperty(ref _maxAltitudeFt, value);
    }

    public FlightPurpose Purpose
    {
        get => _purpose;
        set => SetProperty(ref _purpose, value);
    }

    public string Outcome
    {
        get => _outcome;
        set => SetProperty(ref _outcome, value);
    }
}
