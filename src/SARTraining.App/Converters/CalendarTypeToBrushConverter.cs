/*
 * Colours calendar entries by their event-type text: the label selects a colour family, the family
 * plus a solid or soft suffix forms a resource key, and that key is resolved against the current
 * application resources.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SARTraining.App.Converters;

/// <summary>Maps a calendar event-type string to a themed brush for the agenda spine.</summary>
/// <remarks>Takes a string. ConverterParameter "soft" → the <c>…SoftBrush</c>.</remarks>
public class CalendarTypeToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var soft = parameter as string == "soft";
        // Labels must match exactly, including case and the space in "Animal Health"; null or
        // unknown text gives "Info".
        var family = (value as string) switch
        {
            "Maintenance"    => "Warning",
            "Incident"       => "Danger",
            "Animal Health"  => "Success",
            "Duty"           => "BrandPrimary",
            "Availability"   => "Purple",
            _                => "Info"
        };
        if (Application.Current.TryFindResource(family + (soft ? "SoftBrush" : "Brush")) is Brush b) return b;
        return soft ? Brushes.Transparent : Brushes.Gray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
