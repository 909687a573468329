using System.Text.Json.Serialization;

namespace SARTraining.Core.Models;

/// <summary>
/// A K9 or equine team member: its handler, certifications, training, deployments and health.
/// Stored whole as JSON; the handler's name is filled in at read time.
/// </summary>
public class Animal
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
    public AnimalType Type { get; set; }
    public string Breed { get; set; } = string.Empty;
    public DateTime? DateOfBirth { get; set; }
    public Guid? HandlerMemberId { get; set; }

    /// <summary>Handler's name, resolved from the roster on read (runtime only).</summary>
    public string? HandlerName { get; set; }
    public AnimalStatus Status { get; set; }
    public string Notes { get; set; } = string.Empty;
    public bool IsArchived { get; set; }

    /// <summary>Optional photo of the animal (runtime only, not persisted).</summary>
    [JsonIgnore]
    public byte[]? PhotoThumbnail { get; set; }

    public List<AnimalCertification> Certifications { get; set; } = new();
    public List<AnimalTrainingLog> TrainingLogs { get; set; } = new();
    public List<AnimalDeployment> Deployments { get; set; } = new();
    public List<AnimalHealthRecord> HealthRecords { get; set; } = new();

    /// <summary>Certifications within 30 days of expiry.</summary>
    [JsonIgnore]
    public int ExpiringCertCount => Certifications.Count(c => c.Status == CertificationStatus.ExpiringSoon);

    [JsonIgnore]
    public int ExpiredCertCount => Certifications.Count(c => c.Status == CertificationStatus.Expired);

    /// <summary>Health records that are overdue or due within 30 days.</summary>
    [JsonIgnore]
    public int HealthDueCount => HealthRecords.Count(h => h.DueStatus is MaintenanceDueStatus.DueSoon or MaintenanceDueStatus.Overdue);
}
