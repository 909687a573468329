namespace SARTraining.Core.Models;

/// <summary>
/// Portable view of one fielded-call incident — the incident of record (number, times, location,
/// responders, narrative, notes, photos) carried as an exchange file.  Record + narrative, not layout
/// (each app renders its own).  Exported from the app a call was fielded in, imported back at HQ.
/// </summary>
public class FieldPacket
{
    /// <summary>Schema version — bumped on any breaking change so an importer declines a packet it can't read.</summary>
    public int SchemaVersion { get; set; } = 1;
    /// <summary>Always <c>"incident"</c> — routing key for the exchange file.</summary>
    public string Kind { get; set; } = "incident";
    /// <summary>
    /// Stamped at construction. On import, System.Text.Json overwrites it from the file, and a
    /// packet that lacks the field keeps the time it was read instead.
    /// </summary>
    public DateTime ExportedAtUtc { get; set; } = DateTime.UtcNow;
    /// <summary>Display name of who exported (stamped for the import audit).</summary>
    public string ExportedBy { get; set; } = string.Empty;

    public Guid IncidentId { get; set; }
    /// <summary>
    /// Number may be blank, and DisplayTitle then shows the title alone.
    /// </summary>
    public string Number { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public IncidentType Type { get; set; }
    public IncidentStatus Status { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime? CloseTime { get; set; }
    public string LocationName { get; set; } = string.Empty;
    /// <summary>
    /// Latitude and Longitude are each nullable on their own, so a position is only usable when
    /// both have values.
    /// </summary>
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public string RequestingAgency { get; set; } = string.Empty;
    public string SubjectInfo { get; set; } = string.Empty;
    public string Narrative { get; set; } = string.Empty;
    public string Outcome { get; set; } = string.Empty;
    public string Weather { get; set; } = string.Empty;

    /// <summary>Display-title line for a list row — "number · title", or just the title before a number
    /// is assigned.</summary>
    public string DisplayTitle => string.IsNullOrWhiteSpace(Number) ? Title : Number + " · " + Title;

    /// <summary>
    /// These start empty so a packet whose JSON omits the arrays still reads back as empty lists
    /// rather than null.
    /// </summary>
    public List<FieldPacketResponder> Responders { get; set; } = new();
    public List<FieldPacketPhoto> Photos { get; set; } = new();
}

/// <summary>One responder on a fielded incident.</summary>
public class FieldPacketResponder
{
    public Guid MemberId { get; set; }
    public string MemberName { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public DateTime? CheckInTime { get; set; }
    public DateTime? CheckOutTime { get; set; }
    /// <summary>Self-reported miles traveled on the call — optional, so an unreported call reads back as null.</summary>
    public double? Miles { get; set; }
}

/// <summary>A photo (path-of-last-contact, scene) with raw bytes inline — base64 in the JSON packet.
/// <see cref="Category"/> is the evidence kind (last-contact point, scene, eyewitness, other).</summary>
public class FieldPacketPhoto
{
    public string FileName { get; set; } = string.Empty;
    public string ContentType { get; set; } = string.Empty;
    /// <summary>Evidence category (LastContact / Scene / Eyewitness / Other); blank when not categorised.</summary>
    public string Category { get; set; } = string.Empty;
    /// <summary>
    /// Base64 grows the payload by a third: a 3,000,000-byte photo becomes 4,000,000 characters of
    /// JSON.
    /// </summary>
    public string ContentBase64 { get; set; } = string.Empty;
}

/// <summary>Clean result of applying a <see cref="FieldPacket"/> at HQ.</summary>
public record FieldImportResult(bool Created, string IncidentNumber, int Responders, int PhotosAdded, int PhotosSkipped);
