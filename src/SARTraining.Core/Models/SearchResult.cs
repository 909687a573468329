namespace SARTraining.Core.Models;

/// <summary>One hit of the global search, naming the record it opens.</summary>
public class SearchResult
{
    /// <summary>Record kind, e.g. "Member", "Gear", "Incident".</summary>
    public string Type { get; set; } = string.Empty;
    public Guid Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Subtitle { get; set; } = string.Empty;
}
