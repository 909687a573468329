/*
 * Persists awards with a fresh SarDbContext per call. GetAll reads untracked rows and maps them,
 * Upsert inserts or updates by id, Delete removes a row if one is present, and Count returns the
 * row total.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteAwardRepository : IAwardRepository
{
    private readonly string _dbPath;

    public SqliteAwardRepository(string dbPath) => _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<Award> GetAll()
    {
        using var db = Create();
        return db.Awards.AsNoTracking().ToList().Select(Map).ToList();
    }

    public void Upsert(Award award)
    {
        using var db = Create();
        // The lookup is tracked so that SaveChanges writes the edits made to existing; when no row
        // matches, the insert path runs.
        var existing = db.Awards.FirstOrDefault(x => x.Id == award.Id);
        if (existing is null)
        {
            // On insert a Guid.Empty id is replaced by a new Guid, while the award passed in keeps
            // its empty id.
            db.Awards.Add(new AwardEntity
            {
                Id = award.Id == Guid.Empty ? Guid.NewGuid() : award.Id,
                MemberId = award.MemberId,
                Title = award.Title,
                Date = award.Date,
                Category = award.Category,
                Notes = award.Notes
            });
        }
        else
        {
            // Every field except Id is overwritten with the caller's values, including empty ones.
            existing.MemberId = award.MemberId;
            existing.Title = award.Title;
            existing.Date = award.Date;
            existing.Category = award.Category;
            existing.Notes = award.Notes;
        }
        db.SaveChanges();
    }

    public void Delete(Guid id)
    {
        using var db = Create();
        var e = db.Awards.FirstOrDefault(x => x.Id == id);
        // A missing id returns without error, so repeated deletes do nothing.
        if (e is null) return;
        db.Awards.Remove(e);
        db.SaveChanges();
    }

    public int Count()
    {
        using var db = Create();
        return db.Awards.Count();
    }

    private static Award Map(AwardEntity e) => new()
    {
        Id = e.Id,
        MemberId = e.MemberId,
        Title = e.Title,
        Date = e.Date,
        Category = e.Category,
        Notes = e.Notes
    };
}
