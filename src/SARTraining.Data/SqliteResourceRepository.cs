/*
 * Keeps the resource inventory and the resource requests each as a JSON array in its own single
 * row with Id 1. Reads go through the shared Deserialize helper, which yields an empty list for a
 * missing row, blank text or invalid JSON. Saves serialize the whole list and create or overwrite
 * that row, so each save replaces everything previously stored.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteResourceRepository(string dbPath) : IResourceRepository
{
    private readonly string _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    public IReadOnlyList<TypedResource> GetInventory()
    {
        using var db = Create();
        var row = db.ResourceInventory.AsNoTracking().FirstOrDefault(r => r.Id == 1);
        // When no row exists, row?.Json passes null, which Deserialize turns into an empty list.
        return Deserialize<TypedResource>(row?.Json);
    }

    public void SaveInventory(IReadOnlyList<TypedResource> resources)
    {
        using var db = Create();
        var json = JsonSerializer.Serialize(resources, JsonOptions);
        var row = db.ResourceInventory.FirstOrDefault(r => r.Id == 1);
        if (row is null) db.ResourceInventory.Add(new ResourceInventoryEntity { Id = 1, Json = json });
        else row.Json = json;
        db.SaveChanges();
    }

    public IReadOnlyList<ResourceRequest> GetRequests()
    {
        using var db = Create();
        var row = db.ResourceRequests.AsNoTracking().FirstOrDefault(r => r.Id == 1);
        return Deserialize<ResourceRequest>(row?.Json);
    }

    public void SaveRequests(IReadOnlyList<ResourceRequest> requests)
    {
        using var db = Create();
        var json = JsonSerializer.Serialize(requests, JsonOptions);
        var row = db.ResourceRequests.FirstOrDefault(r => r.Id == 1);
        if (row is null) db.ResourceRequests.Add(new ResourceRequestsEntity { Id = 1, Json = json });
        else row.Json = json;
        db.SaveChanges();
    }

    /// <summary>
    /// Counting loads and deserializes the entire inventory, and it returns 0 when the stored JSON
    /// cannot be parsed.
    /// </summary>
    public int InventoryCount() => GetInventory().Count;

    private static IReadOnlyList<T> Deserialize<T>(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new List<T>();
        try
        {
            // A stored JSON null deserializes to null, hence the ?? fallback to an empty list.
            return JsonSerializer.Deserialize<List<T>>(json, JsonOptions) ?? new List<T>();
        }
        catch
        {
            // Every exception is caught, so corrupt data is indistinguishable from no data.
            return new List<T>();
        }
    }
}
