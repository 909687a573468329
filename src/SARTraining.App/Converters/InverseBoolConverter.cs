/*
 * Flips booleans in both binding directions, so a two-way binding round-trips; any other value,
 * null included, is returned as given.
 */
using System.Globalization;
using System.Windows.Data;

namespace SARTraining.App.Converters;

/// <summary>Inverts a boolean, passing non-boolean values through unchanged</summary>
public class InverseBoolConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is bool b)
            return !b;
        // The null-forgiving operator only silences the warning; a null value still passes
        // through.
        return value!;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is bool b)
            return !b;
        return value;
    }
}
