/*
 * Stores each meeting as a JSON document in a row that also has its own Id and Date columns.
 * Upsert inserts or updates by Id. Map rebuilds the model from the JSON and then overwrites its Id
 * and Date with the column values. Rows that are blank or fail to parse are skipped by GetAll and
 * come back as null from GetById.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteMeetingRepository : IMeetingRepository
{
    /// <summary>
    /// Enums are written as names and null properties are left out. The same options are used for
    /// both reading and writing.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _dbPath;

    public SqliteMeetingRepository(string dbPath) => _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<Meeting> GetAll()
    {
        using var db = Create();
        var rows = db.Meetings.AsNoTracking().ToList();
        // Unreadable rows become null in Map and are filtered out here.
        return rows.Select(Map).Where(m => m != null).Select(m => m!).ToList();
    }

    public Meeting? GetById(Guid id)
    {
        using var db = Create();
        var e = db.Meetings.AsNoTracking().FirstOrDefault(m => m.Id == id);
        return e == null ? null : Map(e);
    }

    public void Upsert(Meeting meeting)
    {
        using var db = Create();
        // A meeting with Id Guid.Empty usually matches no row and is inserted with a new Guid.
        // That id goes only to the column: the caller's object and the JSON keep Guid.Empty until
        // Map replaces it on read.
        var e = db.Meetings.FirstOrDefault(m => m.Id == meeting.Id);
        if (e == null)
        {
            db.Meetings.Add(new MeetingEntity
            {
                Id = meeting.Id == Guid.Empty ? Guid.NewGuid() : meeting.Id,
                Date = meeting.Date,
                Json = JsonSerializer.Serialize(meeting, JsonOptions)
            });
        }
        else
        {
            // Date is kept in its own column as well as in the JSON, and the column value is the
            // one Map returns.
            e.Date = meeting.Date;
            e.Json = JsonSerializer.Serialize(meeting, JsonOptions);
        }
        db.SaveChanges();
    }

    public void Delete(Guid id)
    {
        using var db = Create();
        var e = db.Meetings.FirstOrDefault(m => m.Id == id);
        if (e == null) return;
        db.Meetings.Remove(e);
        db.SaveChanges();
    }

    public int Count()
    {
        using var db = Create();
        // This counts every row, including rows Map would reject.
        return db.Meetings.Count();
    }

    private static Meeting? Map(MeetingEntity e)
    {
        if (string.IsNullOrWhiteSpace(e.Json)) return null;
        try
        {
            var m = JsonSerializer.Deserialize<Meeting>(e.Json, JsonOptions);
            // The Id and Date columns win over the values inside the JSON.
            if (m != null) m.Date = e.Date;
            if (m != null) m.Id = e.Id;
            return m;
        }
        catch
        {
            // A parse failure gives null instead of throwing, so one bad row does not break
            // GetAll.
            return null;
        }
    }
}
