/*
 * Passes photo operations straight through to the photo repository. Each photo is identified by an
 * owner type string and an owner id, and storage behaviour, including what an upsert does with
 * null images, is left to the repository.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Photo CRUD — payload-only repository boundary, no Member coupling.</summary>
public class PhotoService : IPhotoService
{
    private readonly IPhotoRepository _repo;

    public PhotoService(IPhotoRepository repo) => _repo = repo;

    public void SetPhoto(string ownerType, Guid ownerId, string? contentType, byte[]? thumbnail, byte[]? fullImage)
        => _repo.Upsert(ownerType, ownerId, contentType, thumbnail, fullImage);

    public byte[]? GetFullImage(string ownerType, Guid ownerId) => _repo.GetFullImage(ownerType, ownerId);

    public IReadOnlyDictionary<Guid, byte[]> GetThumbnails(string ownerType) => _repo.GetThumbnails(ownerType);

    public bool HasPhoto(string ownerType, Guid ownerId) => _repo.Has(ownerType, ownerId);

    public void RemovePhoto(string ownerType, Guid ownerId) => _repo.Remove(ownerType, ownerId);
}
