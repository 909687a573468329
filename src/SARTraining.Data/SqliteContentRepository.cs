using System.Text.Json;
using System.Text.Json.Serialization;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

/// <summary>
/// SQLite implementation of <see cref="IContentRepository"/> backed by a single-row
/// table holding a JSON payload in the workspace database (*.sartrain/app.db).
/// </summary>
public class SqliteContentRepository : IContentRepository
{
    /// <summary>
    /// The whole catalog lives in this one fixed row and is rewritten in full on every save.
    /// </summary>
    private const int CatalogId = 1;

    /// <summary>
    /// Enums are written as names, so renaming an enum member breaks loading of saved catalogs.
    /// Null properties are omitted on write.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _dbPath;

    public SqliteContentRepository(string dbPath) => _dbPath = dbPath;

    /// <summary>Loads the saved catalog, or null when none has been stored yet.</summary>
    public List<Course>? LoadCatalog()
    {
        using var db = new SarDbContext(_dbPath);
        var entity = db.ContentCatalog.FirstOrDefault(e => e.Id == CatalogId);
        if (entity is null || string.IsNullOrWhiteSpace(entity.Json)) return null;

        // Unreadable JSON, for example after an enum rename, yields null just like a missing
        // catalog.
        try { return JsonSerializer.Deserialize<List<Course>>(entity.Json, JsonOptions); }
        catch { return null; }
    }

    /// <summary>Persists the catalog, inserting or updating the single row.</summary>
    public void SaveCatalog(IEnumerable<Course> courses)
    {
        // ToList forces the sequence once, so a lazy source is enumerated only a single time
        // before it is written.
        var json = JsonSerializer.Serialize(courses.ToList(), JsonOptions);
        using var db = new SarDbContext(_dbPath);
        var entity = db.ContentCatalog.FirstOrDefault(e => e.Id == CatalogId);
        if (entity is null)
            db.ContentCatalog.Add(new ContentCatalogEntity { Id = CatalogId, Json = json });
        else
            entity.Json = json;
        db.SaveChanges();
    }
}
