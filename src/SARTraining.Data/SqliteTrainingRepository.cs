/*
 * Stores and loads training sessions, with their member and animal attendance rows, in SQLite
 * through Entity Framework Core, converting between persistence entities and core model objects.
 * Every public method opens its own context from the stored database path and disposes it before
 * returning, so no tracked state carries over between calls. Reads load both attendance
 * collections eagerly and map to model objects after the query runs. Writes map model objects to
 * entities and save once per call. Archiving sets a flag instead of deleting, and the default
 * reads and Count leave archived sessions out.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteTrainingRepository : ITrainingRepository
{
    private readonly string _dbPath;

    public SqliteTrainingRepository(string dbPath)
    {
        _dbPath = dbPath;
    }

    /// <summary>
    /// Builds a fresh context for each operation; callers wrap it in using so it is disposed when
    /// the method ends.
    /// </summary>
    private SarDbContext Create()
    {
        return new SarDbContext(_dbPath);
    }

    public IReadOnlyList<TrainingSession> GetAll(bool includeArchived = false)
    {
        using (var ctx = Create())
        {
            // No-tracking because the results are only mapped and returned; the two Includes
            // ensure Map sees the attendance collections filled in.
            IQueryable<TrainingSessionEntity> q = ctx.TrainingSessions
                .AsNoTracking()
                .Include(s => s.Attendees)
                .Include(s => s.AnimalAttendees);

            // The archive filter is added before the query runs, so the database excludes archived
            // rows rather than the code filtering after loading.
            if (!includeArchived)
                q = q.Where(s => !s.IsArchived);

            // ToList runs the SQL first; Map is an ordinary method, so the conversion happens in
            // memory on the loaded entities.
            return q.ToList().Select(Map).ToList();
        }
    }

    public TrainingSession? GetById(Guid id)
    {
        using (var ctx = Create())
        {
            // Unlike the default GetAll, this also returns archived sessions; an unknown id gives
            // null.
            var e = ctx.TrainingSessions
                .AsNoTracking()
                .Include(s => s.Attendees)
                .Include(s => s.AnimalAttendees)
                .FirstOrDefault(s => s.Id == id);
            return e == null ? null : Map(e);
        }
    }

    public int Count()
    {
        using (var ctx = Create())
        {
            // Counts only non-archived sessions, matching GetAll with its default argument.
            return ctx.TrainingSessions.Count(s => !s.IsArchived);
        }
    }

    public void Add(TrainingSession session)
    {
        using (var ctx = Create())
        {
            // ToEntity brings the attendance lists along, so one SaveChanges inserts the session
            // and all its attendee rows.
            ctx.TrainingSessions.Add(ToEntity(session));
            ctx.SaveChanges();
        }
    }

    public void Update(TrainingSession session)
    {
        using (var ctx = Create())
        {
            // Loaded with tracking, unlike the reads, so SaveChanges picks up the field changes
            // below; the Includes load the current attendee rows so they can be removed.
            var e = ctx.TrainingSessions
                .Include(x => x.Attendees)
                .Include(x => x.AnimalAttendees)
                .FirstOrDefault(x => x.Id == session.Id);

            // An Id with no stored session is ignored without error, and nothing is inserted.
            if (e == null) return;

            e.Title = session.Title;
            e.Date = session.Date;
            e.Category = session.Category;
            e.TrainingCode = session.TrainingCode;
            e.Location = session.Location;
            e.HostingAgency = session.HostingAgency;
            e.DefaultHours = session.DefaultHours;
            e.Notes = session.Notes;
            // Archive state is copied from the model too, so Update can also un-archive a session.
            e.IsArchived = session.IsArchived;

            // Replace attendee rows wholesale.
            ctx.TrainingAttendance.RemoveRange(e.Attendees);
            foreach (TrainingAttendance a in session.Attendees)
            {
                // forceNewId gives every re-added row a new key, so attendance Ids change on each
                // Update and callers cannot rely on them staying stable.
                ctx.TrainingAttendance.Add(ToAttendanceEntity(session.Id, a, forceNewId: true));
            }

            // Animal attendance is replaced the same way, keyed to the session's own Id.
            ctx.TrainingAnimalAttendance.RemoveRange(e.AnimalAttendees);
            foreach (AnimalAttendance a in session.AnimalAttendees)
            {
                ctx.TrainingAnimalAttendance.Add(ToAnimalAttendanceEntity(session.Id, a, forceNewId: true));
            }

            ctx.SaveChanges();
        }
    }

    public void Archive(Guid id)
    {
        using (var ctx = Create())
        {
            var e = ctx.TrainingSessions.FirstOrDefault(x => x.Id == id);
            if (e == null) return;
            e.IsArchived = true;
            ctx.SaveChanges();
        }
    }

    // ----- Mapping -----

    private static TrainingSession Map(TrainingSessionEntity e)
    {
        // Copies every stored field, including IsArchived, and rebuilds both attendance lists as
        // new model objects that keep their stored Ids; it depends on the caller having included
        // both collections.
        return new TrainingSession
        {
            Id = e.Id,
            Title = e.Title,
            Date = e.Date,
            Category = e.Category,
            TrainingCode = e.TrainingCode,
            Location = e.Location,
            HostingAgency = e.HostingAgency,
            DefaultHours = e.DefaultHours,
            Notes = e.Notes,
            IsArchived = e.IsArchived,
            Attendees = e.Attendees.Select(a => new TrainingAttendance
            {
                Id = a.Id,
                MemberId = a.MemberId,
                Hours = a.Hours
            }).ToList(),
            AnimalAttendees = e.AnimalAttendees.Select(a => new AnimalAttendance
            {
                Id = a.Id,
                AnimalId = a.AnimalId,
                Hours = a.Hours
            }).ToList()
        };
    }

    /// <summary>
    /// Used by Add, where attendance rows keep their model Ids and only a Guid.Empty Id is swapped
    /// for a new Guid.
    /// </summary>
    private static TrainingSessionEntity ToEntity(TrainingSession s)
    {
        return new TrainingSessionEntity
        {
            Id = s.Id,
            Title = s.Title,
            Date = s.Date,
            Category = s.Category,
            TrainingCode = s.TrainingCode,
            Location = s.Location,
            HostingAgency = s.HostingAgency,
            DefaultHours = s.DefaultHours,
            Notes = s.Notes,
            IsArchived = s.IsArchived,
            Attendees = s.Attendees.Select(a => ToAttendanceEntity(s.Id, a)).ToList(),
            AnimalAttendees = s.AnimalAttendees.Select(a => ToAnimalAttendanceEntity(s.Id, a)).ToList()
        };
    }

    /// <summary>
    /// Id choice: forceNewId true gives a new Guid; otherwise Guid.Empty gives a new Guid;
    /// otherwise the model's Id is kept. SessionId comes from the argument, not from the attendance
    /// object.
    /// </summary>
    private static TrainingAttendanceEntity ToAttendanceEntity(Guid sessionId, TrainingAttendance a, bool forceNewId = false)
    {
        return new TrainingAttendanceEntity
        {
            Id = (forceNewId || a.Id == Guid.Empty) ? Guid.NewGuid() : a.Id,
            SessionId = sessionId,
            MemberId = a.MemberId,
            Hours = a.Hours
        };
    }

    /// <summary>
    /// Animal counterpart of ToAttendanceEntity, with the same Id rule.
    /// </summary>
    private static TrainingAnimalAttendanceEntity ToAnimalAttendanceEntity(Guid sessionId, AnimalAttendance a, bool forceNewId = false)
    {
        return new TrainingAnimalAttendanceEntity
        {
            Id = (forceNewId || a.Id == Guid.Empty) ? Guid.NewGuid() : a.Id,
            SessionId = sessionId,
            AnimalId = a.AnimalId,
            Hours = a.Hours
        };
    }
}
