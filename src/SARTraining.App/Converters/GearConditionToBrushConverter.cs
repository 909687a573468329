using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SARTraining.Core.Models;

namespace SARTraining.App.Converters;

/// <summary>Maps a <see cref="GearCondition"/> to a themed semantic brush.</summary>
/// <remarks>
/// Resolves the themed keys at convert time (so it follows dark/light theme switches). Pass the ConverterParameter
/// <c>"soft"</c> to get the pin/badge <c>…SoftBrush</c> instead of the solid <c>…Brush</c>.
/// </remarks>
public class GearConditionToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var soft = parameter as string == "soft";
        var family = value is GearCondition c
            ? c switch { GearCondition.New or GearCondition.Good => "Success", GearCondition.Fair => "Warning", GearCondition.Unserviceable => "Danger", _ => "Danger" }
            : "Danger";
        // Keys are looked up on every call rather than cached, so a theme swap that replaces the
        // dictionaries changes the result on the next rebind.
        if (Application.Current.TryFindResource(family + (soft ? "SoftBrush" : "Brush")) is Brush b) return b;
        // A missing soft key yields an invisible pill background, while a missing solid key still
        // shows gray.
        return soft ? Brushes.Transparent : Brushes.Gray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
