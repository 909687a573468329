/*
 * Persists the organization profile as one JSON document in the row whose Id is RowId. Save
 * creates that row the first time and overwrites it afterwards. Load returns null when the row is
 * missing, blank or fails to parse, so callers cannot tell these cases apart.
 */
using System.Linq;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteOrganizationRepository : IOrganizationRepository
{
    private readonly string _dbPath;
    private const int RowId = 1;
    /// <summary>
    /// There is no enum converter, so any enums are written as numbers.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = false };

    public SqliteOrganizationRepository(string dbPath) => _dbPath = dbPath;
    private SarDbContext Create() => new(_dbPath);

    public OrganizationProfile? Load()
    {
        using var db = Create();
        var e = db.OrganizationProfile.AsNoTracking().FirstOrDefault(x => x.Id == RowId);
        if (e == null || string.IsNullOrWhiteSpace(e.Json)) return null;
        try { return JsonSerializer.Deserialize<OrganizationProfile>(e.Json, JsonOptions); }
        catch { return null; }
    }

    public void Save(OrganizationProfile profile)
    {
        using var db = Create();
        var json = JsonSerializer.Serialize(profile, JsonOptions);
        // The lookup is tracked, so assigning Json to an existing row is saved.
        var e = db.OrganizationProfile.FirstOrDefault(x => x.Id == RowId);
        if (e == null) db.OrganizationProfile.Add(new OrganizationProfileEntity { Id = RowId, Json = json });
        else e.Json = json;
        db.SaveChanges();
    }
}
