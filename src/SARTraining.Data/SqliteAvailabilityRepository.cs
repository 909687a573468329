/*
 * Reads and writes availability entries through a new SarDbContext per call, converting rows with
 * Map and ToEntity. Kind is kept as an int column and cast to and from AvailabilityKind. Upsert
 * looks up the id, then either inserts or copies every field onto the tracked row, and Delete
 * ignores ids it cannot find.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

/// <summary>
/// EF Core availability-entry storage (*.sartrain/app.db), mapping entities to
/// <see cref="AvailabilityEntry"/> manually.
/// </summary>
public class SqliteAvailabilityRepository : IAvailabilityRepository
{
    private readonly string _dbPath;

    public SqliteAvailabilityRepository(string dbPath) => _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<AvailabilityEntry> GetAll()
    {
        using var db = Create();
        // ToList runs the query before Map, so the mapping happens in memory instead of being
        // translated to SQL.
        return db.AvailabilityEntries.AsNoTracking().ToList().Select(Map).ToList();
    }

    public IReadOnlyList<AvailabilityEntry> GetForOwner(string ownerType, Guid ownerId)
    {
        using var db = Create();
        return db.AvailabilityEntries.AsNoTracking()
            .Where(e => e.OwnerType == ownerType && e.OwnerId == ownerId)
            .ToList().Select(Map).ToList();
    }

    public void Upsert(AvailabilityEntry entry)
    {
        using var db = Create();
        // This lookup is tracked (no AsNoTracking) so that SaveChanges sees the field assignments
        // below as an update.
        var existing = db.AvailabilityEntries.FirstOrDefault(x => x.Id == entry.Id);
        if (existing is null)
        {
            // For an entry whose Id is Guid.Empty, ToEntity gives the new row a fresh Guid, and
            // that Guid is not copied back onto entry.
            db.AvailabilityEntries.Add(ToEntity(entry));
        }
        else
        {
            existing.OwnerType = entry.OwnerType;
            existing.OwnerId = entry.OwnerId;
            existing.StartDate = entry.StartDate;
            existing.EndDate = entry.EndDate;
            // The enum is stored as its integer and Map casts it back, so renumbering
            // AvailabilityKind members would change what stored rows mean.
            existing.Kind = (int)entry.Kind;
            existing.Note = entry.Note;
        }
        db.SaveChanges();
    }

    public void Delete(Guid id)
    {
        using var db = Create();
        var e = db.AvailabilityEntries.FirstOrDefault(x => x.Id == id);
        if (e is null) return;
        db.AvailabilityEntries.Remove(e);
        db.SaveChanges();
    }

    public int Count()
    {
        using var db = Create();
        // Counts rows in the database without loading them.
        return db.AvailabilityEntries.Count();
    }

    private static AvailabilityEntry Map(AvailabilityEntryEntity e) => new()
    {
        Id = e.Id,
        OwnerType = e.OwnerType,
        OwnerId = e.OwnerId,
        StartDate = e.StartDate,
        EndDate = e.EndDate,
        Kind = (AvailabilityKind)e.Kind,
        Note = e.Note
    };

    private static AvailabilityEntryEntity ToEntity(AvailabilityEntry e) => new()
    {
        Id = e.Id == Guid.Empty ? Guid.NewGuid() : e.Id,
        OwnerType = e.OwnerType,
        OwnerId = e.OwnerId,
        StartDate = e.StartDate,
        EndDate = e.EndDate,
        Kind = (int)e.Kind,
        Note = e.Note
    };
}
