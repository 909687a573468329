/*
 * Stores the whole list of report templates as one JSON array in a single row whose Id is fixed.
 * Load returns an empty list when that row is missing, blank or unparseable. SaveAll replaces the
 * entire array each time, so callers must pass the complete list rather than just the changed
 * templates.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteReportTemplateRepository(string dbPath) : IReportTemplateRepository
{
    /// <summary>
    /// Every read and write targets this one row.
    /// </summary>
    private const int RowId = 1;
    private readonly string _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false,
        Converters = { new JsonStringEnumConverter() }
    };

    public IReadOnlyList<ReportTemplate> Load()
    {
        using var db = Create();
        var row = db.ReportTemplates.AsNoTracking().FirstOrDefault(x => x.Id == RowId);
        if (row is null || string.IsNullOrWhiteSpace(row.Json)) return Array.Empty<ReportTemplate>();
        try
        {
            // A stored literal JSON null deserializes to null and is turned into an empty list by
            // the ?? operator.
            return JsonSerializer.Deserialize<List<ReportTemplate>>(row.Json, JsonOptions) ?? new List<ReportTemplate>();
        }
        catch
        {
            // Parse failures are swallowed, so bad data reads as no templates.
            return Array.Empty<ReportTemplate>();
        }
    }

    public void SaveAll(IReadOnlyList<ReportTemplate> templates)
    {
        using var db = Create();
        var json = JsonSerializer.Serialize(templates, JsonOptions);
        var row = db.ReportTemplates.FirstOrDefault(x => x.Id == RowId);
        // The first save creates the row, and later saves overwrite its JSON.
        if (row is null)
            db.ReportTemplates.Add(new ReportTemplatesEntity { Id = RowId, Json = json });
        else
            row.Json = json;
        db.SaveChanges();
    }
}
