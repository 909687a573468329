/*
 * Stores credentials for any owner kind in one table, keyed by an OwnerType string plus OwnerId,
 * and opens and disposes a SarDbContext in each method. Reads are untracked and are mapped after
 * ToList. GetAllWithExpiry returns rows that have an ExpiresOn value, across all owners. Add
 * always inserts, while Update changes only a row that already exists.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

/// <summary>
/// EF Core credential storage (*.sartrain/app.db): EF context per method, manual
/// entity ↔ model mapping, AsNoTracking on reads. String ownership (OwnerType + OwnerId)
/// lets different owner kinds share the same table.
/// </summary>
public class SqliteCredentialRepository : ICredentialRepository
{
    private readonly string _dbPath;

    public SqliteCredentialRepository(string dbPath) => _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<Credential> GetForOwner(string ownerType, Guid ownerId)
    {
        using var db = Create();
        var list = db.Credentials.AsNoTracking()
            .Where(c => c.OwnerType == ownerType && c.OwnerId == ownerId)
            .ToList();
        // Map runs after the query is materialized, so it is not translated to SQL.
        return list.Select(Map).ToList();
    }

    public IReadOnlyList<Credential> GetAllWithExpiry()
    {
        // All certifications that have an expiry date, across all owners.
        using var db = Create();
        // The null test runs in the database, so credentials without an expiry are never loaded.
        var list = db.Credentials.AsNoTracking()
            .Where(c => c.ExpiresOn != null)
            .ToList();
        return list.Select(Map).ToList();
    }

    public void Add(Credential c)
    {
        using var db = Create();
        // ToEntity swaps a Guid.Empty id for a new Guid, and the caller's Credential keeps the
        // empty id.
        db.Credentials.Add(ToEntity(c));
        db.SaveChanges();
    }

    public void Update(Credential c)
    {
        using var db = Create();
        var e = db.Credentials.FirstOrDefault(x => x.Id == c.Id);
        // For an unknown id the method returns without saving and without signalling.
        if (e is null) return;
        // Only the name, issuer, dates and notes change; Id, OwnerType and OwnerId keep their
        // stored values, so Update cannot move a credential to another owner.
        e.Name = c.Name;
        e.IssuingBody = c.IssuingBody;
        e.IssuedOn = c.IssuedOn;
        e.ExpiresOn = c.ExpiresOn;
        e.Notes = c.Notes;
        db.SaveChanges();
    }

    public void Delete(Guid id)
    {
        using var db = Create();
        var e = db.Credentials.FirstOrDefault(x => x.Id == id);
        // Deleting an id that is not present does nothing.
        if (e is null) return;
        db.Credentials.Remove(e);
        db.SaveChanges();
    }

    private static Credential Map(CredentialEntity e) => new()
    {
        Id = e.Id,
        OwnerType = e.OwnerType,
        OwnerId = e.OwnerId,
        Name = e.Name,
        IssuingBody = e.IssuingBody,
        IssuedOn = e.IssuedOn,
        ExpiresOn = e.ExpiresOn,
        Notes = e.Notes
    };

    private static CredentialEntity ToEntity(Credential c) => new()
    {
        Id = c.Id == Guid.Empty ? Guid.NewGuid() : c.Id,
        OwnerType = c.OwnerType,
        OwnerId = c.OwnerId,
        Name = c.Name,
        IssuingBody = c.IssuingBody,
        IssuedOn = c.IssuedOn,
        ExpiresOn = c.ExpiresOn,
        Notes = c.Notes
    };
}
