using SARTraining.Core.Models;

namespace SARTraining.App.Services;

/// <summary>Exports ICS forms (single or packet) to disk.</summary>
public interface IIcsFormExporter
{
    /// <summary>
    /// The kind selects which form is written for the given incident.
    /// </summary>
    void Export(IcsFormKind kind, Guid incidentId, string path);
    /// <summary>
    /// All kinds go into one file at path, in the order the sequence gives them.
    /// </summary>
    void ExportPacket(IEnumerable<IcsFormKind> kinds, Guid incidentId, string path);
}
