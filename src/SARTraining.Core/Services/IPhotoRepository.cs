using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Persistence boundary for owner photos, stored as a thumbnail plus a
/// full-resolution image. Thumbnails load per owner type in one call
/// (<c>GetThumbnails</c>); full images load one at a time (<c>GetFullImage</c>).
/// </summary>
public interface IPhotoRepository
{
    /// <summary>
    /// The thumbnail and full image are written together, so they always belong to the same photo.
    /// </summary>
    void Upsert(string ownerType, Guid ownerId, string contentType, byte[] thumbnail, byte[] fullImage);

    /// <summary>The full-resolution image for one owner; null if none has been set.</summary>
    byte[]? GetFullImage(string ownerType, Guid ownerId);

    /// <summary>Every thumbnail of one owner type, keyed by owner id.</summary>
    IReadOnlyDictionary<Guid, byte[]> GetThumbnails(string ownerType);

    /// <summary>Existence check for one owner's photo.</summary>
    bool Has(string ownerType, Guid ownerId);

    /// <summary>
    /// Removes both the thumbnail and the full image for this owner.
    /// </summary>
    void Remove(string ownerType, Guid ownerId);
}
