namespace SARTraining.Core.Models;

/// <summary>
/// A document filed against a record (a member, a medical record, the team). The content is kept by
/// the repository; this is its description.
/// </summary>
public class Attachment
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string OwnerType { get; set; } = string.Empty;
    public Guid OwnerId { get; set; }
    public string FileName { get; set; } = string.Empty;
    public string ContentType { get; set; } = string.Empty;
    public long SizeBytes { get; set; }
    public string Category { get; set; } = string.Empty;
    public DateTime UploadedAtUtc { get; set; } = DateTime.UtcNow;
}
