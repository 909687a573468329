/*
 * Reads and writes volunteer hour entries in SQLite through Entity Framework Core, using a
 * separate short-lived context per call. Entries are a flat table with no child rows and no
 * archive flag, so GetAll and Count cover every row and Delete removes rows outright. Upsert
 * chooses between insert and update by looking up the entry's Id first.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteVolunteerHourRepository : IVolunteerHourRepository
{
    private readonly string _dbPath;

    public SqliteVolunteerHourRepository(string dbPath)
    {
        _dbPath = dbPath;
    }

    private SarDbContext Create()
    {
        return new SarDbContext(_dbPath);
    }

    public IReadOnlyList<VolunteerHourEntry> GetAll()
    {
        using (var ctx = Create())
        {
            // Loaded untracked and mapped in memory after ToList, since Map is a plain method.
            return ctx.VolunteerHours.AsNoTracking()
                .ToList()
                .Select(Map)
                .ToList();
        }
    }

    public void Upsert(VolunteerHourEntry entry)
    {
        using (var ctx = Create())
        {
            // Tracked lookup, so changes to an existing row are saved by SaveChanges.
            var e = ctx.VolunteerHours.FirstOrDefault(x => x.Id == entry.Id);
            if (e == null)
            {
                // An entry whose Id is Guid.Empty is inserted under a new Guid, but the passed-in
                // entry is not updated, so the caller never sees that Id. A non-empty Id not yet
                // stored is inserted under that same Id.
                ctx.VolunteerHours.Add(new VolunteerHourEntryEntity
                {
                    Id = entry.Id == Guid.Empty ? Guid.NewGuid() : entry.Id,
                    MemberId = entry.MemberId,
                    Date = entry.Date,
                    Category = entry.Category,
                    Hours = entry.Hours,
                    Notes = entry.Notes
                });
            }
            else
            {
                e.MemberId = entry.MemberId;
                e.Date = entry.Date;
                e.Category = entry.Category;
                e.Hours = entry.Hours;
                e.Notes = entry.Notes;
            }
            ctx.SaveChanges();
        }
    }

    public void Delete(Guid id)
    {
        using (var ctx = Create())
        {
            var e = ctx.VolunteerHours.FirstOrDefault(x => x.Id == id);
            // Deleting an unknown id does nothing.
            if (e == null) return;
            ctx.VolunteerHours.Remove(e);
            ctx.SaveChanges();
        }
    }

    public int Count()
    {
        using (var ctx = Create())
        {
            return ctx.VolunteerHours.Count();
        }
    }

    private static VolunteerHourEntry Map(VolunteerHourEntryEntity e)
    {
        return new VolunteerHourEntry
        {
            Id = e.Id,
            MemberId = e.MemberId,
            Date = e.Date,
            Category = e.Category,
            Hours = e.Hours,
            Notes = e.Notes
        };
    }
}
