namespace SARTraining.App.Services;

/// <summary>
/// Where the program keeps its files: one per-user application-data folder ("Rescue 712" under
/// the user's roaming application data). DatabaseInitializer creates the folder for the database;
/// the licence and EULA files create it when they are first written.
/// </summary>
public static class AppPaths
{
    private static readonly string Folder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rescue 712");

    /// <summary>The workspace database.</summary>
    public static string DbPath => Path.Combine(Folder, "app.db");

    /// <summary>The activated licence key, as entered.</summary>
    public static string LicensePath => Path.Combine(Folder, "license.key");

    /// <summary>When the free trial started (written at the first run).</summary>
    public static string TrialPath => Path.Combine(Folder, "trial.dat");

    /// <summary>The activation token of the vendor's licence API.</summary>
    public static string ActivationTokenPath => Path.Combine(Folder, "activation.token");

    /// <summary>The record that the licence agreement was accepted, beside the licence files.</summary>
    public static string EulaPath => Path.Combine(Folder, "eula.accepted");

    /// <summary>Writes <paramref name="text"/> to <paramref name="path"/>, creating its folder first.</summary>
    internal static void WriteFile(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, text);
    }
}
