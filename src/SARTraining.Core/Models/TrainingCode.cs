namespace SARTraining.Core.Models;

/// <summary>A code that classifies training sessions; retired codes stay on old sessions.</summary>
public class TrainingCode
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public bool IsRetired { get; set; }
}
