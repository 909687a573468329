/*
 * Stores incidents and their responders in SQLite and converts between IncidentEntity rows and
 * Incident models, with enums kept as integers. Every method opens and disposes its own
 * SarDbContext, so callers always get detached copies. Reads load responders eagerly and leave out
 * archived incidents unless asked. Update overwrites each scalar column and replaces the whole
 * responder set. Archive only sets the flag, so archived incidents can still be fetched by id or
 * with includeArchived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteIncidentRepository : IIncidentRepository
{
    private readonly string _dbPath;
    public SqliteIncidentRepository(string dbPath) => _dbPath = dbPath;
    /// <summary>
    /// A new context per call means no tracked entities are kept between operations, and every
    /// write must load its row again first.
    /// </summary>
    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<Incident> GetAll(bool includeArchived = false)
    {
        using var db = Create();
        // Change tracking is switched off because the rows are only mapped and returned. Without
        // the Include, Map would see no responders.
        IQueryable<IncidentEntity> q = db.Incidents.AsNoTracking().Include(i => i.Responders);
        if (!includeArchived) q = q.Where(i => !i.IsArchived);
        // The first ToList runs the SQL query, so Map, which is ordinary C#, runs in memory and is
        // never translated.
        return q.ToList().Select(Map).ToList();
    }

    public Incident? GetById(Guid id)
    {
        using var db = Create();
        // There is no archive filter here, so an archived incident is still returned by id.
        var e = db.Incidents.AsNoTracking().Include(i => i.Responders).FirstOrDefault(i => i.Id == id);
        return e == null ? null : Map(e);
    }

    public int Count()
    {
        using var db = Create();
        // The count is done in SQL and leaves out archived rows, so it matches GetAll() but not
        // GetAll(true).
        return db.Incidents.Count(i => !i.IsArchived);
    }

    public void Add(Incident incident)
    {
        using var db = Create();
        db.Incidents.Add(ToEntity(incident));
        db.SaveChanges();
    }

    public void Update(Incident incident)
    {
        using var db = Create();
        // The row is tracked so the assignments below become an UPDATE. Its responders are loaded
        // so RemoveRange can delete them.
        var e = db.Incidents.Include(x => x.Responders).FirstOrDefault(x => x.Id == incident.Id);
        // An unknown id is ignored silently; Update never inserts.
        if (e == null) return;
        e.Number = incident.Number; e.Title = incident.Title; e.Type = (int)incident.Type;
        e.Status = (int)incident.Status; e.StartTime = incident.StartTime; e.CloseTime = incident.CloseTime;
        e.LocationName = incident.LocationName; e.Latitude = incident.Latitude; e.Longitude = incident.Longitude;
        e.RequestingAgency = incident.RequestingAgency; e.SubjectInfo = incident.SubjectInfo;
        e.Narrative = incident.Narrative; e.Outcome = incident.Outcome; e.Weather = incident.Weather;
        e.IsArchived = incident.IsArchived;
        // Old responder rows are deleted and each new one is added with a fresh Id. Reusing the
        // model's ids would put a deleted entity and an added one with the same key into one
        // context. As a result, responder ids change on every Update.
        db.IncidentResponders.RemoveRange(e.Responders);
        foreach (var r in incident.Responders) db.IncidentResponders.Add(ToResponderEntity(incident.Id, r, true));
        db.SaveChanges();
    }

    public void Archive(Guid id)
    {
        using var db = Create();
        // Archiving is a soft delete. Responders are not loaded because only the flag changes.
        var e = db.Incidents.FirstOrDefault(x => x.Id == id);
        if (e == null) return;
        e.IsArchived = true;
        db.SaveChanges();
    }

    /// <summary>
    /// The integer columns are cast back to enums. A value with no matching enum member still casts
    /// without error.
    /// </summary>
    private static Incident Map(IncidentEntity e) => new()
    {
        Id = e.Id, Number = e.Number, Title = e.Title, Type = (IncidentType)e.Type, Status = (IncidentStatus)e.Status,
        StartTime = e.StartTime, CloseTime = e.CloseTime, LocationName = e.LocationName, Latitude = e.Latitude, Longitude = e.Longitude,
        RequestingAgency = e.RequestingAgency, SubjectInfo = e.SubjectInfo, Narrative = e.Narrative, Outcome = e.Outcome,
        Weather = e.Weather, IsArchived = e.IsArchived,
        Responders = e.Responders.Select(r => new IncidentResponder { Id = r.Id, MemberId = r.MemberId, Role = r.Role, CheckInTime = r.CheckInTime, CheckOutTime = r.CheckOutTime, Miles = r.Miles }).ToList()
    };

    private static IncidentEntity ToEntity(Incident i) => new()
    {
        Id = i.Id, Number = i.Number, Title = i.Title, Type = (int)i.Type, Status = (int)i.Status,
        StartTime = i.StartTime, CloseTime = i.CloseTime, LocationName = i.LocationName, Latitude = i.Latitude, Longitude = i.Longitude,
        RequestingAgency = i.RequestingAgency, SubjectInfo = i.SubjectInfo, Narrative = i.Narrative, Outcome = i.Outcome,
        Weather = i.Weather, IsArchived = i.IsArchived,
        Responders = i.Responders.Select(r => ToResponderEntity(i.Id, r)).ToList()
    };

    /// <summary>
    /// With forceNewId false, a responder with Id Guid.Empty gets Guid.NewGuid() and any other Id
    /// is kept; with true, a new Guid is always used.
    /// </summary>
    private static IncidentResponderEntity ToResponderEntity(Guid incidentId, IncidentResponder r, bool forceNewId = false) => new()
    {
        Id = (forceNewId || r.Id == Guid.Empty) ? Guid.NewGuid() : r.Id,
        IncidentId = incidentId, MemberId = r.MemberId, Role = r.Role, CheckInTime = r.CheckInTime, CheckOutTime = r.CheckOutTime, Miles = r.Miles
    };
}
