/*
 * Keeps animals as JSON documents, opening a new SarDbContext for each call and using one shared
 * set of serializer options for every read and write. Map turns a stored row back into an Animal,
 * returning null for empty or unreadable JSON, and GetAll drops those rows. On read the IsArchived
 * column overrides whatever the JSON holds, and Update and Archive write both the column and the
 * JSON.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

/// <summary>Typed animal registry. The full <see cref="Animal"/> record lives in
/// <see cref="AnimalEntity.Json"/>; the archive flag is stored in its own column.</summary>
public class SqliteAnimalRepository : IAnimalRepository
{
    private readonly string _dbPath;
    /// <summary>
    /// Enums are written as names and null properties are left out; Map and both write paths use
    /// these same options.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    public SqliteAnimalRepository(string dbPath) => _dbPath = dbPath;
    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<Animal> GetAll(bool includeArchived = false)
    {
        using var db = Create();
        var q = db.Animals.AsNoTracking().AsQueryable();
        if (!includeArchived)
            q = q.Where(a => !a.IsArchived);

        // The archive filter runs in SQL; rows whose JSON fails to map are skipped in memory, so
        // this list can be shorter than Count() reports.
        return q.ToList().Select(Map).Where(a => a is not null).Select(a => a!).ToList();
    }

    public Animal? GetById(Guid id)
    {
        using var db = Create();
        var e = db.Animals.AsNoTracking().FirstOrDefault(a => a.Id == id);
        return e is null ? null : Map(e);
    }

    public int Count()
    {
        using var db = Create();
        // Counts unarchived rows in SQL, including rows whose JSON would not map.
        return db.Animals.Count(a => !a.IsArchived);
    }

    public void Add(Animal animal)
    {
        using var db = Create();
        db.Animals.Add(ToEntity(animal));
        db.SaveChanges();
    }

    public void Update(Animal animal)
    {
        using var db = Create();
        var e = db.Animals.FirstOrDefault(a => a.Id == animal.Id);
        // An unknown Id is a silent no-op, and the entity's Id is never changed.
        if (e is null) return;
        e.IsArchived = animal.IsArchived;
        e.Json = JsonSerializer.Serialize(animal, JsonOptions);
        db.SaveChanges();
    }

    public void Archive(Guid id)
    {
        using var db = Create();
        var e = db.Animals.FirstOrDefault(a => a.Id == id);
        if (e is null) return;
        // The column is set even when the JSON cannot be read; Map applies the column value on
        // every read anyway.
        e.IsArchived = true;
        var animal = Map(e);
        if (animal is not null)
        {
            animal.IsArchived = true;
            e.Json = JsonSerializer.Serialize(animal, JsonOptions);
        }
        db.SaveChanges();
    }

    private static Animal? Map(AnimalEntity e)
    {
        // Null, empty or whitespace-only JSON yields null rather than an exception.
        if (string.IsNullOrWhiteSpace(e.Json)) return null;
        try
        {
            var a = JsonSerializer.Deserialize<Animal>(e.Json, JsonOptions);
            if (a is not null) a.IsArchived = e.IsArchived;
            return a;
        }
        catch
        {
            // Every deserialization exception is swallowed, so a corrupt row reads as missing.
            return null;
        }
    }

    private static AnimalEntity ToEntity(Animal a) => new()
    {
        Id = a.Id,
        IsArchived = a.IsArchived,
        Json = JsonSerializer.Serialize(a, JsonOptions)
    };
}
