namespace SARTraining.Core.Services;

/// <summary>
/// Attachments/documents vault: training certificates, incident reports, insurance documents,
/// maintenance records, etc., stored against a member or animal record.
/// </summary>
public interface IAttachmentService
{
    /// <summary>Every attachment related to the given record.</summary>
    IReadOnlyList<Attachment> GetForOwner(string ownerType, Guid ownerId);

    /// <summary>
    /// Stores a new attachment related to <paramref name="ownerType"/> / <paramref name="ownerId"/>.
    /// </summary>
    Attachment Add(string ownerType, Guid ownerId, string fileName, byte[] content, string category = "");

    /// <summary>Raw bytes of an attachment, for opening/exporting the original document.</summary>
    byte[]? GetContent(Guid id);

    /// <summary>
    /// Removes the attachment by id.
    /// </summary>
    void Delete(Guid id);
    /// <summary>
    /// Gives the same count as the repository's CountForOwner.
    /// </summary>
    int CountForOwner(string ownerType, Guid ownerId);
}
