namespace SARTraining.Data;

/// <summary>A gear item with maintenance history in a child table (cascade delete).</summary>
public class GearItemEntity
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
    public string MakeModel { get; set; } = "";
    public string AssetTag { get; set; } = "";
    /// <summary>GearCondition as int.</summary>
    public int Condition { get; set; }
    /// <summary>GearStatus as int.</summary>
    public int Status { get; set; }
    public DateTime? PurchaseDate { get; set; }
    public decimal? PurchaseCost { get; set; }
    public string Location { get; set; } = "";
    public string Notes { get; set; } = "";
    public Guid? AssignedToMemberId { get; set; }
    public int? ServiceIntervalDays { get; set; }
    public DateTime? LastServicedOn { get; set; }
    public bool IsArchived { get; set; }
    public List<MaintenanceRecordEntity> MaintenanceHistory { get; set; } = new();
}

/// <summary>A maintenance record of a gear item.</summary>
public class MaintenanceRecordEntity
{
    public Guid Id { get; set; }
    public Guid GearItemId { get; set; }
    public DateTime Date { get; set; }
    public string Type { get; set; } = "";
    public string PerformedBy { get; set; } = "";
    public string Notes { get; set; } = "";
    public decimal? Cost { get; set; }
    public bool? Passed { get; set; }
}

/// <summary>An animal stored as JSON, with the archive flag as its own column.</summary>
public class AnimalEntity
{
    public Guid Id { get; set; }
    public bool IsArchived { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>A vehicle stored as JSON, with the archive flag as its own column.</summary>
public class VehicleEntity
{
    public Guid Id { get; set; }
    public bool IsArchived { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>A radio stored as JSON, with the archive flag as its own column.</summary>
public class RadioEntity
{
    public Guid Id { get; set; }
    public bool IsArchived { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>A radio channel of the team's channel plan.</summary>
public class RadioChannelEntity
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public string Name { get; set; } = "";
    public string Zone { get; set; } = "";
    public string RxFrequency { get; set; } = "";
    public string TxFrequency { get; set; } = "";
    public string RxTone { get; set; } = "";
    public string TxTone { get; set; } = "";
    /// <summary>RadioMode as int.</summary>
    public int Mode { get; set; }
    public string Notes { get; set; } = "";
}

/// <summary>A drone stored as JSON, with the archive flag as its own column.</summary>
public class DroneEntity
{
    public Guid Id { get; set; }
    public bool IsArchived { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>Single row (Id = 1) holding the typed resource inventory as JSON.</summary>
public class ResourceInventoryEntity
{
    public int Id { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>Single row (Id = 1) holding the resource requests as JSON.</summary>
public class ResourceRequestsEntity
{
    public int Id { get; set; }
    public string Json { get; set; } = "";
}
