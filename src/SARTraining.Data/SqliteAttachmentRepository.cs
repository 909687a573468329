/*
 * Stores attachment metadata and file bytes together in one table row, and opens a fresh
 * SarDbContext for each call. Rows whose owner type is "Medical" go through IPhiProtector. Add
 * encrypts their bytes and file name when the protector is unlocked, ReprotectOwner later encrypts
 * such rows that are still plain, and reads decrypt on the way out. GetForOwner lists metadata
 * without loading any bytes, and GetContent fetches the bytes for a single id.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

/// <summary>
/// EF Core attachment storage (*.sartrain/app.db). File bytes are stored in the owner row (BLOB).
///
/// PHI: documents tied to an identifiable person (OwnerType == "Medical") encrypt their
/// bytes and file name at rest via IPhiProtector once the workspace is unlocked.
/// </summary>
public class SqliteAttachmentRepository : IAttachmentRepository
{
    /// <summary>
    /// The owner type whose rows are encrypted; ShouldEncrypt compares against it with exact,
    /// case-sensitive string equality.
    /// </summary>
    private const string PhiOwnerType = "Medical";

    private readonly string _dbPath;
    private readonly IPhiProtector _phi;

    public SqliteAttachmentRepository(string dbPath, IPhiProtector phi)
    {
        _dbPath = dbPath;
        _phi = phi;
    }

    private SarDbContext Create() => new(_dbPath);

    private bool ShouldEncrypt(string ownerType) => ownerType == PhiOwnerType;

    public void Add(Attachment meta, byte[] content)
    {
        string storedName = meta.FileName;
        byte[] storedContent = content;

        if (ShouldEncrypt(meta.OwnerType))
        {
            // A protector that is configured but locked refuses the write rather than storing
            // plain bytes; if it reports neither configured nor unlocked, both checks pass through
            // and the file is stored as given.
            if (_phi.IsConfigured && !_phi.IsUnlocked)
                throw new InvalidOperationException(
                    "Medical data is locked. Unlock before attaching files.");

            if (_phi.IsUnlocked)
            {
                storedContent = _phi.ProtectBytes(content);
                storedName = _phi.Protect(storedName);
            }
        }

        using var db = Create();
        // An empty Id gets a new Guid here, but the caller's meta object keeps Guid.Empty, so this
        // call does not tell the caller the stored id.
        db.Attachments.Add(new AttachmentEntity
        {
            Id = meta.Id == Guid.Empty ? Guid.NewGuid() : meta.Id,
            OwnerType = meta.OwnerType,
            OwnerId = meta.OwnerId,
            FileName = storedName,
            ContentType = meta.ContentType,
            SizeBytes = meta.SizeBytes,
            Category = meta.Category,
            UploadedAtUtc = meta.UploadedAtUtc,
            Content = storedContent
        });
        db.SaveChanges();
    }

    public IReadOnlyList<Attachment> GetForOwner(string ownerType, Guid ownerId)
    {
        using var db = Create();
        // Content is left out of the projection so the BLOBs are never read. The second Select
        // runs after ToList because DisplayFileName calls the protector in memory, which the
        // database query cannot do. Newest uploads come first.
        return db.Attachments.AsNoTracking()
            .Where(a => a.OwnerType == ownerType && a.OwnerId == ownerId)
            .OrderByDescending(a => a.UploadedAtUtc)
            .Select(a => new { a.Id, a.OwnerType, a.OwnerId, a.FileName, a.ContentType, a.SizeBytes, a.Category, a.UploadedAtUtc })
            .ToList()
            .Select(a => new Attachment
            {
                Id = a.Id,
                OwnerType = a.OwnerType,
                OwnerId = a.OwnerId,
                FileName = DisplayFileName(a.FileName),
                ContentType = a.ContentType,
                SizeBytes = a.SizeBytes,
                Category = a.Category,
                UploadedAtUtc = a.UploadedAtUtc
            })
            .ToList();
    }

    public byte[]? GetContent(Guid id)
    {
        using var db = Create();
        var bytes = db.Attachments.AsNoTracking()
            .Where(a => a.Id == id)
            .Select(a => a.Content)
            .FirstOrDefault();

        if (bytes is null) return null;
        // Decryption is chosen by inspecting the bytes, not by owner type, so plain rows stored
        // before protection was set up come back unchanged.
        return _phi.IsEncryptedBytes(bytes) ? _phi.UnprotectBytes(bytes) : bytes;
    }

    public void Delete(Guid id)
    {
        using var db = Create();
        var e = db.Attachments.FirstOrDefault(a => a.Id == id);
        if (e is null) return;
        db.Attachments.Remove(e);
        db.SaveChanges();
    }

    public int CountForOwner(string ownerType, Guid ownerId)
    {
        using var db = Create();
        return db.Attachments.Count(a => a.OwnerType == ownerType && a.OwnerId == ownerId);
    }

    public void ReprotectOwner(string ownerType)
    {
        // Has no effect for non-medical owner types or while locked, so it can be called again
        // once the workspace is unlocked.
        if (!ShouldEncrypt(ownerType) || !_phi.IsUnlocked) return;

        using var db = Create();
        var rows = db.Attachments.Where(a => a.OwnerType == ownerType).ToList();
        var changed = false;

        foreach (var entity in rows)
        {
            // Rows whose bytes are already encrypted are skipped, so a rerun does not encrypt
            // twice; the file name is checked separately and encrypted only if it is still plain.
            if (!_phi.IsEncryptedBytes(entity.Content))
            {
                entity.Content = _phi.ProtectBytes(entity.Content);
                if (!_phi.IsEncrypted(entity.FileName))
                    entity.FileName = _phi.Protect(entity.FileName);
                changed = true;
            }
        }

        // SaveChanges is skipped when every row was already encrypted.
        if (changed)
            db.SaveChanges();
    }

    private string DisplayFileName(string stored)
    {
        if (!_phi.IsEncrypted(stored)) return stored;
        // An encrypted name that Unprotect cannot decrypt (it returns null) is shown as "[locked]"
        // rather than as ciphertext.
        return _phi.Unprotect(stored) ?? "[locked]";
    }
}
