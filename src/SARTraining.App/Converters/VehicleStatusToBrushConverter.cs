/*
 * Turns a vehicle status into a themed brush: two statuses get their own colour family, everything
 * else shares "Info", and the family name plus a solid or soft suffix is resolved from the
 * application resources.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SARTraining.Core.Models;

namespace SARTraining.App.Converters;

/// <summary>Maps a <see cref="VehicleStatus"/> to a themed semantic brush (InService → Success, InUse → Warning).</summary>
public class VehicleStatusToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var soft = parameter as string == "soft";
        var family = value is VehicleStatus s
            ? s switch { VehicleStatus.InService => "Success", VehicleStatus.InUse => "Warning", _ => "Info" }
            : "Info";
        if (Application.Current.TryFindResource(family + (soft ? "SoftBrush" : "Brush")) is Brush b) return b;
        // Fallback when the key is missing: transparent for soft, gray for solid.
        return soft ? Brushes.Transparent : Brushes.Gray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
