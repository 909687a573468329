using System.Text.Json;
using SARTraining.Core.Services;

namespace SARTraining.Data;

/// <summary>
/// SQLite implementation of <see cref="ICertificateTemplateRepository"/> backed by a
/// single-row table holding a JSON payload in the workspace database (*.sartrain/app.db).
/// </summary>
public class SqliteCertificateTemplateRepository : ICertificateTemplateRepository
{
    /// <summary>
    /// All templates share one fixed row. Save and Load must use the same key, or Load returns
    /// null.
    /// </summary>
    private const int RowId = 1;

    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = false };

    private readonly string _dbPath;

    public SqliteCertificateTemplateRepository(string dbPath) => _dbPath = dbPath;

    /// <summary>Loads the saved template set, or null when none has been stored yet.</summary>
    public TemplateSet? Load()
    {
        using var db = new SarDbContext(_dbPath);
        var entity = db.CertTemplates.FirstOrDefault(e => e.Id == RowId);
        // An empty or whitespace payload is treated the same as no row.
        if (entity is null || string.IsNullOrWhiteSpace(entity.Json)) return null;

        // Malformed or incompatible JSON yields null, so callers cannot tell a corrupt row from a
        // missing one.
        try { return JsonSerializer.Deserialize<TemplateSet>(entity.Json, JsonOptions); }
        catch { return null; }
    }

    /// <summary>Persists the template set, inserting or updating the single row.</summary>
    public void Save(TemplateSet set)
    {
        // Serialization happens before the context opens, so a serialize failure leaves the stored
        // row untouched.
        var json = JsonSerializer.Serialize(set, JsonOptions);
        using var db = new SarDbContext(_dbPath);
        var entity = db.CertTemplates.FirstOrDefault(e => e.Id == RowId);
        if (entity is null)
            db.CertTemplates.Add(new CertTemplateEntity { Id = RowId, Json = json });
        else
            entity.Json = json;
        db.SaveChanges();
    }
}
