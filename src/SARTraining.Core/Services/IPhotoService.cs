namespace SARTraining.Core.Services;

/// <summary>
/// Photo set/replace/remove shared by every caller that owns a photo, so the
/// logic lives in one place.
/// </summary>
public interface IPhotoService
{
    /// <summary>
    /// Replaces any photo this owner already has.
    /// </summary>
    void SetPhoto(string ownerType, Guid ownerId, string contentType, byte[] thumbnail, byte[] fullImage);
    byte[]? GetFullImage(string ownerType, Guid ownerId);
    IReadOnlyDictionary<Guid, byte[]> GetThumbnails(string ownerType);
    /// <summary>
    /// A cheap existence check, so callers need not load the full image.
    /// </summary>
    bool HasPhoto(string ownerType, Guid ownerId);
    void RemovePhoto(string ownerType, Guid ownerId);
}
