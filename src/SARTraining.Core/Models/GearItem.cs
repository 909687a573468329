namespace SARTraining.Core.Models;

/// <summary>
/// One piece of operational gear/equipment the team owns or manages (tent, stretcher, throwbag, generator,
/// radio, etc.).  Trackable individually — condition, where + who it's assigned to, purchase cost and
/// date — with an optional photo.
/// </summary>
public class GearItem
{
    public Guid Id { get; init; } = Guid.NewGuid();

    public string Name { get; set; } = string.Empty;

    /// <summary>Free-text category.</summary>
    public string Category { get; set; } = string.Empty;

    /// <summary>Make/model — not "model number" specifically, since this covers non-serialized gear too.</summary>
    public string MakeModel { get; set; } = string.Empty;

    public string AssetTag { get; set; } = string.Empty;

    public GearStatus Status { get; set; } = GearStatus.Available;
    public GearCondition Condition { get; set; } = GearCondition.Good;

    /// <summary>Free-text location (where the item physically is — a vault, locker, truck bed).</summary>
    public string Location { get; set; } = string.Empty;

    public DateTime? PurchaseDate { get; set; }
    public decimal? PurchaseCost { get; set; }

    /// <summary>The member the item is assigned to; <see cref="AssignedToName"/> caches that member's
    /// display name so a list can show who holds an item.</summary>
    public Guid? AssignedToMemberId { get; set; }
    public string? AssignedToName { get; set; }

    public string Notes { get; set; } = string.Empty;

    public byte[]? PhotoThumbnail { get; set; }

    /// <summary>Blank = no recurring service on this item; otherwise days between scheduled services.
    /// Drives <see cref="NextServiceDue"/>/<see cref="MaintenanceStatus"/>.</summary>
    public int? ServiceIntervalDays { get; set; }
    /// <summary>Date of the last service.</summary>
    public DateTime? LastServicedOn { get; set; }
    public List<MaintenanceRecord> MaintenanceHistory { get; set; } = new();

    /// <summary>
    /// Archiving doesn't change MaintenanceStatus, so an archived item with a lapsed interval still
    /// reads Overdue.
    /// </summary>
    public bool IsArchived { get; set; }

    /// <summary>"Name · Make/Model" — the single-line display title the equipment table/cards show.</summary>
    public string DisplayTitle => string.IsNullOrWhiteSpace(MakeModel)
        ? Name
        : $"{Name} · {MakeModel}";

    /// <summary>The next-due date — <see cref="LastServicedOn"/>, or <see cref="PurchaseDate"/> for an item
    /// never serviced, plus the interval; null when there's no interval (no recurring schedule) or no date
    /// at all to schedule from.</summary>
    public DateTime? NextServiceDue
    {
        get
        {
            // "is not > 0" treats null, zero and negative intervals all as no schedule. It also
            // keeps .Value below from being reached on null.
            if (ServiceIntervalDays is not > 0) return null;
            // MaintenanceHistory isn't consulted; only LastServicedOn, then PurchaseDate, anchors
            // the schedule. For example, an item serviced 10 days ago on a 90-day interval is due
            // in 80 days.
            DateTime? basis = LastServicedOn ?? PurchaseDate;
            // AddDays keeps the basis's time of day. DaysUntilService rounds the remaining
            // fraction up, so a due time later today counts as 1 day.
            return basis?.AddDays(ServiceIntervalDays.Value);
        }
    }

    /// <summary>Days from today until <see cref="NextServiceDue"/> (negative = overdue), or null when
    /// there's no schedule.</summary>
    public int? DaysUntilService => NextServiceDue is { } due
        ? (int)Math.Ceiling((due - DateTime.Today).TotalDays)
        : null;

    /// <summary>At-a-glance reading of <see cref="DaysUntilService"/> — "Not Scheduled" when there's no
    /// schedule at all, otherwise a 30-day "soon" window.</summary>
    public MaintenanceDueStatus MaintenanceStatus => DaysUntilService is { } d
        ? (d < 0 ? MaintenanceDueStatus.Overdue : d <= 30 ? MaintenanceDueStatus.DueSoon : MaintenanceDueStatus.Ok)
        : MaintenanceDueStatus.NotScheduled;
}
