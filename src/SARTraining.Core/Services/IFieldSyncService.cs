using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Builds and imports offline field-sync packets for one incident; the file is
/// the whole transport.
/// </summary>
public interface IFieldSyncService
{
    /// <summary>File extension a packet is written with.</summary>
    string FileExtension { get; }

    /// <summary>
    /// exportedBy is optional and defaults to an empty string.
    /// </summary>
    FieldPacket BuildPacket(Guid incidentId, string exportedBy = "");

    /// <summary>
    /// The output of ToJson is the whole packet file, so anything it leaves out cannot reach the
    /// field.
    /// </summary>
    string ToJson(FieldPacket packet);

    /// <summary>
    /// Returns null when the text cannot be read as a packet, so callers must check before calling
    /// Import.
    /// </summary>
    FieldPacket? FromJson(string json);

    /// <summary>Pulls a packet's new work into the live incident board.</summary>
    FieldImportResult Import(FieldPacket packet);
}
