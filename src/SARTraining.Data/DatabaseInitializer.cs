namespace SARTraining.Data;

/// <summary>
/// Prepares the SQLite database before any repository opens it.
/// </summary>
public static class DatabaseInitializer
{
    /// <summary>
    /// Creates the folder of <paramref name="dbPath"/> and then the database with all tables if the
    /// file does not exist yet. Safe to call again on an existing file; EnsureCreated does not add
    /// tables to an existing database.
    /// </summary>
    /// <param name="dbPath">Path to the SQLite file; a relative path is resolved against the
    /// current directory.</param>
    public static void Initialize(string dbPath)
    {
        var folder = Path.GetDirectoryName(Path.GetFullPath(dbPath));
        if (!string.IsNullOrEmpty(folder))
            Directory.CreateDirectory(folder);

        using var db = new SarDbContext(dbPath);
        db.Database.EnsureCreated();
    }
}
