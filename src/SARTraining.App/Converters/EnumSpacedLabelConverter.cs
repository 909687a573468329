using System.Globalization;
using System.Windows.Data;

namespace SARTraining.App.Converters;

/// <summary>Converts an enum (or object) value to a display-friendly string by inserting spaces before internal capitals.</summary>
/// <remarks>e.g. "NeedsAttention" → "Needs Attention", "OutOfService" → "Out Of Service".</remarks>
public class EnumSpacedLabelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null becomes an empty string, which is returned as is.
        var s = value?.ToString() ?? string.Empty;
        if (s.Length == 0) return s;
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            // A space goes only before a capital following a non-capital, so runs like "K9ID"
            // become "K9ID"; a digit after a letter also splits, e.g. "Type2" → "Type 2".
            if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1])) sb.Append(' ');
            else if (i > 0 && char.IsDigit(s[i]) && char.IsLetter(s[i - 1])) sb.Append(' ');
            sb.Append(s[i]);
        }
        return sb.ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
