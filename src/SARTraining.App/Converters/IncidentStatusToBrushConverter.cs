using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SARTraining.Core.Models;

namespace SARTraining.App.Converters;

/// <summary>Maps an <see cref="IncidentStatus"/> to a themed semantic brush.</summary>
/// <remarks>Active → Danger (red), Closed → Success (green), other → Info (blue). ConverterParameter "soft" selects the pill's <c>…SoftBrush</c> instead of the solid one.</remarks>
public class IncidentStatusToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var soft = parameter as string == "soft";
        var family = value is IncidentStatus s
            ? s switch { IncidentStatus.Active => "Danger", IncidentStatus.Closed => "Success", _ => "Info" }
            : "Info";
        // The resource key is the family plus "Brush" or "SoftBrush", e.g. "Danger" with "soft"
        // looks up "DangerSoftBrush".
        if (Application.Current.TryFindResource(family + (soft ? "SoftBrush" : "Brush")) is Brush b) return b;
        return soft ? Brushes.Transparent : Brushes.Gray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
