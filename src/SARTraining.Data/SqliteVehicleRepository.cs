/*
 * Persists vehicles in SQLite through Entity Framework Core, storing each one as a JSON document
 * alongside separate Id and IsArchived columns. Reads deserialize the JSON and then overwrite
 * IsArchived from the column, so the column is authoritative. Rows whose JSON is blank or
 * unreadable map to null and drop out of lists. Writes serialize the whole vehicle with the shared
 * options, and Archive rewrites the JSON as well so both copies agree. Each call uses its own
 * short-lived context.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SARTraining.Data;

public class SqliteVehicleRepository : IVehicleRepository
{
    private readonly string _dbPath;

    public SqliteVehicleRepository(string dbPath)
    {
        _dbPath = dbPath;
    }

    private SarDbContext Create()
    {
        return new SarDbContext(_dbPath);
    }

    public IReadOnlyList<Vehicle> GetAll(bool includeArchived = false)
    {
        using (var ctx = Create())
        {
            IQueryable<VehicleEntity> q = ctx.Vehicles.AsNoTracking();
            if (!includeArchived)
                q = q.Where(v => !v.IsArchived);
            // The Where drops rows Map could not read, so the list can be shorter than Count,
            // which counts those rows too.
            return q.ToList().Select(Map).Where(v => v != null).Select(v => v!).ToList();
        }
    }

    public Vehicle? GetById(Guid id)
    {
        using (var ctx = Create())
        {
            var e = ctx.Vehicles.AsNoTracking().FirstOrDefault(v => v.Id == id);
            // Null here means either an unknown id or a row whose JSON cannot be read.
            return e == null ? null : Map(e);
        }
    }

    public int Count()
    {
        using (var ctx = Create())
        {
            return ctx.Vehicles.Count(v => !v.IsArchived);
        }
    }

    public void Add(Vehicle vehicle)
    {
        using (var ctx = Create())
        {
            ctx.Vehicles.Add(ToEntity(vehicle));
            ctx.SaveChanges();
        }
    }

    public void Update(Vehicle vehicle)
    {
        using (var ctx = Create())
        {
            // Only IsArchived and Json are rewritten on the found row; an unknown Id is ignored.
            var e = ctx.Vehicles.FirstOrDefault(v => v.Id == vehicle.Id);
            if (e == null) return;
            e.IsArchived = vehicle.IsArchived;
            e.Json = JsonSerializer.Serialize(vehicle, JsonOptions);
            ctx.SaveChanges();
        }
    }

    public void Archive(Guid id)
    {
        using (var ctx = Create())
        {
            var e = ctx.Vehicles.FirstOrDefault(v => v.Id == id);
            if (e == null) return;
            e.IsArchived = true;
            // Also update the Json blob's IsArchived field so the stored
            // copy matches the column.
            var v = Map(e);
            // If the stored JSON is unreadable, only the column is set and the blob stays as it
            // was.
            if (v != null)
            {
                v.IsArchived = true;
                e.Json = JsonSerializer.Serialize(v, JsonOptions);
            }
            ctx.SaveChanges();
        }
    }

    private static Vehicle? Map(VehicleEntity e)
    {
        if (string.IsNullOrWhiteSpace(e.Json)) return null;
        try
        {
            var v = JsonSerializer.Deserialize<Vehicle>(e.Json, JsonOptions);
            // The column overrides whatever IsArchived value the JSON holds.
            if (v != null) v.IsArchived = e.IsArchived;
            return v;
        }
        catch
        {
            // Malformed JSON shouldn't crash the list view — skip the row
            // and let the rest come through.
            return null;
        }
    }

    private static VehicleEntity ToEntity(Vehicle v)
    {
        return new VehicleEntity
        {
            Id = v.Id,
            IsArchived = v.IsArchived,
            Json = JsonSerializer.Serialize(v, JsonOptions)
        };
    }

    /// <summary>
    /// Shared by every read and write: enums are written as names, null properties are omitted and
    /// output is compact, so changing it changes how stored rows are read back.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };
}
