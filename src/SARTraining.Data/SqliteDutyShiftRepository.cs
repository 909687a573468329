/*
 * Persists duty shifts with a new SarDbContext per call, mapping rows to DutyShift with Map and
 * back with ToEntity. Upsert looks up the id first to decide between insert and update, and Delete
 * and Count work directly on the table.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteDutyShiftRepository : IDutyShiftRepository
{
    private readonly string _dbPath;

    public SqliteDutyShiftRepository(string dbPath) => _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<DutyShift> GetAll()
    {
        using var db = Create();
        return db.DutyShifts.AsNoTracking().ToList().Select(Map).ToList();
    }

    public void Upsert(DutyShift shift)
    {
        using var db = Create();
        // The query is tracked so that the field changes below are saved as an update; if no row
        // has this id, the shift is inserted.
        var existing = db.DutyShifts.FirstOrDefault(x => x.Id == shift.Id);
        if (existing is null)
        {
            db.DutyShifts.Add(ToEntity(shift));
        }
        else
        {
            // All fields except Id are copied, including MemberId, so updating an existing shift
            // can reassign it to another member.
            existing.Role = shift.Role;
            existing.StartDate = shift.StartDate;
            existing.EndDate = shift.EndDate;
            existing.MemberId = shift.MemberId;
            existing.Notes = shift.Notes;
        }
        db.SaveChanges();
    }

    public void Delete(Guid id)
    {
        using var db = Create();
        var e = db.DutyShifts.FirstOrDefault(x => x.Id == id);
        if (e is null) return;
        db.DutyShifts.Remove(e);
        db.SaveChanges();
    }

    public int Count()
    {
        using var db = Create();
        return db.DutyShifts.Count();
    }

    private static DutyShift Map(DutyShiftEntity e) => new()
    {
        Id = e.Id,
        Role = e.Role,
        StartDate = e.StartDate,
        EndDate = e.EndDate,
        MemberId = e.MemberId,
        Notes = e.Notes
    };

    /// <summary>
    /// An empty id becomes a new Guid here; for example, a shift built without an Id is stored
    /// under a fresh one that the caller's object does not receive.
    /// </summary>
    private static DutyShiftEntity ToEntity(DutyShift s) => new()
    {
        Id = s.Id == Guid.Empty ? Guid.NewGuid() : s.Id,
        Role = s.Role,
        StartDate = s.StartDate,
        EndDate = s.EndDate,
        MemberId = s.MemberId,
        Notes = s.Notes
    };
}
