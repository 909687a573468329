/*
 * Turns an animal status into a brush looked up by composed key in the application resources at
 * each conversion; the "soft" parameter picks the pale variant, and a missing key yields
 * transparent or gray.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SARTraining.Core.Models;

namespace SARTraining.App.Converters;

/// <summary>Maps an <see cref="AnimalStatus"/> to a themed semantic brush (Active → Success, InTraining → Warning, Retired → Danger, Other → Info).</summary>
public class AnimalStatusToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The match is exact and case-sensitive, so "Soft" or a null parameter means the solid
        // brush.
        var soft = parameter as string == "soft";
        var family = value is AnimalStatus s
            ? s switch { AnimalStatus.Active => "Success", AnimalStatus.InTraining => "Warning", AnimalStatus.Retired => "Danger", _ => "Info" }
            : "Info";
        // Example: Retired with "soft" looks up "DangerSoftBrush".
        if (Application.Current.TryFindResource(family + (soft ? "SoftBrush" : "Brush")) is Brush b) return b;
        return soft ? Brushes.Transparent : Brushes.Gray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
