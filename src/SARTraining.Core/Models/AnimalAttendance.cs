namespace SARTraining.Core.Models;

/// <summary>One SAR animal's participation in a training session.</summary>
public class AnimalAttendance
{
    public Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>
    /// Links to the animal record; AnimalName is only a copy for display.
    /// </summary>
    public Guid AnimalId { get; set; }

    /// <summary>Hours this animal trained this session.</summary>
    public double Hours { get; set; }

    /// <summary>
    /// Display snapshot; the animal record stays the source of truth.
    /// </summary>
    public string? AnimalName { get; set; }
}
