/*
 * Keeps one JSON document per member in MedicalRecords and encrypts it through the IPhiProtector
 * when the protector is unlocked. Upsert serializes the whole record, protects it when possible,
 * and inserts or replaces the row keyed by MemberId. Reads go through Map, which decrypts payloads
 * the protector recognises as encrypted and turns any unreadable row into null. GetAll therefore
 * returns only readable records, while Count counts every row.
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

public class SqliteMedicalRepository : IMedicalRepository
{
    /// <summary>
    /// Enums are stored as their names and null properties are left out. Reads use the same
    /// options, so those names parse back.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _dbPath;
    /// <summary>
    /// The protector decides whether writes are encrypted and how each stored payload is read.
    /// </summary>
    private readonly IPhiProtector _phi;

    public SqliteMedicalRepository(string dbPath, IPhiProtector phi)
    {
        _dbPath = dbPath;
        _phi = phi;
    }

    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<MedicalRecord> GetAll()
    {
        using var db = Create();
        var rows = db.MedicalRecords.AsNoTracking().ToList();
        // Rows that are blank, cannot be decrypted or fail to parse are dropped, so the list can
        // be shorter than Count().
        return rows.Select(Map).Where(m => m != null).Select(m => m!).ToList();
    }

    public MedicalRecord? GetForMember(Guid memberId)
    {
        using var db = Create();
        // This returns null both when the member has no row and when the row cannot be read.
        var e = db.MedicalRecords.AsNoTracking().FirstOrDefault(r => r.MemberId == memberId);
        return e == null ? null : Map(e);
    }

    public void Upsert(MedicalRecord record)
    {
        // Refuse to write while encryption is configured but locked, so we never persist
        // half-unprotected data. (When no encryption is configured, plaintext is allowed.)
        if (_phi.IsConfigured && !_phi.IsUnlocked)
        {
            throw new InvalidOperationException("Medical data is locked. Unlock before saving.");
        }

        var plain = JsonSerializer.Serialize(record, JsonOptions);
        // Protect runs only when the protector reports unlocked; otherwise the plain JSON is
        // stored as it is.
        var json = _phi.IsUnlocked ? _phi.Protect(plain) : plain;

        using var db = Create();
        // The lookup is tracked, so assigning Json on an existing row is saved as an update.
        var e = db.MedicalRecords.FirstOrDefault(r => r.MemberId == record.MemberId);
        if (e == null)
        {
            db.MedicalRecords.Add(new MedicalRecordEntity { MemberId = record.MemberId, Json = json });
        }
        else
        {
            e.Json = json;
        }
        db.SaveChanges();
    }

    public void Delete(Guid memberId)
    {
        using var db = Create();
        var e = db.MedicalRecords.FirstOrDefault(r => r.MemberId == memberId);
        if (e == null) return;
        db.MedicalRecords.Remove(e);
        db.SaveChanges();
    }

    public int Count()
    {
        using var db = Create();
        // This counts every row, including rows Map would reject.
        return db.MedicalRecords.Count();
    }

    // Returns null if an encrypted row can't be decrypted or the payload can't be read.
    private MedicalRecord? Map(MedicalRecordEntity e)
    {
        if (string.IsNullOrWhiteSpace(e.Json)) return null;
        var payload = e.Json;
        // Only payloads the protector flags as encrypted are decrypted, so plaintext rows still
        // load as they are.
        if (_phi.IsEncrypted(payload))
        {
            var dec = _phi.Unprotect(payload);
            if (dec == null) return null; // locked
            payload = dec;
        }
        try
        {
            var record = JsonSerializer.Deserialize<MedicalRecord>(payload, JsonOptions);
            // The MemberId column overrides whatever id the JSON contains.
            if (record != null) record.MemberId = e.MemberId;
            return record;
        }
        catch
        {
            // A parse failure gives null instead of throwing, so one bad row does not break
            // GetAll.
            return null;
        }
    }
}
