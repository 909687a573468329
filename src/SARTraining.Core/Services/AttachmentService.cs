/*
 * Attaches files to any record, identified by an owner-type string and an id. The service builds
 * the metadata and hands it to the repository together with the file bytes. Reads, deletes and
 * counts pass straight through to the repository.
 */
using SARTraining.Core.Models;
using System.IO;

namespace SARTraining.Core.Services;

/// <summary>File attachments against any record.</summary>
public class AttachmentService : IAttachmentService
{
    private readonly IAttachmentRepository _repo;

    public AttachmentService(IAttachmentRepository repo)
    {
        _repo = repo;
    }

    public IReadOnlyList<Attachment> GetForOwner(string ownerType, Guid ownerId) =>
        _repo.GetForOwner(ownerType, ownerId);

    public Attachment Add(string ownerType, Guid ownerId, string fileName, byte[] content, string category = "")
    {
        // Only the file name is kept, and the "content type" is the lowercased extension:
        // "C:\docs\Report.PDF" is stored as "Report.PDF" with ".pdf". A name with no extension
        // gets an empty type.
        var attachment = new Attachment
        {
            OwnerType = ownerType,
            OwnerId = ownerId,
            FileName = Path.GetFileName(fileName),
            ContentType = Path.GetExtension(fileName).ToLowerInvariant(),
            SizeBytes = content.Length,
            Category = category,
            UploadedAtUtc = DateTime.UtcNow,
        };
        // Metadata and bytes are passed in one call, and the returned attachment is the same
        // object given to the repository.
        _repo.Add(attachment, content);
        return attachment;
    }

    public byte[]? GetContent(Guid id) => _repo.GetContent(id);

    public void Delete(Guid id) => _repo.Delete(id);

    public int CountForOwner(string ownerType, Guid ownerId) =>
        _repo.CountForOwner(ownerType, ownerId);
}
