/*
 * Turns a drone status into a themed brush by building a resource key from a colour family and a
 * solid or soft suffix, then searching the application resources for it when each binding updates.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SARTraining.Core.Models;

namespace SARTraining.App.Converters;

/// <summary>Maps a <see cref="DroneStatus"/> to a themed semantic brush (InService → Success, InFlight → Warning, Grounded → Danger).</summary>
public class DroneStatusToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var soft = parameter as string == "soft";
        // Any status outside the three named ones, or a value that is not a drone status, becomes
        // "Info".
        var family = value is DroneStatus s
            ? s switch { DroneStatus.InService => "Success", DroneStatus.InFlight => "Warning", DroneStatus.Grounded => "Danger", _ => "Info" }
            : "Info";
        if (Application.Current.TryFindResource(family + (soft ? "SoftBrush" : "Brush")) is Brush b) return b;
        return soft ? Brushes.Transparent : Brushes.Gray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
