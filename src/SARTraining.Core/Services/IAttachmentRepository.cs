namespace SARTraining.Core.Services;

/// <summary>Persistence for <see cref="Attachment"/>s.</summary>
public interface IAttachmentRepository
{
    /// <summary>
    /// The metadata and the raw bytes are stored together in one call.
    /// </summary>
    void Add(Attachment meta, byte[] content);
    IReadOnlyList<Attachment> GetForOwner(string ownerType, Guid ownerId);
    /// <summary>
    /// Returns null when no content is stored for the id.
    /// </summary>
    byte[]? GetContent(Guid id);
    void Delete(Guid id);

    /// <summary>Number of attachments stored for the given record.</summary>
    int CountForOwner(string ownerType, Guid ownerId);

    /// <summary>Re-protects the stored attachments of every record of <paramref name="ownerType"/>.</summary>
    void ReprotectOwner(string ownerType);
}
