/*
 * Stores radio channel definitions one row per channel, with Map and ToEntity converting between
 * the stored row and the model. GetAll returns channels sorted by Number. Upsert matches on Id and
 * either inserts or overwrites every field, and Delete ignores unknown ids. Mode is kept as its
 * enum integer.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteRadioChannelRepository(string dbPath) : IRadioChannelRepository
{
    private readonly string _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<RadioChannel> GetAll()
    {
        using var db = Create();
        // Sorting happens in the query. The ToList before Select(Map) makes the mapping run in
        // memory on the ordered rows.
        return db.RadioChannels
            .AsNoTracking()
            .OrderBy(c => c.Number)
            .ToList()
            .Select(Map)
            .ToList();
    }

    public void Upsert(RadioChannel channel)
    {
        using var db = Create();
        // This is a tracked lookup, so the field copies in the else branch are written by
        // SaveChanges.
        var ent = db.RadioChannels.FirstOrDefault(c => c.Id == channel.Id);
        if (ent is null)
        {
            // When the model's Id is empty, ToEntity stores a freshly generated Guid, but the
            // caller's object keeps its empty Id and is not told the new one.
            db.RadioChannels.Add(ToEntity(channel));
        }
        else
        {
            ent.Number = channel.Number;
            ent.Name = channel.Name;
            ent.Zone = channel.Zone;
            ent.RxFrequency = channel.RxFrequency;
            ent.TxFrequency = channel.TxFrequency;
            ent.RxTone = channel.RxTone;
            ent.TxTone = channel.TxTone;
            // The cast back in Map relies on RadioMode's numeric values staying stable.
            ent.Mode = (int)channel.Mode;
            ent.Notes = channel.Notes;
        }
        db.SaveChanges();
    }

    public void Delete(Guid id)
    {
        using var db = Create();
        var ent = db.RadioChannels.FirstOrDefault(c => c.Id == id);
        if (ent is null) return;
        db.RadioChannels.Remove(ent);
        db.SaveChanges();
    }

    public int Count()
    {
        using var db = Create();
        return db.RadioChannels.Count();
    }

    private static RadioChannel Map(RadioChannelEntity e) => new()
    {
        Id = e.Id,
        Number = e.Number,
        Name = e.Name,
        Zone = e.Zone,
        RxFrequency = e.RxFrequency,
        TxFrequency = e.TxFrequency,
        RxTone = e.RxTone,
        TxTone = e.TxTone,
        Mode = (RadioMode)e.Mode,
        Notes = e.Notes
    };

    private static RadioChannelEntity ToEntity(RadioChannel c) => new()
    {
        Id = c.Id == Guid.Empty ? Guid.NewGuid() : c.Id,
        Number = c.Number,
        Name = c.Name,
        Zone = c.Zone,
        RxFrequency = c.RxFrequency,
        TxFrequency = c.TxFrequency,
        RxTone = c.RxTone,
        TxTone = c.TxTone,
        Mode = (int)c.Mode,
        Notes = c.Notes
    };
}
