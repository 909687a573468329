using System.Text.Json.Serialization;

namespace SARTraining.Core.Models;

/// <summary>
/// A resource requested in support of an incident (or loose, when none is recorded),
/// tracked from request through to fulfillment and close.
/// </summary>
public class ResourceRequest
{
    public Guid Id { get; set; } = Guid.NewGuid();

    /// <summary>The incident this request supports, if any.</summary>
    public Guid? IncidentId { get; set; }

    /// <summary>The request number.</summary>
    public string Number { get; set; } = string.Empty;

    public string Item { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to NotTyped rather than the enum's zero member.
    /// </summary>
    public NimsType Type { get; set; } = NimsType.NotTyped;
    public NimsResourceKind Kind { get; set; }
    /// <summary>
    /// Defaults to one; nothing here rejects zero or negative quantities.
    /// </summary>
    public int Quantity { get; set; } = 1;

    /// <summary>Who asked for it.</summary>
    public string RequestedBy { get; set; } = string.Empty;

    /// <summary>Where it's to go — staging, a division, a base.</summary>
    public string DeliverTo { get; set; } = string.Empty;

    /// <summary>Where it will come from, once a source is known.</summary>
    public string Source { get; set; } = string.Empty;

    /// <summary>When it's needed on scene, if stated.</summary>
    public DateTime? NeededBy { get; set; }

    public RequestPriority Priority { get; set; }
    public RequestStatus Status { get; set; }

    public string Notes { get; set; } = string.Empty;
    /// <summary>
    /// Local time at construction; deserialization replaces it with the stored value.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.Now;

    /// <summary>Denormalised incident name for display (runtime only, not persisted).</summary>
    [JsonIgnore] public string IncidentName { get; set; } = string.Empty;

    [JsonIgnore] public string TypeLabel => ResourceLabels.Type(Type);
    /// <summary>
    /// Every status other than Filled, Cancelled and Unfilled counts as open, so a newly added status
    /// is open unless it is listed here.
    /// </summary>
    [JsonIgnore] public bool IsOpen => Status is not (RequestStatus.Filled or RequestStatus.Cancelled or RequestStatus.Unfilled);
    [JsonIgnore] public bool IsFilled => Status == RequestStatus.Filled;
    [JsonIgnore] public string DisplayItem => string.IsNullOrWhiteSpace(Item) ? "Unspecified resource" : Item;
}

/// <summary>Display labels for the NIMS enums.</summary>
public static class ResourceLabels
{
    /// <summary>
    /// Any value outside Type1 to Type4, including NotTyped and undefined casts, reads "Not typed".
    /// </summary>
    public static string Type(NimsType t) => t switch
    {
        NimsType.Type1 => "Type 1",
        NimsType.Type2 => "Type 2",
        NimsType.Type3 => "Type 3",
        NimsType.Type4 => "Type 4",
        _ => "Not typed",
    };

    /// <summary>
    /// Unlisted categories fall back to the enum member name, so new members show their raw
    /// identifier.
    /// </summary>
    public static string Category(NimsCategory c) => c switch
    {
        NimsCategory.SearchAndRescue => "Search & Rescue",
        NimsCategory.LawEnforcement => "Law Enforcement",
        NimsCategory.FireHazmat => "Fire / HazMat",
        _ => c.ToString(),
    };
}
