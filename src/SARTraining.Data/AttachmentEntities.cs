namespace SARTraining.Data;

/// <summary>A file attached to an owner named by OwnerType + OwnerId; the bytes are stored inline.</summary>
public class AttachmentEntity
{
    public Guid Id { get; set; }
    public string OwnerType { get; set; } = "";
    public Guid OwnerId { get; set; }
    public string FileName { get; set; } = "";
    public string ContentType { get; set; } = "";
    public long SizeBytes { get; set; }
    public string Category { get; set; } = "";
    public DateTime UploadedAtUtc { get; set; }
    public byte[] Content { get; set; } = [];
}

/// <summary>The single photo of an owner named by OwnerType + OwnerId (unique).</summary>
public class PhotoEntity
{
    public Guid Id { get; set; }
    public string OwnerType { get; set; } = "";
    public Guid OwnerId { get; set; }
    public string ContentType { get; set; } = "";
    public byte[] Thumbnail { get; set; } = [];
    public byte[] FullImage { get; set; } = [];
    public DateTime UpdatedAtUtc { get; set; }
}
