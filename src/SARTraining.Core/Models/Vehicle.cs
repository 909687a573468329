using System.Linq;
using System.Text.Json.Serialization;

namespace SARTraining.Core.Models;

/// <summary>One completed maintenance event in a vehicle's service log.</summary>
public class VehicleServiceRecord
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public DateTime Date { get; set; } = DateTime.Today;
    public string Type { get; set; } = "Oil Change";
    /// <summary>
    /// Nullable, so a service entry can be saved without a reading.
    /// </summary>
    public int? Odometer { get; set; }          // miles on the odometer at time of service
    public decimal? Cost { get; set; }
    public string PerformedBy { get; set; } = string.Empty;      // shop name or mechanic name
    public string Notes { get; set; } = string.Empty;
}

/// <summary>One fueling event — used to compute fuel economy (MPG) from the log.</summary>
public class FuelLog
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public DateTime Date { get; set; } = DateTime.Today;
    /// <summary>Gallons pumped (supports partial fill entries, e.g. 14.72 gal).</summary>
    public double Gallons { get; set; }
    /// <summary>Total cost for this fill-up.</summary>
    public decimal? Cost { get; set; }
    /// <summary>Odometer reading at time of fill-up.</summary>
    public int? Odometer { get; set; }
}

/// <summary>
/// A vehicle or field asset with license tracking, maintenance scheduling,
/// service records, and fuel logs.
/// </summary>
public class Vehicle
{
    public Guid Id { get; init; } = Guid.NewGuid();

    // --- Identity ---
    public string Name { get; set; } = string.Empty;          // e.g. "Utility 2", "Patrol 1", "UTV 3"
    public VehicleType Type { get; set; }
    public int? Year { get; set; }
    public string Make { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string Vin { get; set; } = string.Empty;

    // --- License / registration ---
    public string LicensePlate { get; set; } = string.Empty;
    public string AssignedStation { get; set; } = string.Empty;

    // --- Assignment ---
    /// <summary>Assigned driver/operator member. Driver name is a display snapshot.</summary>
    public Guid? AssignedDriverMemberId { get; set; }
    /// <summary>
    /// Filled in for display and left out of JSON; it is empty after loading until set again.
    /// </summary>
    [JsonIgnore]
    public string? DriverName { get; set; }

    /// <summary>
    /// Left out of JSON, so it is not saved with the vehicle record.
    /// </summary>
    [JsonIgnore]
    public byte[]? PhotoThumbnail { get; set; }

    // --- Operations ---
    public FuelType FuelType { get; set; }
    public int? Odometer { get; set; }
    public double? EngineHours { get; set; }
    public VehicleStatus Status { get; set; }

    // --- Maintenance scheduling ---
    public int? ServiceIntervalDays { get; set; }     // due every N days (e.g. 90 for quarterly; 180 semi-annual; 365 annual)
    public DateTime? LastServicedOn { get; set; }
    public string Notes { get; set; } = string.Empty;
    public bool IsArchived { get; set; }

    // --- Embedded history ---
    public List<VehicleServiceRecord> ServiceHistory { get; set; } = new();
    public List<FuelLog> FuelLogs { get; set; } = new();

    // --- Computed ---
    public string DisplayTitle
        => string.IsNullOrWhiteSpace(Make) && string.IsNullOrWhiteSpace(Model)
            ? Name
            : $"{Name} · {Make} {Model}".Trim();

    /// <summary>
    /// Null unless both a positive interval and a last service date are set; e.g. last serviced Jan
    /// 1 with a 90-day interval gives a due date 90 days later.
    /// </summary>
    public DateTime? NextServiceDue
        => ServiceIntervalDays is > 0 && LastServicedOn is { } last
            ? last.AddDays(ServiceIntervalDays.Value)
            : null;

    /// <summary>
    /// Rounds partial days up, and the time of day in the due date counts, so a due time later
    /// today gives 1. Negative once the due date has passed.
    /// </summary>
    public int? DaysUntilService
        => NextServiceDue is { } due ? (int)Math.Ceiling((due - DateTime.Today).TotalDays) : null;

    /// <summary>
    /// Order matters: the null case must match first, then overdue below zero, then due soon from 0
    /// to 30 days inclusive; e.g. 0 days left is DueSoon, -1 is Overdue.
    /// </summary>
    public MaintenanceDueStatus MaintenanceStatus => DaysUntilService switch
    {
        null => MaintenanceDueStatus.NotScheduled,
        < 0  => MaintenanceDueStatus.Overdue,
        <= 30 => MaintenanceDueStatus.DueSoon,
        _     => MaintenanceDueStatus.Ok
    };

    /// <summary>
    /// Fill-ups without a cost count as zero.
    /// </summary>
    public decimal TotalFuelCost => FuelLogs.Sum(f => f.Cost ?? 0m);

    /// <summary>MPG using the oldest and newest odometer readings in the fuel log.</summary>
    public double? AvgMpg
    {
        get
        {
            // Only entries with a positive odometer reading count toward the mileage span; at
            // least two are needed.
            var sorted = FuelLogs.Where(f => f.Odometer is > 0).OrderBy(f => f.Odometer).ToList();
            if (sorted.Count < 2) return null;
            // Mileage between the lowest and highest readings; e.g. readings 10000 and 10300 give
            // 300 miles.
            int miles = sorted[^1].Odometer!.Value - sorted[0].Odometer!.Value;
            // Gallons come from the fill-ups after the lowest reading, which refilled the fuel burnt
            // over the span; e.g. 300 miles over 15 gallons gives 20.0 MPG.
            double gallons = sorted.Skip(1).Sum(f => f.Gallons);
            // Null when either the gallons or the mileage span is zero or negative, so there is
            // never a division by zero.
            return gallons > 0 && miles > 0 ? Math.Round(miles / gallons, 1) : null;
        }
    }
}
