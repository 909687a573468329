/*
 * Stores members and their qualifications in SQLite and converts between MemberEntity rows and
 * Member models, with status and availability kept as integers. Every call creates and disposes
 * its own SarDbContext, so returned models are detached. Reads load qualifications eagerly and
 * hide archived members unless includeArchived is set, and Count hides them too. Update copies
 * each scalar field onto the tracked row and rebuilds the qualification rows. Archive only sets
 * the flag, so GetById still finds archived members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteMemberRepository : IMemberRepository
{
    private readonly string _dbPath;
    public SqliteMemberRepository(string dbPath) => _dbPath = dbPath;
    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<Member> GetAll(bool includeArchived = false)
    {
        using var db = Create();
        // Without the Include, Map would see an empty qualification list.
        IQueryable<MemberEntity> q = db.Members.AsNoTracking().Include(m => m.Qualifications);
        if (!includeArchived) q = q.Where(m => !m.IsArchived);
        // The query runs at the first ToList, and mapping then happens in memory.
        return q.ToList().Select(Map).ToList();
    }

    public Member? GetById(Guid id)
    {
        using var db = Create();
        var e = db.Members.AsNoTracking().Include(m => m.Qualifications).FirstOrDefault(m => m.Id == id);
        return e == null ? null : Map(e);
    }

    public int Count()
    {
        using var db = Create();
        // The count is done in SQL and leaves out archived members, matching GetAll() but not
        // GetAll(true).
        return db.Members.Count(m => !m.IsArchived);
    }

    public void Add(Member m)
    {
        using var db = Create();
        // ToEntity keeps the member's Id and any non-empty qualification ids. Empty ones get new
        // Guids.
        db.Members.Add(ToEntity(m));
        db.SaveChanges();
    }

    public void Update(Member m)
    {
        using var db = Create();
        // The row is tracked so the assignments are saved. Qualifications are loaded so
        // RemoveRange can delete them.
        var e = db.Members.Include(x => x.Qualifications).FirstOrDefault(x => x.Id == m.Id);
        // An unknown id is ignored silently; Update never inserts.
        if (e == null) return;
        e.FirstName = m.FirstName; e.LastName = m.LastName; e.Phone = m.Phone; e.Email = m.Email;
        e.Address = m.Address; e.Address2 = m.Address2; e.City = m.City; e.State = m.State; e.PostalCode = m.PostalCode;
        e.EmergencyContactName = m.EmergencyContactName; e.EmergencyContactPhone = m.EmergencyContactPhone;
        e.JoinDate = m.JoinDate; e.Status = (int)m.Status; e.Availability = (int)m.Availability;
        e.Positions = m.Positions; e.AccountId = m.AccountId; e.IsArchived = m.IsArchived;

        // Replace qualifications wholesale.
        db.MemberQualifications.RemoveRange(e.Qualifications);
        // Every qualification gets a new Id, because reusing an id would put a deleted entity and
        // an added one with the same key into one context. Qualification ids therefore change on
        // every Update.
        foreach (var q in m.Qualifications)
            db.MemberQualifications.Add(ToQualEntity(m.Id, q, forceNewId: true));
        db.SaveChanges();
    }

    public void Archive(Guid id)
    {
        using var db = Create();
        // Archiving is a soft delete. Qualifications are not loaded because only the flag changes.
        var e = db.Members.FirstOrDefault(x => x.Id == id);
        if (e == null) return;
        e.IsArchived = true;
        db.SaveChanges();
    }

    /// <summary>
    /// The stored integers are cast back to MemberStatus and AvailabilityStatus. An unmatched value
    /// still casts without error.
    /// </summary>
    private static Member Map(MemberEntity e) => new()
    {
        Id = e.Id, FirstName = e.FirstName, LastName = e.LastName, Phone = e.Phone, Email = e.Email,
        Address = e.Address, Address2 = e.Address2, City = e.City, State = e.State, PostalCode = e.PostalCode,
        EmergencyContactName = e.EmergencyContactName, EmergencyContactPhone = e.EmergencyContactPhone,
        JoinDate = e.JoinDate, Status = (MemberStatus)e.Status, Availability = (AvailabilityStatus)e.Availability,
        Positions = e.Positions, AccountId = e.AccountId, IsArchived = e.IsArchived,
        Qualifications = e.Qualifications.Select(q => new MemberQualification
        { Id = q.Id, Name = q.Name, IssuingBody = q.IssuingBody, IssuedOn = q.IssuedOn, ExpiresOn = q.ExpiresOn }).ToList()
    };

    private static MemberEntity ToEntity(Member m) => new()
    {
        Id = m.Id, FirstName = m.FirstName, LastName = m.LastName, Phone = m.Phone, Email = m.Email,
        Address = m.Address, Address2 = m.Address2, City = m.City, State = m.State, PostalCode = m.PostalCode,
        EmergencyContactName = m.EmergencyContactName, EmergencyContactPhone = m.EmergencyContactPhone,
        JoinDate = m.JoinDate, Status = (int)m.Status, Availability = (int)m.Availability,
        Positions = m.Positions, AccountId = m.AccountId, IsArchived = m.IsArchived,
        Qualifications = m.Qualifications.Select(q => ToQualEntity(m.Id, q)).ToList()
    };

    /// <summary>
    /// With forceNewId false, Id Guid.Empty becomes Guid.NewGuid() and any other Id is kept; with
    /// true, a new Guid is always used.
    /// </summary>
    private static MemberQualificationEntity ToQualEntity(Guid memberId, MemberQualification q, bool forceNewId = false) => new()
    {
        Id = (forceNewId || q.Id == Guid.Empty) ? Guid.NewGuid() : q.Id,
        MemberId = memberId, Name = q.Name, IssuingBody = q.IssuingBody, IssuedOn = q.IssuedOn, ExpiresOn = q.ExpiresOn
    };
}
