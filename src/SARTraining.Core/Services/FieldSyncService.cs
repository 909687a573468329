/*
 * Moves a single incident between installations as a self-contained JSON packet with its photos
 * embedded as Base64. BuildPacket snapshots the incident, its responders and each photo attachment
 * that has content. ToJson and FromJson handle the text form. Import upserts the incident under
 * the packet's own id, replacing its fields and responder list, then adds photos whose file names
 * are not already attached. Import saves the incident before adding photos and reports counts of
 * responders, photos added and photos skipped.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <inheritdoc />
public class FieldSyncService : IFieldSyncService
{
    /// <summary>Attachment owner type for incident photos.</summary>
    private const string PhotoOwnerType = "IncidentPhoto";
    /// <summary>
    /// Lower-case extension list that HasImageExt matches the content type against.
    /// </summary>
    private static readonly string[] ImageExtensions = [".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp"];

    /// <summary>
    /// Indented output, null properties omitted and enums written as names; the same options are
    /// used for reading so enum names round-trip.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly IIncidentService _incidents;
    private readonly IAttachmentService _attachments;

    public FieldSyncService(IIncidentService incidents, IAttachmentService attachments)
    {
        _incidents = incidents;
        _attachments = attachments;
    }

    /// <inheritdoc />
    public string FileExtension => ".r712pkt";

    /// <inheritdoc />
    public FieldPacket BuildPacket(Guid incidentId, string exportedBy = "")
    {
        // Export needs an existing incident; an unknown id throws rather than producing an empty
        // packet.
        var incident = _incidents.GetIncident(incidentId)
                       ?? throw new InvalidOperationException($"Incident {incidentId} not found.");

        var photos = new List<FieldPacketPhoto>();
        foreach (var a in _attachments.GetForOwner(PhotoOwnerType, incidentId))
        {
            // Attachments whose content comes back null are left out of the packet instead of
            // failing the export.
            var bytes = _attachments.GetContent(a.Id);
            if (bytes == null) continue;
            photos.Add(new FieldPacketPhoto
            {
                FileName = a.FileName,
                ContentType = a.ContentType,
                Category = a.Category,
                ContentBase64 = Convert.ToBase64String(bytes)
            });
        }

        return new FieldPacket
        {
            ExportedAtUtc = DateTime.UtcNow,
            ExportedBy = exportedBy,
            IncidentId = incident.Id,
            Number = incident.Number,
            Title = incident.Title,
            Type = incident.Type,
            Status = incident.Status,
            StartTime = incident.StartTime,
            CloseTime = incident.CloseTime,
            LocationName = incident.LocationName,
            Latitude = incident.Latitude,
            Longitude = incident.Longitude,
            RequestingAgency = incident.RequestingAgency,
            SubjectInfo = incident.SubjectInfo,
            Narrative = incident.Narrative,
            Outcome = incident.Outcome,
            Weather = incident.Weather,
            Responders = incident.Responders.Select(r => new FieldPacketResponder
            {
                MemberId = r.MemberId,
                MemberName = r.MemberName ?? string.Empty,
                Role = r.Role,
                CheckInTime = r.CheckInTime,
                CheckOutTime = r.CheckOutTime,
                Miles = r.Miles
            }).ToList(),
            Photos = photos
        };
    }

    /// <inheritdoc />
    public string ToJson(FieldPacket packet) => JsonSerializer.Serialize(packet, JsonOptions);

    /// <inheritdoc />
    public FieldPacket? FromJson(string json)
    {
        // Any deserialization failure is reported as null rather than an exception; a JSON literal
        // null also yields null.
        try
        {
            return JsonSerializer.Deserialize<FieldPacket>(json, JsonOptions);
        }
        catch
        {
            return null;
        }
    }

    /// <inheritdoc />
    public FieldImportResult Import(FieldPacket packet)
    {
        // The packet's incident id is reused, so importing into a store that already has it
        // updates that incident instead of creating a copy.
        var existing = _incidents.GetIncident(packet.IncidentId);
        var incidentCreated = existing == null;

        var incident = existing ?? new Incident { Id = packet.IncidentId };
        incident.Number = packet.Number;
        incident.Title = packet.Title;
        incident.Type = packet.Type;
        incident.Status = packet.Status;
        incident.StartTime = packet.StartTime;
        incident.CloseTime = packet.CloseTime;
        incident.LocationName = packet.LocationName;
        incident.Latitude = packet.Latitude;
        incident.Longitude = packet.Longitude;
        incident.RequestingAgency = packet.RequestingAgency;
        incident.SubjectInfo = packet.SubjectInfo;
        incident.Narrative = packet.Narrative;
        incident.Outcome = packet.Outcome;
        incident.Weather = packet.Weather;
        // The responder list is replaced outright, and names are not carried over, only member ids
        // and times.
        incident.Responders = packet.Responders.Select(r => new IncidentResponder
        {
            MemberId = r.MemberId,
            Role = r.Role,
            CheckInTime = r.CheckInTime,
            CheckOutTime = r.CheckOutTime,
            Miles = r.Miles
        }).ToList();

        // Saved before photos so attachments are added against an incident that already exists,
        // and a photo failure cannot undo the incident update.
        _incidents.Save(incident);

        // Photos: skip ones already present (same file name) so re-importing is
        // idempotent.
        var present = _attachments.GetForOwner(PhotoOwnerType, packet.IncidentId)
                                  .Select(a => a.FileName)
                                  .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Photos already present count as skipped, as do any whose Base64 decode or add throws.
        int added = 0, skipped = 0;
        foreach (var p in packet.Photos)
        {
            if (present.Contains(p.FileName)) { skipped++; continue; }
            try
            {
                // A file name without an extension takes the content type when
                // that is a known image extension.
                string fileName = string.IsNullOrWhiteSpace(Path.GetExtension(p.FileName)) && HasImageExt(p.ContentType)
                    ? p.FileName + p.ContentType
                    : p.FileName;
                // An empty or whitespace category falls back to "Photo".
                _attachments.Add(PhotoOwnerType, packet.IncidentId, fileName,
                    Convert.FromBase64String(p.ContentBase64), string.IsNullOrWhiteSpace(p.Category) ? "Photo" : p.Category);
                added++;
            }
            catch { skipped++; }
        }

        // The responder count is taken from the list just replaced, so it equals the packet's
        // responder count.
        return new FieldImportResult(incidentCreated, incident.Number, incident.Responders.Count, added, skipped);
    }

    /// <summary>True when <paramref name="contentType"/> is a known image extension.</summary>
    private static bool HasImageExt(string contentType)
        => Array.Exists(ImageExtensions, e => e == contentType.ToLowerInvariant());
}
