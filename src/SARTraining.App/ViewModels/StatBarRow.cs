/*
 * Holds one row of a runs, hours and miles bar; BarFill and BarRest are star-sized grid widths
 * whose ratio sets how much of the bar is filled.
 */
using System.Windows;

namespace SARTraining.App.ViewModels;

public class StatBarRow
{
    public int Runs { get; init; }
    public double Hours { get; init; }
    public double Miles { get; init; }
    public string HoursText => Hours.ToString("0.#");
    public string MilesText => Miles.ToString("0.#");
    public string Label { get; init; } = string.Empty;
    public GridLength BarFill { get; init; } = new(0, GridUnitType.Star);
    public GridLength BarRest { get; init; } = new(1, GridUnitType.Star);
}
