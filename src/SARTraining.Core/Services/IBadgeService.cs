namespace SARTraining.Core.Services;

public interface IBadgeService
{
    /// <summary>PNG bytes of a member's badge card — for display in the UI without touching the file system.</summary>
    byte[] RenderPng(Guid memberId);

    /// <summary>
    /// Writes the badge image to the given path.
    /// </summary>
    void ExportImage(Guid memberId, string path);
    /// <summary>
    /// Writes a single-page PDF badge to the given path.
    /// </summary>
    void ExportPdf(Guid memberId, string path);

    /// <summary>Multi-page PDF — one badge card per page, in the order given.</summary>
    void ExportRosterPdf(IEnumerable<Guid> memberIds, string path);

    /// <summary>PNG bytes of an animal's badge card.</summary>
    byte[] RenderAnimalPng(Guid animalId);

    /// <summary>
    /// Writes the animal's badge image to the given path.
    /// </summary>
    void ExportAnimalImage(Guid animalId, string path);
    void ExportAnimalPdf(Guid animalId, string path);
}
