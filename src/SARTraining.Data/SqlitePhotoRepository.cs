/*
 * Stores one photo per owner, where an owner is identified by the pair of owner type and owner id,
 * as a thumbnail plus a full image. Each method builds its own short-lived context from the stored
 * path, runs one query or change, and disposes it. No tracked entities survive between calls, and
 * callers need no particular call order.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqlitePhotoRepository(string dbPath) : IPhotoRepository
{
    private readonly string _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public void Upsert(string ownerType, Guid ownerId, string contentType, byte[] thumbnail, byte[] fullImage)
    {
        using var db = Create();
        // The lookup uses the owner pair rather than the photo Id. A second call for the same
        // owner overwrites the images in place and keeps the row's original Id.
        var existing = db.Photos.FirstOrDefault(p => p.OwnerType == ownerType && p.OwnerId == ownerId);
        if (existing is null)
        {
            db.Photos.Add(new PhotoEntity
            {
                Id = Guid.NewGuid(),
                OwnerType = ownerType,
                OwnerId = ownerId,
                ContentType = contentType,
                Thumbnail = thumbnail,
                FullImage = fullImage,
                UpdatedAtUtc = DateTime.UtcNow
            });
        }
        else
        {
            existing.ContentType = contentType;
            existing.Thumbnail = thumbnail;
            existing.FullImage = fullImage;
            existing.UpdatedAtUtc = DateTime.UtcNow;
        }
        // Both branches share this save. The existing row was loaded with tracking, so the
        // property edits above are written without an explicit Update call.
        db.SaveChanges();
    }

    public byte[]? GetFullImage(string ownerType, Guid ownerId)
    {
        using var db = Create();
        // Yields null when the owner has no photo, because FirstOrDefault over a byte-array
        // projection defaults to null.
        return db.Photos.AsNoTracking()
            .Where(p => p.OwnerType == ownerType && p.OwnerId == ownerId)
            .Select(p => p.FullImage)
            .FirstOrDefault();
    }

    public IReadOnlyDictionary<Guid, byte[]> GetThumbnails(string ownerType)
    {
        using var db = Create();
        // ToDictionary throws on a repeated OwnerId within one owner type. Upsert adds a row only
        // when no row already matches the pair.
        return db.Photos.AsNoTracking()
            .Where(p => p.OwnerType == ownerType)
            .Select(p => new { p.OwnerId, p.Thumbnail })
            .ToDictionary(x => x.OwnerId, x => x.Thumbnail);
    }

    public bool Has(string ownerType, Guid ownerId)
    {
        using var db = Create();
        return db.Photos.Any(p => p.OwnerType == ownerType && p.OwnerId == ownerId);
    }

    public void Remove(string ownerType, Guid ownerId)
    {
        using var db = Create();
        var existing = db.Photos.FirstOrDefault(p => p.OwnerType == ownerType && p.OwnerId == ownerId);
        // Removing a photo that does not exist is a silent no-op.
        if (existing is null) return;
        db.Photos.Remove(existing);
        db.SaveChanges();
    }
}
