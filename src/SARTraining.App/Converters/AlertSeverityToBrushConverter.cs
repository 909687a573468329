/*
 * Turns an alert severity into a brush found by name in the application resources, choosing a
 * solid or soft variant from the converter parameter and falling back to a fixed brush when no
 * resource matches.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SARTraining.Core.Models;

namespace SARTraining.App.Converters;

/// <summary>Maps an <see cref="AlertSeverity"/> to a themed semantic brush (Critical → Danger, Warning → Warning, Info → Info).</summary>
public class AlertSeverityToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var soft = parameter as string == "soft";
        // A null or non-severity value falls to "Info".
        var family = value is AlertSeverity s
            ? s switch { AlertSeverity.Critical => "Danger", AlertSeverity.Warning => "Warning", _ => "Info" }
            : "Info";
        if (Application.Current.TryFindResource(family + (soft ? "SoftBrush" : "Brush")) is Brush b) return b;
        return soft ? Brushes.Transparent : Brushes.Gray;
    }

    /// <summary>
    /// One-way only; writing a value back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
