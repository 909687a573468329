namespace SARTraining.Core.Models;

/// <summary>
/// A dated block of (un)availability for a member or an animal, from <see cref="StartDate"/> to
/// <see cref="EndDate"/> inclusive, compared by calendar day.
/// </summary>
public class AvailabilityEntry
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string OwnerType { get; set; } = string.Empty;
    public Guid OwnerId { get; set; }

    /// <summary>Owner's display name, resolved on read (runtime only).</summary>
    public string? OwnerName { get; set; }
    public DateTime StartDate { get; set; } = DateTime.Today;
    public DateTime EndDate { get; set; } = DateTime.Today;
    public AvailabilityKind Kind { get; set; }
    public string? Note { get; set; }

    /// <summary>True for the kinds that rule the owner out; Limited and Available do not.</summary>
    public bool IsBlocking => Kind is not (AvailabilityKind.Limited or AvailabilityKind.Available);

    /// <summary>True when the date's day falls within the entry.</summary>
    public bool Covers(DateTime date) => date.Date >= StartDate.Date && date.Date <= EndDate.Date;

    /// <summary>"12 May" for a one-day entry, otherwise "12 May – 19 May".</summary>
    public string DateRangeLabel => StartDate.Date == EndDate.Date
        ? StartDate.ToString("d MMM")
        : $"{StartDate:d MMM} – {EndDate:d MMM}";
}
