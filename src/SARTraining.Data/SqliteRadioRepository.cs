/*
 * Keeps each radio as a row holding its Id, an archived flag, and the whole model serialized as
 * JSON. The flag has its own column so archived radios can be filtered in the query. Map copies
 * that column onto the deserialized model, so the column overrides whatever the JSON says. Rows
 * whose JSON is blank or fails to parse map to null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteRadioRepository(string dbPath) : IRadioRepository
{
    private readonly string _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    /// <summary>
    /// Enums are written as names and null properties are omitted. Reading with the same options
    /// lets the stored enum names round-trip.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    public IReadOnlyList<Radio> GetAll(bool includeArchived = false)
    {
        using var db = Create();
        var query = db.Radios.AsNoTracking().AsQueryable();
        if (!includeArchived) query = query.Where(r => !r.IsArchived);
        // Mapping runs after ToList, and unreadable rows come back null and are dropped here. The
        // result can therefore be shorter than Count().
        return query.ToList().Select(Map).Where(r => r != null).Select(r => r!).ToList();
    }

    public Radio? GetById(Guid id)
    {
        using var db = Create();
        var ent = db.Radios.AsNoTracking().FirstOrDefault(r => r.Id == id);
        return ent is null ? null : Map(ent);
    }

    public int Count()
    {
        using var db = Create();
        // Count only checks the flag column and never reads the JSON, so it includes rows that
        // GetAll would skip.
        return db.Radios.Count(r => !r.IsArchived);
    }

    public void Add(Radio radio)
    {
        using var db = Create();
        db.Radios.Add(ToEntity(radio));
        db.SaveChanges();
    }

    public void Update(Radio radio)
    {
        using var db = Create();
        var ent = db.Radios.FirstOrDefault(r => r.Id == radio.Id);
        // Updating an unknown id does nothing; it does not insert.
        if (ent is null) return;
        ent.IsArchived = radio.IsArchived;
        ent.Json = JsonSerializer.Serialize(radio, JsonOptions);
        db.SaveChanges();
    }

    public void Archive(Guid id)
    {
        using var db = Create();
        var ent = db.Radios.FirstOrDefault(r => r.Id == id);
        if (ent is null) return;
        ent.IsArchived = true;
        // The JSON is rewritten so it agrees with the column. If the stored JSON cannot be read,
        // only the flag changes.
        var m = Map(ent);
        if (m is not null)
        {
            m.IsArchived = true;
            ent.Json = JsonSerializer.Serialize(m, JsonOptions);
        }
        db.SaveChanges();
    }

    private static Radio? Map(RadioEntity e)
    {
        if (string.IsNullOrWhiteSpace(e.Json)) return null;
        try
        {
            var r = JsonSerializer.Deserialize<Radio>(e.Json, JsonOptions);
            if (r is not null) r.IsArchived = e.IsArchived;
            return r;
        }
        catch
        {
            return null;
        }
    }

    private static RadioEntity ToEntity(Radio r) => new()
    {
        Id = r.Id,
        IsArchived = r.IsArchived,
        Json = JsonSerializer.Serialize(r, JsonOptions)
    };
}
