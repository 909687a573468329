using System.Globalization;

namespace SARTraining.App.Services;

/// <summary>
/// Whether this user has accepted the licence agreement, kept as a file beside the licence files
/// (<see cref="AppPaths.EulaPath"/> unless another path is given).
/// </summary>
public static class EulaAcceptance
{
    /// <summary>True once acceptance has been recorded at <paramref name="path"/>.</summary>
    public static bool IsAccepted(string? path = null) => File.Exists(path ?? AppPaths.EulaPath);

    /// <summary>Records acceptance, with the time it was given.</summary>
    public static void Accept(string? path = null) =>
        AppPaths.WriteFile(path ?? AppPaths.EulaPath, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
}
