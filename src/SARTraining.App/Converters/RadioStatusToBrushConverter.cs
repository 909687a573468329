/*
 * Turns a radio status into a brush named by colour family plus "Brush" or "SoftBrush", resolved
 * from the application resources at conversion time, with transparent or gray returned when no
 * resource matches.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SARTraining.Core.Models;

namespace SARTraining.App.Converters;

/// <summary>Maps a <see cref="RadioStatus"/> to a themed semantic brush (InService → Success, InUse → Warning, InRepair → Danger, Charging → Info).</summary>
public class RadioStatusToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var soft = parameter as string == "soft";
        // Charging is listed explicitly, but it, every unlisted status and any non-radio value all
        // land on "Info".
        var family = value is RadioStatus s
            ? s switch { RadioStatus.InService => "Success", RadioStatus.InUse => "Warning", RadioStatus.InRepair => "Danger", RadioStatus.Charging => "Info", _ => "Info" }
            : "Info";
        if (Application.Current.TryFindResource(family + (soft ? "SoftBrush" : "Brush")) is Brush b) return b;
        return soft ? Brushes.Transparent : Brushes.Gray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
