using System.Text.Json.Serialization;

namespace SARTraining.Core.Models;

/// <summary>
/// A resource the organization has, already typed — a tracking dog team, an engine,
/// a search group.
/// </summary>
public class TypedResource
{
    public Guid Id { get; set; } = Guid.NewGuid();

    /// <summary>What the organization calls it.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to NotTyped, so an untyped resource is the starting state, not an error.
    /// </summary>
    public NimsType Type { get; set; } = NimsType.NotTyped;

    /// <summary>The NIMS category the resource belongs to.</summary>
    public NimsCategory Category { get; set; }

    /// <summary>Personnel, equipment, supplies or a canine team.</summary>
    public NimsResourceKind Kind { get; set; }

    /// <summary>How many of it.</summary>
    public int Quantity { get; set; } = 1;

    /// <summary>How ready the resource is.</summary>
    public ResourceReadiness Readiness { get; set; }

    /// <summary>Who or what makes up the resource.</summary>
    public string Composition { get; set; } = string.Empty;

    /// <summary>What it can do, for matching during planning.</summary>
    public string CapabilitySummary { get; set; } = string.Empty;

    public string Notes { get; set; } = string.Empty;

    /// <summary>
    /// Archiving keeps the record; filtering is left to the caller.
    /// </summary>
    public bool IsArchived { get; set; }

    /// <summary>"Type 1" … "Type 4", or "Not typed".</summary>
    [JsonIgnore] public string TypeLabel => ResourceLabels.Type(Type);
    [JsonIgnore] public string CategoryLabel => ResourceLabels.Category(Category);
    /// <summary>
    /// Placeholder shown only when Name is blank or whitespace.
    /// </summary>
    [JsonIgnore] public string DisplayName => string.IsNullOrWhiteSpace(Name) ? "Unnamed resource" : Name;
}
