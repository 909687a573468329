namespace SARTraining.App.Services;

/// <summary>
/// The link a record's QR code carries (<c>rescue712://member/{id}</c>), so that scanning or
/// pasting it into Search opens that record again.
/// </summary>
public static class DeepLink
{
    private const string Scheme = "rescue712://";

    /// <summary>The link for a record of <paramref name="type"/> (e.g. "member", "gear") with the given id.</summary>
    public static string Build(string type, Guid id) => $"{Scheme}{type.ToLowerInvariant()}/{id:D}";

    /// <summary>
    /// Reads a link made by <see cref="Build"/>; surrounding whitespace and letter case are ignored.
    /// False for any other text.
    /// </summary>
    public static bool TryParse(string? text, out string type, out Guid id)
    {
        type = string.Empty;
        id = Guid.Empty;
        var t = text?.Trim() ?? string.Empty;
        if (!t.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase)) return false;
        var parts = t[Scheme.Length..].Split('/');
        if (parts.Length != 2 || parts[0].Length == 0 || !Guid.TryParse(parts[1], out id)) return false;
        type = parts[0].ToLowerInvariant();
        return true;
    }
}
