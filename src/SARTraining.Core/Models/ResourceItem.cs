namespace SARTraining.Core.Models;

/// <summary>
/// A resource in the library — an SOP/policy PDF, a field guide, a quick-reference
/// card or a training support document. Catalogued by metadata only.
/// </summary>
public class ResourceItem
{
    /// <summary>
    /// Init-only with a fresh Guid, so the Id cannot be reassigned once the item is built.
    /// </summary>
    public Guid Id { get; init; } = Guid.NewGuid();

    public string Title { get; set; } = string.Empty;
    public ResourceKind Kind { get; set; }
    public string Description { get; set; } = string.Empty;

    /// <summary>What the file is — "PDF" by default.</summary>
    public string FileType { get; set; } = "PDF";

    /// <summary>
    /// Preformatted display text such as "2.4 MB"; not a byte count and never computed here.
    /// </summary>
    public string SizeLabel { get; set; } = string.Empty;

    /// <summary>A small badge glyph (emoji) shown on the tile.</summary>
    public string Glyph { get; set; } = "📄";

    /// <summary>When this entry was last updated.</summary>
    public DateTime UpdatedOn { get; set; }
}
